/*
 * Asynchronous repository contract for news items, with the type written as Models.News
 * throughout. Get takes a predicate and yields one item, Add and Update return an item, Delete
 * returns nothing, and Selected holds one item set by callers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolroNix.Core.Models;
using SolroNix.Core.Services;
using SolroNix.Core.Services.Data;
using Akavache;
using Newtonsoft.Json;
using System.Net.Http;
using SolroNix.Core.ViewModels;

namespace SolroNix.Core.Repositories
{
    public interface INewsRepository
    {
        Task<IEnumerable<Models.News>> All();
        Task<IEnumerable<Models.News>> FindAsync(Func<Models.News, bool> predicatepredicate);
        Task<Models.News> Get(Func<Models.News, bool> identifier);
        Task<Models.News> Update(Models.News item);
        Task Delete(Models.News item);
        Task<Models.News> Add(Models.News item);
        Models.News Selected { get; set; }
    }
}

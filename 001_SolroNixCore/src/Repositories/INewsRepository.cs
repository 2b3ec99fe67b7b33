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
    /// <summary>
    /// Get and FindAsync take predicates; Selected is a plain settable property.
    /// </summary>
    public interface INewsRepository
    {
        Task<IEnumerable<News>> All();
        /// <summary>
        /// Func predicates cannot be translated to a query, so they run over items in memory.
        /// </summary>
        Task<IEnumerable<News>> FindAsync(Func<News, bool> predicatepredicate);
        Task<News> Get(Func<News, bool> identifier);
        Task<News> Update(News item);
        Task Delete(News item);
        Task<News> Add(News item);
        News Selected { get; set; }
    }
}

/*
 * Asynchronous repository contract for promotions: lookups filter with Promotion predicates rather
 * than ids, Add and Update return a Promotion, and Selected holds one chosen promotion
 * synchronously.
 */
using Akavache;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolroNix.Core.Models;
using SolroNix.Core.Services;
using SolroNix.Core.Services.Data;

namespace SolroNix.Core.Repositories
{
    public interface IPromotionRepository
    {
        Task<IEnumerable<Promotion>> All();
        Task<IEnumerable<Promotion>> FindAsync(Func<Promotion, bool> predicatepredicate);
        Task<Promotion> Get(Func<Promotion, bool> identifier);
        Task<Promotion> Update(Promotion item);
        Task Delete(Promotion item);
        Task<Promotion> Add(Promotion item);
        Promotion Selected { get; set; }
    }
}

/*
 * Asynchronous repository contract for sponsors, matching the other repositories: predicate-based
 * search and lookup, Add and Update returning a Sponsor, and a synchronous Selected property.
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
    public interface ISponsorRepository
    {
	    Task<IEnumerable<Sponsor>> All();
		Task<IEnumerable<Sponsor>> FindAsync(Func<Sponsor, bool> predicatepredicate);
		Task<Sponsor> Get(Func<Sponsor, bool> identifier);
		Task<Sponsor> Update(Sponsor item);
		Task Delete(Sponsor item);
		Task<Sponsor> Add(Sponsor item);
		Sponsor Selected { get; set; }
    }
}

/*
 * Asynchronous repository contract for past events, where search and single lookup both take a
 * predicate over Event rather than an id. SelectedEvent holds one chosen event synchronously
 * beside the data calls.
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
    public interface IEventPastRepository
    {
        Task<IEnumerable<Event>> All();
        Task<IEnumerable<Event>> FindAsync(Func<Event, bool> predicatepredicate);
        Task<Event> Get(Func<Event, bool> identifier);
        Task<Event> Update(Event item);
        Task Delete(Event item);
        Task<Event> Add(Event item);
        Event SelectedEvent { get; set; }
    }
}

// Stand-in data of the app's web services: the shape of seed.json and what the server stores while it runs.
namespace SolroNix.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.Json;

    /// <summary>
    /// The seed data plus everything requests stored (accounts, tokens, feedback, locations,
    /// checkpoints). Dates in the seed are day offsets from today.
    /// </summary>
    public class Store
    {
        public List<State> States { get; set; } = new List<State>();
        public List<City> Cities { get; set; } = new List<City>();
        public List<BusOperator> BusOperators { get; set; } = new List<BusOperator>();
        public List<Stop> Stops { get; set; } = new List<Stop>();
        public List<Route> BusRoutes { get; set; } = new List<Route>();
        public List<NewsItem> News { get; set; } = new List<NewsItem>();
        public List<EventItem> Events { get; set; } = new List<EventItem>();
        public List<Place> Places { get; set; } = new List<Place>();
        public List<ProviderUser> ProviderUsers { get; set; } = new List<ProviderUser>();
        public List<Account> Accounts { get; set; } = new List<Account>();

        /// <summary>Every token the server accepts as X-ZUMO-AUTH, with the id of its account (for a
        /// provider sign-in: the provider user id, which becomes the account id).</summary>
        public Dictionary<string, string> Tokens { get; } = new Dictionary<string, string>();
        /// <summary>The query parameters of each accepted call, in arrival order.</summary>
        public List<Dictionary<string, string>> Feedback { get; } = new List<Dictionary<string, string>>();
        public List<Dictionary<string, string>> Locations { get; } = new List<Dictionary<string, string>>();
        public List<Dictionary<string, string>> CheckPoints { get; } = new List<Dictionary<string, string>>();

        public static Store Load(string path)
        {
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            foreach (var account in store.Accounts.Where(a => !string.IsNullOrEmpty(a.ProviderToken)))
            {
                store.Tokens[account.ProviderToken] = account.Id;
            }
            return store;
        }

        /// <summary>A fresh token the server accepts from now on, for the given account.</summary>
        public string NewToken(string accountId)
        {
            var token = "tok-" + Guid.NewGuid().ToString("N");
            Tokens[token] = accountId;
            return token;
        }

        /// <summary>Today plus the offset, as a date without a time zone.</summary>
        public static DateTime Day(int offset)
        {
            return DateTime.SpecifyKind(DateTime.Today.AddDays(offset), DateTimeKind.Unspecified);
        }
    }

    public class State { public string Id { get; set; } public string Title { get; set; } }

    public class City { public string Id { get; set; } public string Title { get; set; } public string StateId { get; set; } }

    public class BusOperator { public string Id { get; set; } public string Title { get; set; } public int DisplayOrder { get; set; } }

    /// <summary>A bus stop; routes list stops by code, in riding order.</summary>
    public class Stop { public string Code { get; set; } public string Title { get; set; } public double Latitude { get; set; } public double Longitude { get; set; } }

    public class Route
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string OperatorId { get; set; }
        public bool IsInbound { get; set; }
        public List<string> Stops { get; set; } = new List<string>();
    }

    public class NewsItem
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public int Day { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string ImageUrl { get; set; }
        public string WebsiteUrl { get; set; }
        public string FacebookUrl { get; set; }
    }

    public class EventItem
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public int StartDay { get; set; }
        public int EndDay { get; set; }
        public string Description { get; set; }
        public string LocationAddress { get; set; }
        public double LocationLatitude { get; set; }
        public double LocationLongitude { get; set; }
        public string ImageUrl { get; set; }
        public string WebsiteUrl { get; set; }
        public string FacebookUrl { get; set; }
        public string RegistrationUrl { get; set; }
        public string EventCode { get; set; }
        public List<Ticket> Tickets { get; set; } = new List<Ticket>();
    }

    public class Ticket { public string Code { get; set; } public int Day { get; set; } }

    public class Place { public string PlaceId { get; set; } public string Name { get; set; } public string Address { get; set; } public double Latitude { get; set; } public double Longitude { get; set; } }

    /// <summary>The one fixed user the sign-in stand-in answers for a provider.</summary>
    public class ProviderUser { public string Provider { get; set; } public string UserId { get; set; } public string Name { get; set; } public string Email { get; set; } }

    /// <summary>An account as the app reads it; Password is never sent back.</summary>
    public class Account
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public DateTime? Birthday { get; set; }
        public string GenderId { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Postcode { get; set; }
        public string CityId { get; set; }
        public string StateId { get; set; }
        public string ProviderToken { get; set; }
        public int Provider { get; set; }
        public bool IsRegistered { get; set; }
        public string Password { get; set; }
    }
}

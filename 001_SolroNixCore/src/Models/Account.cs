namespace SolroNix.Core.Models
{
    using System;

    /// <summary>
    /// A rider's account as the service returns it.
    /// </summary>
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
        public AuthenticationProvider Provider { get; set; }
        public bool IsRegistered { get; set; }
    }
}

/*
 * Settings contract split into authentication fields and profile fields. Every value is a string,
 * including the expiry date, except the integer AuthProvider. Clear is the only method, taking no
 * arguments and returning nothing.
 */
using Akavache;
using System;
using SolroNix.Core.ViewModels;

namespace SolroNix.Core.Services
{
    public interface ISharedPreferencesService
    {
        #region need access
        string AuthId { get; set; }
        string AuthUsername { get; set; }
        string AuthToken { get; set; }
        string AuthExpiryDate { get; set; }
        int AuthProvider { get; set; }
        #endregion need access
        #region profile
        String Name { get; set; }
        String Birthday { get; set; }
        String Gender { get; set; }
        String Address1 { get; set; }
        String Address2 { get; set; }
        String Postcode { get; set; }
        String City { get; set; }
        String State { get; set; }
        #endregion


        void Clear();

    }
}

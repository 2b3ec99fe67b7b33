/*
 * Stores the app's user, device and sign-in settings as key/value pairs in a private Android
 * preferences file named SpeedReport. Each property reopens that file through the current top
 * activity. Each setter writes one key and commits it synchronously, so the value is on disk when
 * the setter returns. Getters fall back to per-key defaults, mostly empty strings, when a key has
 * never been written. Clear overwrites the sign-in and profile keys with empty values and zero
 * instead of removing them, and leaves Username and DeviceId alone.
 */
namespace SolroNix.Droid.Services
{
    using System;

    using Android.Content;

    using Cirrious.CrossCore;
    using Cirrious.CrossCore.Droid.Platform;

    using SolroNix.Core.Models;
    using SolroNix.Core.Services;

    public class SharedPreferencesService : ISharedPreferencesService
    {
        /// <summary>
        /// Changing this name points every property at a new, empty file, so values already saved
        /// would no longer be read.
        /// </summary>
        private const string SharedPreferencesName = "SpeedReport";

        // Keys
        private const string UsernameKey = "Username";

        private const string DeviceIdKey = "DeviceIdKey";

        private const string AuthTokenKey = "AuthToken";

        private const string AuthExpiryDateKey = "AuthExpiryDate";

        private const string AuthProviderKey = "AuthProvider";

        /// <summary>
        /// AuthProvider is stored as an int, so this default is read back as its numeric enum
        /// value.
        /// </summary>
        private const AuthenticationProvider AuthProviderDefault = AuthenticationProvider.Microsoft;

        private const string AuthIdKey = "AuthId";

        private const string NameKey = "Name";

        private const string BirthdayKey = "Birthday";

        private const string GenderKey = "Gender";

        private const string Address1Key = "Address1";

        private const string Address2Key = "Address2";

        private const string PostcodeKey = "Postcode";

        private const string CityKey = "City";

        private const string StateKey = "State";

        private const string AuthUsernameKey = "AuthUsername";

        // Defaults
        private static readonly string AuthTokenDefault = string.Empty;

        /// <summary>
        /// Computed once when the class is first used in the process, formatted as year-month-day;
        /// it does not move on to the next day while the process keeps running.
        /// </summary>
        private static readonly string AuthExpiryDateDefault = DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd");

        private static readonly string AuthIdDefault = string.Empty;

        private static readonly string NameDefault = string.Empty;

        private static readonly string BirthdayDefault = string.Empty;

        private static readonly string GenderDefault = string.Empty;

        private static readonly string Address1Default = string.Empty;

        private static readonly string Address2Default = string.Empty;

        private static readonly string PostcodeDefault = string.Empty;

        private static readonly string CityDefault = string.Empty;

        private static readonly string StateDefault = string.Empty;

        private static readonly string AuthUsernameDefault = string.Empty;

        /// <summary>
        /// Looks the file up through the current top activity on every call, so every property
        /// depends on MvvmCross having a top activity at the moment it is used.
        /// </summary>
        private ISharedPreferences GetInstance()
        {
            return Utility.GetActivityContext().GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
        }

        public string Username
        {
            get
            {
                // Checks Contains first so that a key never written gives an empty string; one
                // read looks the file up twice.
                return GetInstance().Contains(UsernameKey) ? GetInstance().GetString(UsernameKey, "") : string.Empty;
            }

            set
            {
                GetInstance().Edit().PutString(UsernameKey, value).Commit();
            }
        }

        public string DeviceId
        {
            get
            {
                // Made on first read and then kept: a new GUID in N format, 32 hex digits with no
                // hyphens, is committed before it is returned, and Clear never removes it.
                if (!GetInstance().Contains(DeviceIdKey))
                {
                    var guid = Guid.NewGuid().ToString("N");
                    GetInstance().Edit().PutString(DeviceIdKey, guid).Commit();
                }

                return GetInstance().GetString(DeviceIdKey, "");
            }
        }

        public string AuthUsername
        {
            get
            {
                return GetInstance().GetString(AuthUsernameKey, AuthUsernameDefault);
            }

            set
            {
                GetInstance().Edit().PutString(AuthUsernameKey, value).Commit();
            }
        }

        public string AuthToken
        {
            get
            {
                return GetInstance().GetString(AuthTokenKey, AuthTokenDefault);
            }

            set
            {
                // Android treats a null value in PutString as removing the key, so setting null
                // makes the getter return the default again.
                GetInstance().Edit().PutString(AuthTokenKey, value).Commit();
            }
        }

        public string AuthExpiryDate
        {
            get
            {
                return GetInstance().GetString(AuthExpiryDateKey, AuthExpiryDateDefault);
            }

            set
            {
                GetInstance().Edit().PutString(AuthExpiryDateKey, value).Commit();
            }
        }

		/// <summary>
		/// Falls back to the Microsoft provider's value only when the key is absent; after Clear
		/// has stored 0, the getter returns 0 instead.
		/// </summary>
		public int AuthProvider
        {
            get
            {
                var value = GetInstance().GetInt(AuthProviderKey, (int)AuthProviderDefault);
                return value;
            }

            set
            {
                GetInstance().Edit().PutInt(AuthProviderKey, (int)value).Commit();
            }
        }

        public string AuthId
        {
            get
            {
                return GetInstance().GetString(AuthIdKey, AuthIdDefault);
            }

            set
            {
                GetInstance().Edit().PutString(AuthIdKey, value).Commit();
            }
        }

        public string Name
        {
            get
            {
                return GetInstance().GetString(NameKey, NameDefault);
            }

            set
            {
                GetInstance().Edit().PutString(NameKey, value).Commit();
            }
        }

        public string Birthday
        {
            get
            {
                return GetInstance().GetString(BirthdayKey, BirthdayDefault);
            }

            set
            {
                GetInstance().Edit().PutString(BirthdayKey, value).Commit();
            }
        }

        public string Gender
        {
            get
            {
                return GetInstance().GetString(GenderKey, GenderDefault);
            }

            set
            {
                GetInstance().Edit().PutString(GenderKey, value).Commit();
            }
        }

        public string Address1
        {
            get
            {
                return GetInstance().GetString(Address1Key, Address1Default);
            }

            set
            {
                GetInstance().Edit().PutString(Address1Key, value).Commit();
            }
        }

        public string Address2
        {
            get
            {
                return GetInstance().GetString(Address2Key, Address2Default);
            }

            set
            {
                GetInstance().Edit().PutString(Address2Key, value).Commit();
            }
        }

        public string Postcode
        {
            get
            {
                return GetInstance().GetString(PostcodeKey, PostcodeDefault);
            }

            set
            {
                GetInstance().Edit().PutString(PostcodeKey, value).Commit();
            }
        }

        public string City
        {
            get
            {
                return GetInstance().GetString(CityKey, CityDefault);
            }

            set
            {
                GetInstance().Edit().PutString(CityKey, value).Commit();
            }
        }

        public string State
        {
            get
            {
                return GetInstance().GetString(StateKey, StateDefault);
            }

            set
            {
                GetInstance().Edit().PutString(StateKey, value).Commit();
            }
        }

        /// <summary>
        /// All the puts share one editor and one Commit, so they are written together. Because keys
        /// are set rather than removed, later reads return these empty values, not the defaults:
        /// AuthExpiryDate reads back as an empty string and AuthProvider as 0.
        /// </summary>
        public void Clear()
        {
            GetInstance()
                .Edit()
                .PutString(AuthUsernameKey, string.Empty)
                .PutString(AuthTokenKey, string.Empty)
                .PutString(AuthExpiryDateKey, string.Empty)
                .PutInt(AuthProviderKey, 0)
                .PutString(AuthIdKey, string.Empty)
                .PutString(NameKey, string.Empty)
                .PutString(BirthdayKey, string.Empty)
                .PutString(GenderKey, string.Empty)
                .PutString(Address1Key, string.Empty)
                .PutString(Address2Key, string.Empty)
                .PutString(PostcodeKey, string.Empty)
                .PutString(CityKey, string.Empty)
                .PutString(StateKey, string.Empty)
                .Commit();
        }
    }
}

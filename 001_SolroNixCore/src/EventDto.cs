/*
 * Holds one event's dates, description, location, codes and links, and derives display values from
 * them. Day and Month come from StartDate, each Show flag is true when its matching string is
 * non-empty, and ShowCheckPoint compares EndDate with today. The derived values are recomputed on
 * every read, so they follow later changes to the stored properties and to the clock.
 */
using System;
using SolroNix.Core.Models;

namespace SolroNix.Core
{
	public class EventDto : BaseModel
	{
	    public DateTime StartDate {
	        get;
	        set;
	    }
        public DateTime EndDate {
            get;
            set;
        }
        public string EventDate {
            get;
            set;
        }
        public string Day { 
            get
            {
                // Gives the two-digit day of StartDate, so the 5th gives "05"; ToUpper leaves
                // digits unchanged.
                return StartDate.ToString("dd").ToUpper();
            }
        }
        public string Month
        {  
            get
            {
                // Takes the month from StartDate, e.g. March gives "MAR" in an English culture. The
                // result depends on the current culture.
                return StartDate.ToString("MMM").ToUpper();
            }
        }
	    public string Description {
	        get;
	        set;
	    }
        public string LocationAddress {
            get;
            set;
        }
        public double LocationLongitude {
            get;
            set;
        }
        public double LocationLatitude {
            get;
            set;
        }
        public string ImageUrl {
            get;
            set;
        }
        public string WebsiteUrl {
            get;
            set;
        }
        public string FacebookUrl {
            get;
            set;
        }
        public string RegistrationUrl {
            get;
            set;
        }
        public string EventCode {
            get;
            set;
        }
        public string Tickets {
            get;
            set;
        }
        /// <summary>
        /// Each Show flag is false for both null and empty strings, but a whitespace-only string
        /// still counts as present.
        /// </summary>
        public bool ShowWebsiteUrl
        {
            get
            {
                return !string.IsNullOrEmpty(WebsiteUrl);
            }
        }
        public bool ShowFacebookUrl
        {
            get
            {
                return !string.IsNullOrEmpty(FacebookUrl);
            }
        }
        public bool ShowBuyUrl
        {
            get
            {
                return !string.IsNullOrEmpty(RegistrationUrl);
            }
        }
        public bool ShowTickets
        {
            get
            {
                return !string.IsNullOrEmpty(Tickets);
            }
        }
        public bool ShowCheckPoint
        {
            get
            {
                 // The time of day is dropped on both sides, so an event ending today still gives
                 // true. With today 10 March, an EndDate of 10 March 08:00 compares equal and
                 // passes, while 9 March gives false.
                 var startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                var endDate = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day);
                return startDate <= endDate;
            }
        }
	}
}

/*
 * Describes one event for display. It derives a day and month badge from StartDate, a visibility
 * flag for each optional link or ticket text from whether it is set, and whether the check-point
 * action still applies from EndDate.
 */
using System;

namespace SolroNix.Core.Models
{
	public class Event: BaseModel
	{
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }

		public string EventDate { get; set; }


		public string Day {
			get {
				// Two-digit day of the month, so the 5th gives "05"; the month below is the
				// current culture's abbreviated name in upper case.
				return this.StartDate.ToString ("dd").ToUpper ();
			}
		}
		public string Month {
			get {
				return this.StartDate.ToString ("MMM").ToUpper ();
			}
		}

		public string Description { get; set; }
		public string LocationAddress { get; set; }
		public double LocationLongitude { get; set; }
		public double LocationLatitude { get; set; }
		public string ImageUrl { get; set; }
		public string WebsiteUrl { get; set; }
		public string FacebookUrl { get; set; }
		public string RegistrationUrl { get; set; }
		public string EventCode { get; set; }
		public string Tickets { get; set; }

		public bool ShowWebsiteUrl { 
			get { return !string.IsNullOrEmpty (this.WebsiteUrl); }
		}
		public bool ShowFacebookUrl { 
			get { return !string.IsNullOrEmpty (this.FacebookUrl); }
		}
		public bool ShowBuyUrl { 
			get { return !string.IsNullOrEmpty (this.RegistrationUrl); }
		}
		public bool ShowTickets { 
			get { return !string.IsNullOrEmpty (this.Tickets); }
		}

		public bool ShowCheckPoint { 
			get { 
				// Only calendar days are compared, with times dropped, so the flag stays true
				// through the whole last day: an event ending late today still shows.
				if (new DateTime (DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day) <= new DateTime (this.EndDate.Year, this.EndDate.Month, this.EndDate.Day))
				{
					return true;
				}
				return false;
			}
		}

	}
}

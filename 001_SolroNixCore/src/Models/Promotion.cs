/*
 * Describes a promotion, turning its effective and expiry dates into a single range label and a
 * day and month badge.
 */
using System;

namespace SolroNix.Core.Models
{
	public class Promotion: BaseModel
	{
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpiryDate { get; set; }

		public string PromotionDate
		{
			get
			{
				// Times are dropped so that two stamps on the same day count as one date and give
				// a single date label.
				var eDate = new DateTime (EffectiveDate.Year, EffectiveDate.Month, EffectiveDate.Day);
				var exDate = new DateTime (ExpiryDate.Year, ExpiryDate.Month, ExpiryDate.Day);

				if (eDate == exDate) {
					return eDate.ToString ("dd MMM yyyy");
				}
				// The "MMM yy" text matches only when month and two-digit year agree, so days 03
				// and 17 of one month give "03-17" followed by that month and the four-digit year.
				if (eDate.ToString("MMM yy") == exDate.ToString("MMM yy")) {
					return string.Format ("{0}-{1} {2}", eDate.ToString ("dd"), exDate.ToString ("dd"), eDate.ToString ("MMM yyyy"));
				}
				return eDate.ToString ("dd MMM yyyy") + "-" + exDate.ToString ("dd MMM yyyy");
			}

		}

		public string Day {
			get {
				return EffectiveDate.ToString ("dd").ToUpper ();
			}
		}
		public string Month {
			get {
				return EffectiveDate.ToString ("MMM").ToUpper ();
			}
		}

		public string Description { get; set; }
		public string Location { get; set; }
		public string ImageUrl { get; set; }
		public string Salt { get; set; }
		public string WebsiteUrl { get; set; }
		public string FacebookUrl { get; set; }
	}
}

/*
 * Describes one step of a route leg: instruction text, maneuver point, transit line, path indices,
 * and icon, distance and duration values. The three backed properties raise MvvmCross change
 * notifications when set. Duration and Distance format the stored strings on each read but raise
 * no notification of their own.
 */
using System;
using System.Collections.Generic;
using Cirrious.MvvmCross.ViewModels;

namespace SolroNix.Core
{
	public class ItineraryItem : MvxNotifyPropertyChanged
	{
		private string _iconType;
		public string iconType {
			get {
				return _iconType;
			}
			set {
				// The value is lower-cased in the current culture; assigning null throws
				// NullReferenceException before any notification is raised.
				_iconType = value.ToLower();
				RaisePropertyChanged(() => iconType);
			}
		}

		private string _travelDistance;
		public string travelDistance {
			get {
				return _travelDistance;
			}
			set {
				_travelDistance = value;
				RaisePropertyChanged(() => travelDistance);
			}
		}

		public string Duration {
			get {
				// Splits a whole-number string by 60: "150" gives "2:30m", and "65" gives "1:5m"
				// with no padding. Null converts to 0 and gives "0:0m", while non-numeric or
				// decimal text throws FormatException.
				var minutes = Convert.ToInt32(travelDuration);
				var seconds = minutes % 60;
				var hours = minutes / 60;
				return hours + ":" + seconds + "m";
			}
		}

		public string Distance {
			get {
				return travelDistance + "km";
			}
		}

		private string _travelDuration;
		public string travelDuration {
			get {
				return _travelDuration;
			}
			set {
				_travelDuration = value;
				RaisePropertyChanged(() => travelDuration);
			}
		}

		public string transitTerminus { get; set; }

		public Instruction instruction { get; set; }
		public BingTransitCoordinate maneuverPoint { get; set; }
		public TransitLine transitLine { get; set; }
		public List<BingTransitIndice> details { get; set; }
	}

	public class Instruction : MvxNotifyPropertyChanged
	{
		public string formattedText { get; set; }
		public string maneuverType { get; set; }
		public string text { get; set; }
	}

	public class TransitLine
	{
		public string abbreviatedName { get; set; }
		public string agencyName { get; set; }
	}
}

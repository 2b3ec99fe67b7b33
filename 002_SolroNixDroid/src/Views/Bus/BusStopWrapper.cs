/*
 * Holds bindable bus-stop and coordinate models plus a converter between the coordinate model and
 * the Google Maps LatLng type. Every property setter raises a change notification through
 * MvvmCross, even when the new value equals the old one, so bound views refresh on each
 * assignment.
 */
using System;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;

using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Cirrious.MvvmCross.ViewModels;

using Acr.MvvmCross.Plugins.UserDialogs;

using Android.Gms.Maps;
using Android.Gms.Maps.Model;

using SolroNix.Core;
using SolroNix.Core.ViewModels;
using SolroNix.Core.Services;
using SolroNix.Core.Models;

namespace SolroNix.Droid.Views.Bus
{
	public class BusStopWrapper : MvxNotifyPropertyChanged
	{
		private string _code;
		public string Code {
			get { return _code; }
			set {
				_code = value;
				RaisePropertyChanged (() => Code);
			}
		}

		private string _address;
		public string Address {
			get { return _address; }
			set {
				_address = value;
				RaisePropertyChanged (() => Address);
			}
		}

		private Location _location;
		public Location Location {
			get { return _location; }
			set {
				_location = value;
				RaisePropertyChanged (() => Location);
			}
		}

		private bool _isMale;
		public bool IsMale {
			get { return _isMale; }
			set {
				_isMale = value;
				RaisePropertyChanged (() => IsMale);
			}
		}

		public override string ToString()
		{
			// Gives the code followed by the location text, for example "A1 1.50000 103.80000".
			return string.Format ("{0} {1}", Code, Location);
		}
	}

	public class Location : MvxNotifyPropertyChanged
	{
		private double _lat;
		public double Lat{ 
			get { return _lat; }
			set {
				_lat = value; 
				RaisePropertyChanged (() => Lat);
			}
		}

		private double _lng;
		public double Lng { 
			get { return _lng; }
			set {
				_lng = value;
				RaisePropertyChanged (() => Lng);
			}
		}

		public override bool Equals (object obj)
		{
			var r = obj as Location;
			if (r == null)
				return false;
			// Equality compares both coordinates exactly, so 1.000001 and 1.000002 are different
			// locations.
			return r.Lat == Lat && r.Lng == Lng;
		}

		public override int GetHashCode ()
		{
			// Summing the component hashes keeps equal locations on equal hashes, as Equals
			// requires.
			return Lat.GetHashCode() + Lng.GetHashCode();
		}

		public override string ToString()
		{
			// Each coordinate is rounded to five decimals: Lat 1.2345678 prints as 1.23457.
			return string.Format ("{0:0.00000} {1:0.00000}", Lat, Lng);
		}
	}

	public class LocationToLatLngValueConverter : MvxValueConverter<Location,LatLng>
	{
		/// <summary>
		/// Each direction builds a new object; converting back creates a fresh Location, so bound
		/// sources receive a new instance rather than updated fields.
		/// </summary>
		protected override LatLng Convert (Location value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return new LatLng (value.Lat, value.Lng);
		}

		protected override Location ConvertBack (LatLng value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return new Location () {
				Lat = value.Latitude,
				Lng = value.Longitude
			};
		}
	}
}

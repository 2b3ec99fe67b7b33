/*
 * Bindable latitude/longitude pair with value equality. Two locations are equal only when both
 * coordinates match exactly, and the hash is the sum of the two coordinate hashes, so equal
 * locations hash alike.
 */
using Cirrious.MvvmCross.ViewModels;

namespace SolroNix.Core.ViewModels
{
    public class Location
        : MvxNotifyPropertyChanged
    {
        double _lat;
        public double Lat
        {
            get { return _lat; }
            set
            {
                _lat = value;
                RaisePropertyChanged(() => Lat);
            }
        }
        double _lng;
        public double Lng
        {
            get { return _lng; }
            set
            {
                _lng = value;
                RaisePropertyChanged(() => Lng);
            }
        }
        public override bool Equals(object obj)
        {
            var test = obj as Location;
            if (test == null)
                return false;
            return test.Lat == this.Lat && test.Lng == this.Lng;
        }
        public override int GetHashCode()
        {
            // Swapped coordinates such as (1, 2) and (2, 1) give the same hash, while Equals still
            // returns false for them.
            return Lat.GetHashCode() + Lng.GetHashCode();
        }

        public override string ToString()
        {
            // Rounds each coordinate to five decimals in the current culture, so 51.123456 shows
            // as 51.12346.
            return string.Format("{0:0.00000} {1:0.00000}", Lat, Lng);
        }
    }
}

/*
 * Bindable bus stop record. Each setter stores its value and raises a change notification for that
 * property, even when the new value equals the old one.
 */
using Cirrious.MvvmCross.ViewModels;

namespace SolroNix.Core.ViewModels
{
    public class BusStopWrapper
        : MvxNotifyPropertyChanged
    {
        string _code;
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                RaisePropertyChanged(() => Code);
            }

        }
        string _address;
        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                RaisePropertyChanged(() => Address);
            }
        }
        Location _location;
        public Location Location
        {
            get { return _location; }
            set
            {
                _location = value;
                RaisePropertyChanged(() => Location);
            }
        }
        bool _isMale;
        public bool IsMale
        {
            get { return _isMale; }
            set
            {
                _isMale = value;
                RaisePropertyChanged(() => IsMale);
            }
        }

        /// <summary>
        /// Joins the code and the location's text with a space. For example, code "A1" at 1.5, 2
        /// gives "A1 1.50000 2.00000". A null location leaves a trailing space.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", Code, this.Location);
        }
    }
}

/*
 * Holds the reference code of one ticket for a detail screen, filled in by Init from the
 * navigation parameter.
 */
using Cirrious.MvvmCross.ViewModels;
using System.Linq.Expressions;

namespace SolroNix.Core.ViewModels.Event
{
    public class TicketDetailViewModel : BaseViewModel
    {

        #region Fields

        private string _referenceCode;

        #endregion

        #region Constructor

        public TicketDetailViewModel()
		{
		} 

        #endregion

        #region Properties
 
        public string ReferenceCode
        {
            get { return _referenceCode; }
            set { _referenceCode = value; RaisePropertyChanged(() => ReferenceCode); }
        } 

        /// <summary>
        /// Writes the field directly, so no change notification is raised for ReferenceCode; the
        /// same code also becomes the Title.
        /// </summary>
        public void Init(string referenceCode)
        {
            Title = referenceCode;
            _referenceCode = referenceCode;

        }
        #endregion

    }
}

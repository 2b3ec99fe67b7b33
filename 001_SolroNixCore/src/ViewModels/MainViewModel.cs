/*
 * Sets the app title, fills a fixed six-entry menu, and exposes commands that navigate to other
 * view models. SelectItemCommand routes by a menu entry's Id, and LoadCommand picks the start
 * screen from the stored username. ShowAuthViewCommand opens authentication, which AuthHandler
 * also triggers on a 401. Each command is created on first access and then reused.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.Models;
using SolroNix.Core.ViewModels.Authentication;
using SolroNix.Core.ViewModels.BusRoute;
using SolroNix.Core.ViewModels.Event;
using SolroNix.Core.ViewModels.JourneyPlanner;
using SolroNix.Core.ViewModels.News;

namespace SolroNix.Core.ViewModels
{
	public class MainViewModel : BaseViewModel
	{
        #region Fields

        private MvxCommand<Menu> _selectItemCommand;
		private MvxCommand _showAuthViewCommand;
		private MvxCommand _showAccountViewCommand;
		private MvxCommand _loadCommand;

		private ObservableCollection<Menu> _items = new ObservableCollection<Menu> ();

        #endregion

        #region Constructors

        public MainViewModel() 
		{
			Title = "SolroNix";

			InitMenu();
		} 
        
        #endregion

        #region Properties

        /// <summary>
        /// The setter raises a change notification when the collection is replaced; the menu
        /// entries are added to the initial collection without replacing it.
        /// </summary>
        public ObservableCollection<Menu> Items 
		{ 
			get
			{
				return _items;
			}
			set
			{
				_items = value;
				RaisePropertyChanged(() => Items);
			}
		}	
        
        public ICommand SelectItemCommand
        {
            get { return _selectItemCommand ?? (_selectItemCommand = new MvxCommand<Menu>(ExecuteSelectItemCommand)); }
        }

        public ICommand ShowAuthViewCommand
        {
            get { return _showAuthViewCommand ?? (_showAuthViewCommand = new MvxCommand(ExecuteShowAuthViewCommand)); }
        }

        public ICommand ShowAccountViewCommand
        {
            get { return _showAccountViewCommand ?? (_showAccountViewCommand = new MvxCommand(ExecuteShowAccountViewCommand)); }
        }

		public MvxCommand LoadCommand
		{
			get { return _loadCommand ?? (_loadCommand = new MvxCommand(ExecuteLoadCommand)); }
		}

        #endregion

        #region Private Functions
        
        /// <summary>
        /// List order is display order and differs from Id order, and there is no Id "5". Each Id
        /// here must match a case in ExecuteSelectItemCommand.
        /// </summary>
        private void InitMenu()
        {
            Items.Add(new Menu() { Id = "2", Title = "Journey Planner", Icon = "ic_journeyplanner"}); 
			Items.Add(new Menu() { Id = "1", Title = "News and Highlights", Icon = "ic_drawer_news" });
			Items.Add(new Menu() { Id = "3", Title = "Events", Icon="ic_drawer_event" });
			Items.Add(new Menu() { Id = "4", Title = "Bus Service", Icon = "ic_bus" });
			Items.Add(new Menu() { Id = "6", Title = "Feedback", Icon = "ic_feedback" });
            Items.Add(new Menu() { Id = "7", Title = "About Us", Icon = "ic_info" });
        }

        #endregion

        #region Command

        public void ExecuteShowAuthViewCommand()
		{
            ShowViewModel<AuthViewModel>();
		}

        public void ExecuteShowAccountViewCommand()
        {
            ShowViewModel<AccountTabViewModel>();
        }

        public void ExecuteSelectItemCommand(Menu item)
        {
            // Routing is by Id string, not by list position; an Id with no case, such as "5",
            // falls to the default and opens News.
            switch(item.Id) {
                case "1":
					ShowViewModel<NewsViewModel>();
                    break;
                case "2":
                    ShowViewModel<JourneyPlannerViewModel>();
                    break;
                case "3":
                    ShowViewModel<EventViewModel>();
                    break;
				case "4":
					ShowViewModel<BusOperatorsViewModel>();
                    break;
                case "6":
					ShowViewModel<FeedbackViewModel>();
					break;
                case "7":
                    ShowViewModel<AboutUsViewModel>();
					break;
                default:
					ShowViewModel<NewsViewModel>();
                    break;
            }
        }


		/// <summary>
		/// A null or empty Settings.AuthUsername counts as signed out and opens authentication; any
		/// stored name goes to the journey planner.
		/// </summary>
		public void ExecuteLoadCommand()
		{
			if (string.IsNullOrEmpty (Settings.AuthUsername))
			{
				ShowViewModel<AuthViewModel>();
			} 
			else 
			{
				ShowViewModel<JourneyPlannerViewModel>();
			}
		}

		#endregion
	}
}

/*
 * Builds the account and loyalty child view models through MvvmCross IoC when the tab is created,
 * and titles the tab "Account".
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;

namespace SolroNix.Core.ViewModels
{
	public class AccountTabViewModel: BaseViewModel
	{
		public AccountViewModel AccountViewModel{ get; private set; }
		public LoyaltyViewModel LoyaltyViewModel { get; private set; }

		public AccountTabViewModel()
		{
			AccountViewModel = Mvx.IocConstruct<AccountViewModel>();
			LoyaltyViewModel = Mvx.IocConstruct<LoyaltyViewModel>();

			Title = "Account";
		}
	}}

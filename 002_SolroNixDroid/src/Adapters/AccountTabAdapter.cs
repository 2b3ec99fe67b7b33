namespace SolroNix.Droid.Adapters
{
    using Android.Support.V4.App;

    using Cirrious.CrossCore;

    using SolroNix.Core.ViewModels;
    using SolroNix.Droid.Views;

    /// <summary>
    /// The account tabs: the profile page and the loyalty card.
    /// </summary>
    public class AccountTabAdapter : BaseTabAdapter
    {
        public AccountTabAdapter(FragmentManager fragmentManager)
            : base(fragmentManager, "Account", "Loyalty")
        {
        }

        public override Fragment GetItem(int position)
        {
            if (position == 0)
            {
                return Page(new AccountView(), Mvx.IocConstruct<AccountViewModel>());
            }

            return Page(new LoyaltyView(), Mvx.IocConstruct<LoyaltyViewModel>());
        }
    }
}

/*
 * Base for the app's MvvmCross fragments, giving them a busy overlay, an options menu with a
 * working Home button and a typed host activity.
 */
namespace SolroNix.Droid.Views
{
    using AndroidHUD;

    using Android.Views;
    using Android.App;
    using Android.OS;

    using Cirrious.MvvmCross.Droid.Fragging.Fragments;
    using Cirrious.MvvmCross.ViewModels;

    public class BaseFragment : MvxFragment
    {
        protected void IsBusyChanged(bool isBusy)
        {
            if (isBusy)
            {
                AndHUD.Shared.Show(SolroNix.Droid.Services.Utility.GetActivityContext(),  null, maskType: MaskType.Black);
            }
            else
            {
                AndHUD.Shared.Dismiss(null);
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this the fragment's OnOptionsItemSelected is not called for menu items.
            HasOptionsMenu = true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Home pops one fragment off the back stack, and the item is still passed on to
                // the base class afterwards.
                Activity.SupportFragmentManager.PopBackStack();
            }

            return base.OnOptionsItemSelected(item);
        }

        new public MainView Activity
        {
            get
            {
                // Null when the host activity is not a MainView.
                return base.Activity as MainView;
            }
        }
    }
}

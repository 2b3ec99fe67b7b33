/*
 * Shows the vision and mission screen as an MvvmCross fragment. It inflates the bound layout and
 * binds the action bar title to the view model's Title. On each resume the action bar shows only
 * the navigation drawer.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;

using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid.Views;

using SolroNix.Core.ViewModels;

namespace SolroNix.Droid.Views
{
	public class VisionAndMissionView : BaseFragment
	{
		/// <summary>
		/// The cast result is cached once it succeeds; if the base view model is of another type,
		/// the cast gives null and is retried on the next read.
		/// </summary>
		public new VisionAndMissionViewModel ViewModel { get { return _viewModel ?? (_viewModel = base.ViewModel as VisionAndMissionViewModel); } }

		VisionAndMissionViewModel _viewModel;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var view = this.BindingInflate(Resource.Layout.vision_and_mission, null);

			var bindingSet = this.CreateBindingSet<VisionAndMissionView, VisionAndMissionViewModel>();
			bindingSet
				.Bind(((AppCompatActivity)Activity).SupportActionBar)
				.For(v => v.Title)
				.To(vm => vm.Title);

			bindingSet.Apply();

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationDrawerOnly);
		}
	}
}

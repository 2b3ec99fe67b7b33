/*
 * Shows the user's loyalty screen with a QR code built from the stored user id, username and a
 * timestamp, and binds the action bar title to the view model. The code is made once per
 * OnCreateView. Its timestamp therefore marks when the view was created, not when it was last
 * shown.
 */
using System;
using System.Linq.Expressions;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZXing;

using SolroNix.Core.ViewModels;
using ActionBar = Android.Support.V7.App.ActionBar;

namespace SolroNix.Droid.Views
{
    public class LoyaltyView : BaseFragment
    {
        private LoyaltyViewModel _viewModel;

        public new LoyaltyViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = base.ViewModel as LoyaltyViewModel); }
        }

        public override View OnCreateView(Android.Views.LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.LoyaltyView, null);

            ImageView imageView = view.FindViewById<ImageView>(Resource.Id.QRCodeImage);

            var jsonObject = new JObject();
            // The user id and username are read from the shared settings, not from this view's
            // view model.
            jsonObject.Add("userId", BaseViewModel.Settings.AuthId);
            jsonObject.Add("username", BaseViewModel.Settings.AuthUsername);
            // The "s" format gives a sortable local time in the form yyyy-MM-ddTHH:mm:ss, with no
            // time zone offset.
            jsonObject.Add("scantime", DateTime.Now.ToLocalTime().ToString("s"));
            // Serialises the object to compact JSON text, which becomes the QR code payload.
            var stringValue = JsonConvert.SerializeObject(jsonObject);

            try
            {
                BarcodeWriter writer = new BarcodeWriter();
                writer.Format = BarcodeFormat.QR_CODE;
                // The bitmap is rendered at 300 by 300 pixels.
                writer.Options = new ZXing.Common.EncodingOptions
                {
                    Height = 300,
                    Width = 300
                };
                BarcodeWriter barcodeWriter = writer;
                var resultBitmap = barcodeWriter.Write(stringValue);
                imageView.SetImageBitmap(resultBitmap);

            }
            catch (WriterException)
            {
            }

            var bindingSet = this.CreateBindingSet<LoyaltyView, LoyaltyViewModel>();
            // Requires an AppCompatActivity host; the action bar title then follows the view
            // model's Title.
            bindingSet.Bind<ActionBar>(((Android.Support.V7.App.AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Title);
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

/*
 * Drives the registration form: it inflates the bound layout, wires the name field's keyboard
 * actions, and collects a birthday through a date picker that writes the chosen date to both the
 * field and the view model. Next on the name field moves focus to the gender spinner and opens the
 * picker. Done submits through the view model's registration command. The birthday field starts
 * from the stored settings value when one exists.
 */
using System;

using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Droid.Views;

using SolroNix.Core.ViewModels.Authentication;
using SolroNix.Core.ViewModels;

namespace SolroNix.Droid.Views.Authentication
{
	public class RegistrationView : BaseFragment, TextView.IOnEditorActionListener
	{
		public new RegistrationViewModel ViewModel { get { return _viewModel ?? (_viewModel = base.ViewModel as RegistrationViewModel); } }
		RegistrationViewModel _viewModel;

		DateTime _date;
		TextView _birthday;
		MvxSpinner _gender;

		TextView _address1;
		TextView _name;
		TextView _postcode;
		MvxSpinner _state;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var view = this.BindingInflate(Resource.Layout.registration, null);

			_name = view.FindViewById<TextView>(Resource.Id.name);
			_name.SetOnEditorActionListener(this);

			_gender = view.FindViewById<MvxSpinner>(Resource.Id.sex);

			_birthday = view.FindViewById<TextView>(Resource.Id.birthday);
			_birthday.Click += (param, param1) => ShowDialog();
			// An empty stored birthday shows a hint instead; a stored value is shown as text only
			// and is not copied into the view model here.
			if (string.IsNullOrEmpty(BaseViewModel.Settings.Birthday)) {
				_birthday.Hint = "Birthday";
			} else {
				_birthday.Text = BaseViewModel.Settings.Birthday;
			}

			_state = view.FindViewById<MvxSpinner>(Resource.Id.state);

			var bindingSet = this.CreateBindingSet<RegistrationView, RegistrationViewModel>();
			bindingSet
				.Bind(((AppCompatActivity)Activity).SupportActionBar)
				.For(v => v.Title)
				.To(vm => vm.Title);

			bindingSet.Apply();

			return view;
		}

		/// <summary>
		/// Returns true for every action, so the keyboard's default handling is always consumed.
		/// </summary>
		public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
		{
			if (actionId == ImeAction.Next)
			{
				if (v.Id == Resource.Id.name) {
					_gender.RequestFocus();
					ShowDialog();
				}
			}

			if (actionId == ImeAction.Done)
			{
				ViewModel.CompleteRegistrationCommand.Execute();
			}

			return true;
		}

		public void ShowDialog()
		{
			// The picker always opens at today's date minus thirty years, ignoring any earlier
			// choice or stored birthday.
			_date = DateTime.Now.AddYears(-30);

			// DatePickerDialog months are zero-based while DateTime.Month runs 1 to 12, hence the
			// minus one on the month argument.
			var dialog = new DatePickerDialog(
				Activity,
				HandleDateSet,
				_date.Year,
				_date.Month - 1,
				_date.Day);

			dialog.Show();
		}

		void HandleDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
		{
			_date = e.Date;
			// The date goes to the view model as yyyy-MM-dd text and the same string is shown in
			// the field.
			_birthday.Text = ViewModel.Birthday = _date.ToString("yyyy-MM-dd");
		}

		public override void OnResume()
		{
			base.OnResume();

			ViewModel.Load();

			Activity.SetupActionBar(ActionBarSetupOption.HideNavigationDrawerAndHome);
		}
	}
}

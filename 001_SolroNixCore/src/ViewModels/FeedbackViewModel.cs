/*
 * Collects a feedback description, checks it, and posts it to the "feedback" API through the Azure
 * client, reporting the result with toasts. SubmitCommand validates first, and any entry left in
 * Errors stops the submit before a network call is made. Validation results live in Errors, keyed
 * by property name, so the view can bind to them. A false reply from the API becomes a
 * SubmissionFailedException, whose message is shown to the user; any other exception goes to
 * AsyncErrorHandler.
 */
using System;
using System.Threading.Tasks;
using SolroNix.Core.Services;
using Cirrious.MvvmCross.ViewModels;
using Acr.UserDialogs;
using SolroNix.Core.Models;
using System.Security.Cryptography;
using System.Collections.ObjectModel;
using SolroNix.Core.Helpers;
using System.Net.Http;
using System.Collections.Generic;

namespace SolroNix.Core.ViewModels
{
	public class FeedbackViewModel : BaseViewModel
	{
		private readonly IAzureService _azureService;
		private readonly IUserDialogs _dialogService;

		public FeedbackViewModel (IAzureService azureService, IUserDialogs dialogService)
		{
			_azureService = azureService;
			_dialogService = dialogService;
			Title = "Feedback";
		}

		/// <summary>
		/// Holds at most one message per property name; UpdateError adds or removes the
		/// "Description" entry.
		/// </summary>
		private ObservableDictionary<string, string> _errors = new ObservableDictionary<string, string> ();

		public ObservableDictionary<string, string> Errors {
			get {
				return _errors;
			}
			set {
				_errors = value;
				RaisePropertyChanged<ObservableDictionary<string, string>> (() => Errors);
			}
		}

		private ObservableCollection<FeedbackType> _feedbackTypes = new ObservableCollection<FeedbackType> ();

		public ObservableCollection<FeedbackType> FeedbackTypes {
			get {
				return _feedbackTypes;
			}
			set {
				_feedbackTypes = value;
				RaisePropertyChanged<ObservableCollection<FeedbackType>> (() => FeedbackTypes);
			}
		}

		private string _description = String.Empty;

		public string Description {
			get {
				return _description;
			}
			set {
				_description = value;
				RaisePropertyChanged<string> (() => Description);
			}
		}

		#region SubmitCommand

		/// <summary>
		/// While true, Validate returns at once and leaves Errors unchanged.
		/// </summary>
		private bool _disableValidation = false;

		private MvxCommand _submitCommand;

		public MvxCommand SubmitCommand {
			get {
				// Created lazily on first read and reused after that.
				return _submitCommand ?? (_submitCommand = new MvxCommand (async () => await ExecuteSubmitCommand ()));
			}
		}

		private class SubmissionSuccessException : Exception
		{
			public SubmissionSuccessException (string Message) : base (Message)
			{
			}
		}

		/// <summary>
		/// Carries a user-facing message; ExecuteSubmitCommand catches it and shows it as a toast
		/// instead of passing it to the error handler.
		/// </summary>
		private class SubmissionFailedException : Exception
		{
			public SubmissionFailedException (string Message) : base (Message)
			{
			}
		}

		private async Task ExecuteSubmitCommand ()
		{
			try {

				Validate ();
				if (Errors.Count > 0) {
					return;
				}

				bool isSubmitted = false;

				// Disposing the loading dialog when the using block ends hides it, even when the
				// failure exception is thrown inside the block.
				using (var loading = _dialogService.Loading ("Saving...")) {

					// The body sends the stored auth id and a fixed feedback type id with the
					// entered text.
					var content = new Dictionary<string, string> { 
					{ "userId", Settings.AuthId },
					{ "feedbackTypeId", "e79ea38b-2c0e-4ee7-91d0-58c51f4ed00e" },
					{ "description", Description }
				};

					isSubmitted = await _azureService.Client.InvokeApiAsync<bool> (
						"feedback",
						HttpMethod.Post,
						content
					);

					IsBusy = false;

					if (!isSubmitted) {
						throw new SubmissionFailedException ("Failed to submit your feedback");
					}
				}

				_dialogService.Toast ("Successfully submitted your feedback", 3, null, Acr.UserDialogs.MaskType.Black);
				// Reached only when the API returned true, so a failed submit keeps the text for
				// another try.
				Description = "";

			} catch (SubmissionFailedException se) {

				// Duplicate Exception message as we don't need to log this exception
				_dialogService.Toast (se.Message, 3, null, Acr.UserDialogs.MaskType.Black);

			} catch (Exception ex) {
				AsyncErrorHandler.HandleException (ex);
			}
		}

		#endregion

		#region LoadCommand

		private MvxCommand _loadCommand;

		public MvxCommand LoadCommand {
			get {
				return _loadCommand ?? (_loadCommand = new MvxCommand (async () => await ExecuteLoadCommand ()));
			}
		}

		private async Task ExecuteLoadCommand ()
		{
			try {
				IsBusy = true;
				_disableValidation = true;
				IsBusy = false;
				_disableValidation = false;
			} catch (Exception e) {
				AsyncErrorHandler.HandleException (e);
			}
		}

		#endregion

		#region Validation

		private void Validate ()
		{
			if (_disableValidation)
				return;

			UpdateError (String.IsNullOrEmpty (Description), "Description", "Description is required");

			if (!String.IsNullOrEmpty (Description)) {
				// Runs only for non-empty text; for example, 300 characters adds the length
				// message, while 200 leaves the key removed by the previous call.
				UpdateError (Description.Length > 250, "Description", "Description must not exceed 150 characters");
			}
		}

		/// <summary>
		/// Adds a message only when the key is absent, so an existing message for that property is
		/// kept rather than replaced.
		/// </summary>
		private void UpdateError (bool isInError, string propertyName, string errorMessage)
		{
			if (isInError) {
				if (!Errors.ContainsKey (propertyName)) {
					Errors [propertyName] = errorMessage;
				}
			} else {
				if (Errors.ContainsKey (propertyName)) {
					Errors.Remove (propertyName);
				}
			}
		}

		#endregion
	}
}

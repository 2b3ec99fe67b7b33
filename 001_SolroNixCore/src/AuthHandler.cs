/*
 * Wraps outgoing HTTP requests so that a 401 Unauthorized reply starts a sign-in round and one
 * retry. SendAsync sends a copy of the request. On a 401 it clears stored preferences, logs out of
 * IAzureService and shows the auth view. If the service then has a user, it passes that user to
 * the save delegate and resends a second copy carrying the user's token. Client must be set before
 * the first send, and unhandled errors are reported to AsyncErrorHandler and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Newtonsoft.Json;
using SolroNix.Core.Services;
using Microsoft.WindowsAzure.MobileServices;
using SolroNix.Core.ViewModels;

namespace SolroNix.Core
{
	public class AuthHandler : DelegatingHandler
	{
	    private readonly IAzureService _azureService;
		readonly Action<MobileServiceUser> _saveUserDelegate;

		public MobileServiceClient Client { get; set; }

		public AuthHandler(Action<MobileServiceUser> saveUserDelegate)
		{
			_saveUserDelegate = saveUserDelegate;
		    _azureService = Mvx.Resolve<IAzureService>();
		}

		protected async override Task<HttpResponseMessage> SendAsync (HttpRequestMessage request, CancellationToken cancellationToken)
		{
		    try
		    {
		        if (Client == null)
		        {
		            throw new InvalidOperationException(
		                "Make sure to set the 'Client' property in this handler before using it.");
		        }

		        // Sends a copy rather than the caller's message, so a second copy can still be
		        // built for the retry.
		        var newRequest = await CloneRequest(request);

		        var response = await base.SendAsync(newRequest, cancellationToken);

                // Any status other than 401, including other error codes, goes straight back to
                // the caller.
                if (response.StatusCode != HttpStatusCode.Unauthorized) return response;

		        try
		        {
                    var sharedPreferencesService = Mvx.Resolve<ISharedPreferencesService>();
		            sharedPreferencesService.Clear();

                    _azureService.Logout();

                    // A new MainViewModel is constructed here only to run its ShowAuthViewCommand;
                    // it is not the instance on screen.
                    var mainViewModel = Mvx.IocConstruct<MainViewModel>();
		            mainViewModel.ShowAuthViewCommand.Execute(null);

		            MobileServiceUser user = null;
                    // The user read here may still be null; with no user to retry as, the original
                    // 401 response is returned.
                    user = _azureService.User;
                    if (user == null) return response;

                    try
		            {
                        var newRequest2 = await CloneRequest(request);
		                _saveUserDelegate.Invoke(user);
           
                        // The clone still carries the old X-ZUMO-AUTH value, and Headers.Add
                        // appends rather than replaces, so the old value is removed first.
                        newRequest2.Headers.Remove("X-ZUMO-AUTH");
                        newRequest2.Headers.Add("X-ZUMO-AUTH", user.MobileServiceAuthenticationToken);

                        response = await base.SendAsync(newRequest2, cancellationToken);

                    }
		            catch (InvalidOperationException)
		            {
		                return response;
		            }

                    return response;
		        }
		        catch (InvalidOperationException)
		        {
		            return response;
		        }
		    }
		    catch (Exception e)
		    {
		        AsyncErrorHandler.HandleException(e);
                throw;
		    }
		}

		/// <summary>
		/// Builds a fresh message with the same method, URI and request headers. A body is copied
		/// only when it has a Content-Type: it is read as a string and rewrapped as UTF-8
		/// StringContent with the original media type.
		/// </summary>
		async Task<HttpRequestMessage> CloneRequest(HttpRequestMessage request)
		{
		    try
		    {
                var newrequest = new HttpRequestMessage(request.Method, request.RequestUri);
			    foreach (var header in request.Headers)
			    {
				    newrequest.Headers.Add(header.Key, header.Value);
			    }

			    if (request.Content != null && request.Content.Headers.ContentType != null)
			    {
				    var content = await request.Content.ReadAsStringAsync();
				    var mediaType = request.Content.Headers.ContentType.MediaType;
				    newrequest.Content = new StringContent(content, Encoding.UTF8, mediaType);
				    foreach (var header in request.Content.Headers)
				    {
					    // StringContent already sets Content-Type, so copying it would add a
					    // second value; all other content headers are copied as they are.
					    if (!header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
					    {
						    newrequest.Content.Headers.Add(header.Key, header.Value);
					    }
				    }
			    }
			    return newrequest;
		    }
		    catch (Exception e)
		    {
		        AsyncErrorHandler.HandleException(e);
		        throw;
		    }
		}
	}
}

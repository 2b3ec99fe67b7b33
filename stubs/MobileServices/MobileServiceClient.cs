// Replacement for the Azure Mobile Services client (Microsoft.WindowsAzure.MobileServices):
// custom API calls over real HTTP through the handlers given, and sign-in against the service's
// login endpoint.
namespace Microsoft.WindowsAzure.MobileServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public enum MobileServiceAuthenticationProvider
    {
        Google,
        Facebook,
    }

    public class MobileServiceUser
    {
        public MobileServiceUser(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; set; }
        public string MobileServiceAuthenticationToken { get; set; }
    }

    /// <summary>
    /// Platform start-up of the client library; nothing to do here.
    /// </summary>
    public static class CurrentPlatform
    {
        public static void Init()
        {
        }
    }

    /// <summary>
    /// Thrown when the service answers with a failure status.
    /// </summary>
    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message, HttpRequestMessage request, HttpResponseMessage response)
            : base(message)
        {
            Request = request;
            Response = response;
        }

        public HttpRequestMessage Request { get; private set; }
        public HttpResponseMessage Response { get; private set; }
    }

    /// <summary>
    /// Sends {ApplicationUri}api/{name}?{parameters} with the X-ZUMO-AUTH header of CurrentUser
    /// through the handlers (first outermost) and reads the JSON answer.
    /// </summary>
    public class MobileServiceClient : IDisposable
    {
        private readonly HttpClient _http;

        public MobileServiceClient(string applicationUrl, string applicationKey, params HttpMessageHandler[] handlers)
        {
            ApplicationUri = new Uri(applicationUrl.TrimEnd('/') + "/");
            ApplicationKey = applicationKey;
            HttpMessageHandler pipeline = new HttpClientHandler();
            // Handlers that are not a DelegatingHandler are dropped here. The real client instead
            // takes a last non-delegating handler as the innermost one, in place of
            // HttpClientHandler.
            foreach (var handler in (handlers ?? new HttpMessageHandler[0]).OfType<DelegatingHandler>().Reverse())
            {
                handler.InnerHandler = pipeline;
                pipeline = handler;
            }
            _http = new HttpClient(pipeline);
        }

        public Uri ApplicationUri { get; private set; }
        public string ApplicationKey { get; private set; }
        public MobileServiceUser CurrentUser { get; set; }

        public Task<T> InvokeApiAsync<T>(string apiName, HttpMethod method, IDictionary<string, string> parameters)
        {
            return InvokeApiAsync<object, T>(apiName, null, method, parameters);
        }

        /// <summary>
        /// The same call with the body sent as JSON.
        /// </summary>
        public async Task<U> InvokeApiAsync<T, U>(string apiName, T body, HttpMethod method, IDictionary<string, string> parameters)
        {
            var query = parameters == null || parameters.Count == 0 ? "" : "?" + string.Join("&",
                parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            var request = new HttpRequestMessage(method, new Uri(ApplicationUri, "api/" + apiName + query));
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
            }
            var json = await SendAsync(request);
            return string.IsNullOrWhiteSpace(json) ? default(U) : JsonConvert.DeserializeObject<U>(json);
        }

        /// <summary>
        /// The provider's sign-in page stands in as POST login/{provider}, which answers the user
        /// id and token ({"user":{"userId":..},"authenticationToken":..}).
        /// </summary>
        public async Task<MobileServiceUser> LoginAsync(MobileServiceAuthenticationProvider provider)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(ApplicationUri, "login/" + provider.ToString().ToLowerInvariant()));
            var answer = JObject.Parse(await SendAsync(request));
            CurrentUser = new MobileServiceUser((string)answer.SelectToken("user.userId"))
            {
                MobileServiceAuthenticationToken = (string)answer["authenticationToken"]
            };
            return CurrentUser;
        }

        /// <summary>
        /// The platform sign-in, given the context that would show the provider's page.
        /// </summary>
        public Task<MobileServiceUser> LoginAsync(object context, MobileServiceAuthenticationProvider provider)
        {
            return LoginAsync(provider);
        }

        public void Logout()
        {
            CurrentUser = null;
        }

        public void Dispose()
        {
            _http.Dispose();
        }

        private async Task<string> SendAsync(HttpRequestMessage request)
        {
            request.Headers.Add("X-ZUMO-APPLICATION", ApplicationKey);
            if (CurrentUser != null && CurrentUser.MobileServiceAuthenticationToken != null)
            {
                request.Headers.Add("X-ZUMO-AUTH", CurrentUser.MobileServiceAuthenticationToken);
            }
            var response = await _http.SendAsync(request);
            var body = response.Content == null ? null : await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                throw new MobileServiceInvalidOperationException(ErrorMessage(body, response), request, response);
            }
            return body;
        }

        private static string ErrorMessage(string body, HttpResponseMessage response)
        {
            try
            {
                var error = JObject.Parse(body);
                var message = (string)(error["message"] ?? error["error"]);
                if (message != null)
                {
                    return message;
                }
            }
            catch (Exception)
            {
            }
            return string.Format("The request could not be completed.  ({0})", response.ReasonPhrase);
        }
    }
}

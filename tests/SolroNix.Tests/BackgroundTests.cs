/*
 * Checks work the app does away from the screens: location fixes posted for the signed-in user,
 * fixes dropped when no username is stored, push tags and message logging after a restart, and an
 * expired session that signs the user out. Location steps feed fixes to the running app, and the
 * Store records each post as a dictionary of string fields. Tests that swap a global, the culture
 * or Console.Out, put it back in a finally block.
 */
using System;
using System.Globalization;
using System.IO;
using SolroNix.Core.ViewModels;
using Xunit;

namespace SolroNix.Tests
{
    public class BackgroundTests
    {
        [Fact]
        public void LaterFixesArePostedWithStoredUsername()
        {
            // On a phone whose culture writes a decimal comma, the coordinates still go with a point.
            var culture = CultureInfo.DefaultThreadCurrentCulture;
            // German culture writes 1,57, so a coordinate formatted with the current culture would
            // fail the point-decimal asserts below; the old culture is restored in finally so
            // other tests are not affected.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var rider = new Rider())
                {
                    rider.SignIn();
                    // Three fixes leave two stored posts, so the first fix is not sent.
                    rider.Run("location 1.55 110.34", "location 1.56 110.35", "location 1.57 110.36");

                    Assert.Equal(2, rider.Store.Locations.Count);
                    // Index 1 is the latest post, from the third fix; its userId is the stored
                    // username (the email), not the account id.
                    var last = rider.Store.Locations[1];
                    Assert.Equal("aisyah@example.com", last["userId"]);
                    Assert.Equal(("1.57", "110.36"), (last["lat"], last["lng"]));
                }
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = culture;
            }
        }

        [Fact]
        public void FixesAreDroppedWithNoStoredUsername()
        {
            using (var rider = new Rider())
            {
                // With no sign-in there is no stored username; the planner still moves its camera
                // to the first fix, printed with five decimals, yet nothing is posted.
                rider.Run("menu Journey Planner", "location 1.55 110.34", "location 1.56 110.35");

                Assert.Contains("camera 1.55000,110.34000", rider.Screen);
                Assert.Empty(rider.Store.Locations);
            }
        }

        [Fact]
        public void PushRegistersUserTagsAndLogsMessages()
        {
            using (var rider = new Rider())
            {
                rider.SignIn();
                // Push tags are set on start-up, so a restart after signing in is what registers
                // the user id and postcode.
                var screen = rider.Restart();
                Assert.Contains("Push tags: userid:acc-aisyah, postcode:81100", screen);

                var console = Console.Out;
                var log = new StringWriter();
                // Received messages are written to standard output, so it is pointed at a buffer
                // for the push and restored in finally.
                Console.SetOut(log);
                try
                {
                    rider.Run("push title=Delay route=R1");
                }
                finally
                {
                    Console.SetOut(console);
                }

                Assert.Contains("Received Notification", log.ToString());
                Assert.Contains("Key: title, Value: Delay", log.ToString());
                Assert.Contains("Key: route, Value: R1", log.ToString());
            }
        }

        [Fact]
        public void ExpiredSessionClearsSettingsAndOpensSignIn()
        {
            using (var rider = new Rider())
            {
                rider.SignIn();
                // Clearing the store's tokens makes the signed-in token fail on the next
                // authorised request, the location post.
                rider.Store.Tokens.Clear();
                var log = rider.Logged("location 1.55 110.34", "location 1.56 110.35");
                var screen = rider.Screen;

                Assert.Contains("Title: Log In or Sign Up", screen);
                // The failed request must be handled, neither throwing nor leaving an error line
                // on screen.
                Assert.DoesNotContain("NullReferenceException", log);
                Assert.DoesNotContain("\nError:", screen);
                Assert.Empty(rider.Store.Locations);
                Assert.Equal(string.Empty, BaseViewModel.Settings.AuthUsername);
                Assert.Equal(string.Empty, BaseViewModel.Settings.AuthToken);
                Assert.Equal(string.Empty, BaseViewModel.Settings.AuthId);

                // The cleared settings are persisted, so a restart also opens sign-in.
                Assert.Contains("Title: Log In or Sign Up", rider.Restart());
            }
        }
    }
}

/*
 * Checks where the app opens: on sign-in for a new data folder, and on the journey planner after a
 * restart with a stored user. It also checks that every drawer entry opens its screen without an
 * error.
 */
using Xunit;

namespace SolroNix.Tests
{
    public class StartTests
    {
        [Fact]
        public void SignedOutStartsOnSignInAndStoredUserOnJourneyPlanner()
        {
            using (var rider = new Rider())
            {
                Assert.Contains("Log In or Sign Up", rider.Screen);
                rider.SignIn();
                Assert.Contains("Journey Planner", rider.Screen);

                // Restart keeps the data folder, so the signed-in user carries over.
                var screen = rider.Restart();
                Assert.Contains("Journey Planner", screen);
                Assert.DoesNotContain("Log In or Sign Up", screen);
            }
        }

        [Fact]
        public void DrawerReachesEveryScreen()
        {
            using (var rider = new Rider())
            {
                // No sign-in happens first, so every screen must open for a signed-out rider.
                foreach (var entry in new[] { "News and Highlights", "Events", "Bus Service", "Feedback", "About Us", "Journey Planner" })
                {
                    var screen = rider.Run("menu " + entry);
                    Assert.DoesNotContain("\nError:", screen);
                    // Only the first word of the menu entry is matched against the title, because
                    // titles can differ from the menu text, as with "News & Highlights".
                    Assert.Contains("Title: " + entry.Split(' ')[0], screen);
                }
            }
        }
    }
}

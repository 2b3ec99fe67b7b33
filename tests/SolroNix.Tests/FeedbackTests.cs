using Xunit;

namespace SolroNix.Tests
{
    public class FeedbackTests
    {
        [Fact]
        public void SubmittedFeedbackIsStoredWithTheUserIdAndTheBoxClears()
        {
            using (var rider = new Rider())
            {
                rider.SignIn();
                // Run sends the commands in order and returns only the screen printed after the
                // last one, so every check below applies to the state after submitting.
                var screen = rider.Run("menu Feedback", "type description The JL1 was on time", "tap submit");

                Assert.Contains("Toast: Successfully submitted your feedback", screen);
                // The box showing its hint text again, rather than the typed words, is how the
                // test sees that it was cleared after sending.
                Assert.Contains("EditText #description: (Your feedback)", screen);
                // Assert.Single fails on zero or on several records and otherwise returns the one
                // record, so submitting must store exactly one.
                var sent = Assert.Single(rider.Store.Feedback);
                Assert.Equal("acc-aisyah", sent["userId"]);
                Assert.Equal("The JL1 was on time", sent["description"]);
            }
        }

        /// <summary>
        /// 0 and 251 sit just outside the allowed range and 250 is its upper edge. A null error
        /// means the submission must succeed.
        /// </summary>
        [Theory]
        [InlineData(0, "Description is required")]
        [InlineData(250, null)]
        [InlineData(251, "Description must not exceed")]
        public void DescriptionMustBeGivenAndAtMost250Characters(int length, string error)
        {
            using (var rider = new Rider())
            {
                rider.Run("menu Feedback");
                // For length 0 nothing is typed at all, so the empty-box case is the untouched
                // field.
                if (length > 0)
                {
                    rider.Run("type description " + new string('a', length));
                }

                var screen = rider.Run("tap submit");
                if (error == null)
                {
                    Assert.Single(rider.Store.Feedback);
                    Assert.Contains("Successfully submitted", screen);
                }
                else
                {
                    Assert.Empty(rider.Store.Feedback);
                    // For 251 only the start of the message is matched, so the test doesn't depend
                    // on how the limit is worded after "exceed".
                    Assert.Contains("TextView #descriptionError: " + error, screen);
                }
            }
        }

        [Fact]
        public void AboutUsShowsThreeTitledTabs()
        {
            using (var rider = new Rider())
            {
                var screen = rider.Run("menu About Us");
                Assert.Contains("Title: About Us", screen);
                // Square brackets mark the selected tab; the first tab is selected when the screen
                // opens.
                Assert.Contains("[Corporate Profile] | Our Services | Vision & Mission", screen);
                Assert.Contains("TextView: Corporate Profile", screen);

                // Tab numbers count from zero, so "tab 1" selects the second tab, Our Services.
                screen = rider.Run("tab 1");
                Assert.Contains("Corporate Profile | [Our Services] | Vision & Mission", screen);
                Assert.Contains("TextView: Our Services", screen);

                screen = rider.Run("tab 2");
                // The tab label reads "Vision & Mission", but its body text reads "Vision and
                // Mission", so the check uses the body's wording.
                Assert.Contains("TextView: Vision and Mission", screen);
                Assert.DoesNotContain("\nError:", screen);
            }
        }
    }
}

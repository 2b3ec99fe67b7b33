/*
 * Checks the News and Highlights list and its detail screen: the seeded items load, a row opens
 * its detail, and Home goes back to the list. It also checks that a refresh follows the store, and
 * that a failed load or refresh does not leave a loading indicator showing.
 */
using System.Linq;
using Xunit;

namespace SolroNix.Tests
{
    public class NewsTests
    {
        [Fact]
        public void ListShowsTitlesAndDatesAndRowOpensDetail()
        {
            using (var rider = new Rider())
            {
                var screen = rider.Run("menu News and Highlights");
                Assert.Contains("Title: News & Highlights", screen);
                Assert.Contains("3 rows", screen);
                // Only the date's shape is checked: two digits, a three-letter month and a
                // four-digit year. The test doesn't depend on which date is shown.
                Assert.Matches(@"\[1\] Larkin Sentral platform works \| \d\d \w{3} \d{4}", screen);

                // Row indices count from zero, so row 1 is the Larkin item.
                screen = rider.Run("item newsList 1");
                Assert.Contains("Title: Larkin Sentral platform works", screen);
                Assert.Contains("SE2 buses board at platform 6.", screen);
                Assert.Contains("https://selatanexpress.example/notices", screen);
                Assert.DoesNotContain("\nError:", screen);

                // Returning home must show the list again, with its first item still at row 0.
                screen = rider.Run("home");
                Assert.Contains("Title: News & Highlights", screen);
                Assert.Contains("[0] New JL1 timetable", screen);
            }
        }

        [Fact]
        public void RefreshDropsItemsTheServiceNoLongerLists()
        {
            using (var rider = new Rider())
            {
                Assert.Contains("Larkin Sentral platform works", rider.Run("menu News and Highlights"));
                // The item is removed from the services store after the first load, so only a
                // refresh can notice that it is gone.
                rider.Store.News.RemoveAll(n => n.Id == "news-larkin");

                var screen = rider.Run("refresh refresher");
                Assert.Contains("2 rows", screen);
                Assert.DoesNotContain("Larkin Sentral platform works", screen);
                // The item below the removed one moves up to row 1.
                Assert.Contains("[1] Pay by card on every Iskandar Shuttle bus", screen);
            }
        }

        [Fact]
        public void OfflineLoadAndRefreshHideTheirLoading()
        {
            using (var rider = new Rider())
            {
                // Only the transit service is taken offline, before the screen first loads, so
                // both the first load and the refresh fail.
                rider.Offline("SOLRONIX_TRANSIT_URL");
                var screen = rider.Run("menu News and Highlights");
                Assert.Contains("Title: News & Highlights", screen);
                // If a "Progress:" line stayed on the screen, the loading indicator would still be
                // showing after the failure.
                Assert.DoesNotContain("Progress:", screen);
                Assert.DoesNotContain("Progress:", rider.Run("refresh refresher"));
            }
        }
    }
}

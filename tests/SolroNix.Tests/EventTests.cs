/*
 * Covers the events section: upcoming and past lists and their detail pages, an event's tickets
 * and how ticket strings become rows, checkpoint scans, and the last day a checkpoint shows. Store
 * events are placed relative to today through StartDay and EndDay, so Row builds the expected date
 * cell from today's date. Two tests wrap a back step in Logged to check that returning to a list
 * makes exactly one event request and no insights request.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SolroNix.Core;
using SolroNix.Core.Repositories;
using SolroNix.Services;
using Xunit;

namespace SolroNix.Tests
{
    public class EventTests
    {
        /// <summary>
        /// Builds the upcoming list's date cell for a day offset: two-digit day, a bar, then the
        /// month abbreviation in capitals.
        /// </summary>
        static string Row(int day) => DateTime.Today.AddDays(day).ToString("dd | ") + DateTime.Today.AddDays(day).ToString("MMM").ToUpper();

        [Fact]
        public void UpcomingRowOpensDetailWithMarkerAndLinks()
        {
            using (var rider = new Rider())
            {
                var heritage = rider.Store.Events.First(e => e.Id == "event-heritage");
                heritage.WebsiteUrl = "jbheritagewalk.example";
                heritage.FacebookUrl = "";
                var screen = rider.Run("menu Events");
                Assert.Contains("[0] " + Row(7) + " | Johor Bahru Heritage Walk | ", screen);

                screen = rider.Run("item eventUpcomingListview 0");
                Assert.Contains("Title: Johor Bahru Heritage Walk", screen);
                Assert.Contains("camera 1.46140,103.76090 zoom 15", screen);
                Assert.Contains("marker Johor Bahru Heritage Walk at 1.46140,103.76090", screen);
                Assert.Contains("TextView: Jalan Tan Hiok Nee, 80000 Johor Bahru, Johor", screen);
                Assert.DoesNotContain("#facebook", screen);
                Assert.Contains("Browser: http://jbheritagewalk.example", rider.Run("tap website"));
                // Register opens https on the same host with /register, while the website link
                // gets http.
                Assert.Contains("Browser: https://jbheritagewalk.example/register", rider.Run("tap register"));

                // An event added after the list loaded, which must not appear until the list is
                // refreshed.
                rider.Store.Events.Add(new EventItem { Id = "event-new", Title = "Night Market Ride", StartDay = 3, EndDay = 40 });
                var log = rider.Logged("back");
                Assert.Single(Regex.Matches(log, "GET /api/Event"));
                Assert.DoesNotContain("insights", log);
                // Switching tabs away and back does not reload the list either.
                Assert.DoesNotContain("Night Market Ride", rider.Run("tab 1", "tab 0"));
                // A refresh fetches again, and the new event three days ahead comes first.
                Assert.Contains("[0] " + Row(3) + " | Night Market Ride | ", rider.Run("refresh eventUpcomingRefresher"));
            }
        }

        [Fact]
        public void OfflineUpcomingListHidesItsLoading()
        {
            using (var rider = new Rider())
            {
                rider.Offline("SOLRONIX_TRANSIT_URL");
                // With the service unreachable the loading indicator must still close.
                Assert.DoesNotContain("Progress:", rider.Run("menu Events"));
            }
        }

        [Fact]
        public void TicketsListTheEventsTicketsAndOpenOne()
        {
            using (var rider = new Rider())
            {
                var screen = rider.Run("menu Events", "item eventUpcomingListview 1", "tap tickets");
                Assert.Contains("Title: Car-Free Morning at Dataran Bandaraya", screen);
                Assert.Contains("ticketList: 1 rows", screen);
                // Ticket times show as day/month/year and 24-hour time.
                Assert.Contains("[0] CF-2001 | " + DateTime.Today.AddDays(-4).ToString("dd/MM/yyyy") + " 10:00", screen);

                screen = rider.Run("item ticketList 0");
                Assert.Contains("Title: CF-2001", screen);
                Assert.Contains("#referenceCode: CF-2001", screen);
            }
        }

        /// <summary>
        /// Ticket strings put '|' between tickets and ';' between code and time: empty pieces and
        /// pieces without ';' are skipped, a piece whose time does not parse lists its code alone,
        /// and a piece with three parts or an empty code gives no row.
        /// </summary>
        [Theory]
        [InlineData("A1;2015-03-01 10:00|bad", "[0] A1 | 01/03/2015 10:00", 1)]
        [InlineData("|A1;2015-03-01 10:00||B2;2015-03-02 09:30|", "[1] B2 | 02/03/2015 09:30", 2)]
        [InlineData("A1;not a date", "[0] A1\n", 1)]
        [InlineData("A1;2015-03-01;x|;2015-03-01", "0 rows", 0)]
        public async Task TicketStringsAreSplitIntoRows(string tickets, string expected, int rows)
        {
            using (var rider = new Rider())
            {
                rider.Run("menu Events", "item eventUpcomingListview 0");
                // The current event saved by opening its detail is read back, its ticket string
                // replaced and saved, so the tickets screen builds its rows from the new string.
                var repository = new EventUpcomingRepository();
                var current = await repository.GetCurrentAsync();
                current.Tickets = tickets;
                await repository.UpdateAsync(current);

                var screen = rider.Run("tap tickets");
                Assert.Contains("ticketList: " + rows + " rows", screen);
                Assert.Contains(expected, screen);
            }
        }

        [Fact]
        public void CheckPointScanStoresTheRidersKnownCodesOnly()
        {
            using (var rider = new Rider())
            {
                rider.SignIn();
                rider.Run("menu Events", "item eventUpcomingListview 0");
                // The scanned code is set first and the checkpoint button then sends it; a known
                // code is stored with the username (email) as userId.
                Assert.Contains("Toast: CheckPoint Scan Success", rider.Run("scan EV-HERITAGE", "tap scanCheckPoint"));
                var stored = Assert.Single(rider.Store.CheckPoints);
                Assert.Equal("aisyah@example.com", stored["userId"]);
                Assert.Equal("EV-HERITAGE", stored["checkPointId"]);

                // An unknown code fails and adds nothing to the store.
                Assert.Contains("Toast: CheckPoint Scan Failed", rider.Run("scan NOT-A-CODE", "tap scanCheckPoint"));
                Assert.Single(rider.Store.CheckPoints);
            }
        }

        [Fact]
        public void PastTabListsLastTwoYearsAndOpensDetail()
        {
            using (var rider = new Rider())
            {
                var screen = rider.Run("menu Events", "tab 1");
                Assert.Contains("eventPastListview: 2 rows", screen);
                // Past rows show the date as day, short month and year.
                Assert.Contains("[1] Danga Bay Fun Run | " + DateTime.Today.AddDays(-30).ToString("dd MMM yyyy"), screen);

                // One event more than two years back and one two days back; after a refresh only
                // the recent one is added, giving three rows.
                rider.Store.Events.Add(new EventItem { Id = "event-old", Title = "Old Bus Parade", StartDay = -800, EndDay = -800 });
                rider.Store.Events.Add(new EventItem { Id = "event-recent", Title = "Recent Bus Parade", StartDay = -2, EndDay = -2 });
                screen = rider.Run("refresh eventPastRefresher");
                Assert.Contains("eventPastListview: 3 rows", screen);
                Assert.DoesNotContain("Old Bus Parade", screen);

                screen = rider.Run("item eventPastListview 1");
                Assert.Contains("Title: Danga Bay Fun Run", screen);
                Assert.Contains("TextView: A 5 km run along the Danga Bay waterfront.", screen);
                Assert.Contains("Browser: https://dangabayrun.example", rider.Run("tap website"));

                // Going back keeps the three rows and makes one event request.
                var log = rider.Logged("back");
                Assert.Contains("eventPastListview: 3 rows", rider.Screen);
                Assert.Single(Regex.Matches(log, "GET /api/Event"));
                Assert.DoesNotContain("insights", log);
            }
        }

        [Theory]
        [InlineData(0, 0, true)]
        [InlineData(0, 23 * 60 + 59, true)]
        [InlineData(1, 0, true)]
        [InlineData(-1, 23 * 60 + 59, false)]
        public void CheckPointShowsThroughTheLastDay(int endDay, int endMinute, bool shown)
        {
            // EndDate is today plus the day offset and minutes, so the cases are the start and
            // last minute of today, the start of tomorrow, and the last minute of yesterday; only
            // the last hides the checkpoint.
            var item = new EventDto { EndDate = DateTime.Today.AddDays(endDay).AddMinutes(endMinute) };
            Assert.Equal(shown, item.ShowCheckPoint);
        }
    }
}

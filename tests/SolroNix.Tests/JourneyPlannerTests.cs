/*
 * Checks the journey planner as a signed-in rider would see it: how the first location fix becomes
 * the origin, and how the place search fills its list and sets the destination. It also covers
 * route results, failed searches and how itinerary values are formatted. Most tests sign in and
 * send a fix first through SignInAt. The place tests then need "wait 3500" before a result row can
 * be chosen. Offline points one service setting at a closed port to make that service fail.
 */
using System;
using SolroNix.Core;
using SolroNix.Services;
using Xunit;

namespace SolroNix.Tests
{
    public class JourneyPlannerTests
    {
        /// <summary>
        /// The fix comes after sign-in, once the planner screen is showing, so the tests can rely
        /// on it being taken as the origin.
        /// </summary>
        static void SignInAt(Rider rider, string lat, string lng)
        {
            rider.SignIn();
            rider.Run("location " + lat + " " + lng);
        }

        [Fact]
        public void FirstFixBecomesOriginAndStartsLocationService()
        {
            using (var rider = new Rider())
            {
                SignInAt(rider, "1.463", "103.762");
                Assert.Contains("TextView #origin: Your Location", rider.Screen);
                // Coordinates are printed with five decimals, so 1.463 appears as 1.46300.
                Assert.Contains("camera 1.46300,103.76200 zoom 15", rider.Screen);
                Assert.Contains("marker Origin at 1.46300,103.76200", rider.Screen);

                // A later fix keeps the origin and reaches the service through the started location service.
                var screen = rider.Run("location 1.47 103.77", "wait 500");
                Assert.Contains("marker Origin at 1.46300,103.76200", screen);
                // After two fixes the store holds exactly one location record.
                Assert.Single(rider.Store.Locations);
            }
        }

        [Fact]
        public void SearchListsAddressesAndPlacesOnceAndPlaceBecomesDestination()
        {
            using (var rider = new Rider())
            {
                // The capitalised name and the "2" in the address let row [2] be told apart from
                // the other two Pelangi rows.
                rider.Store.Places.Add(new Place { PlaceId = "place-pelangi2", Name = "PLAZA PELANGI", Address = "Jalan Kuning 2, Taman Pelangi, 80400 Johor Bahru, Johor", Latitude = 1.48, Longitude = 103.778 });
                SignInAt(rider, "1.463", "103.762");
                // A term typed over before its search starts is not searched.
                Assert.Contains("#placeList: 0 rows", rider.Run("tap destination", "type searchTerm Pelangi", "type searchTerm Pel", "wait 3500"));

                // A failed search leaves the list for the next one.
                rider.Offline("SOLRONIX_GOOGLE_URL");
                rider.Run("type searchTerm Johor", "wait 3500");
                Environment.SetEnvironmentVariable("SOLRONIX_GOOGLE_URL", rider.Url);

                var screen = rider.Run("type searchTerm Pelangi", "wait 3500");
                // Three rows, each listed once, even though all three are Plaza Pelangi: two in
                // different formats, and the place added above, shown as its name followed by the
                // start of its address.
                Assert.Contains("#placeList: 3 rows", screen);
                Assert.Contains("[0] Plaza Pelangi | Jalan Kuning, Taman Pelangi", screen);
                Assert.Contains("[1] Plaza Pelangi, Jalan Kuning, Taman Pelangi", screen);
                Assert.Contains("[2] PLAZA PELANGI, Jalan Kuning 2", screen);

                screen = rider.Run("item placeList 1");
                Assert.Contains("Title: Journey Planner", screen);
                // Only the start of the address shows on the destination line.
                Assert.Contains("TextView #destination: Plaza Pelangi, Jalan Kuning", screen);
                // The destination is 1.47950,103.77700, not the added place's 1.48,103.778, so row
                // 1 is not the place added to the store.
                Assert.Contains("marker Destination at 1.47950,103.77700", screen);
                // Because a fix exists, the camera is fitted to the box running from the origin to
                // the destination.
                Assert.Contains("camera bounds 1.46300,103.76200 to 1.47950,103.77700", screen);
            }
        }

        [Fact]
        public void PlaceChosenBeforeAnyFixIsPinned()
        {
            using (var rider = new Rider())
            {
                // Without signing in or any location fix, the place can still be chosen from the
                // planner screen.
                var screen = rider.Run("menu Journey Planner", "tap destination", "type searchTerm Plaza", "wait 3500", "item placeList 0");
                Assert.Contains("marker Destination at 1.47950,103.77700", screen);
                // With no origin, the bounds shrink to the single destination point.
                Assert.Contains("camera bounds 1.47950,103.77700 to 1.47950,103.77700", screen);
            }
        }

        [Fact]
        public void TransitSearchShowsLegsAndItinerary()
        {
            using (var rider = new Rider())
            {
                SignInAt(rider, "1.463", "103.762");
                var screen = rider.Run("tap destination", "type searchTerm Plaza", "wait 3500", "item placeList 0", "tap search");
                Assert.Contains("Title: Search Result", screen);
                Assert.Contains("marker Origin at 1.46300,103.76200", screen);
                Assert.Contains("marker Destination at 1.47950,103.77700", screen);
                // The walking legs at each end share one colour, and the three-point middle leg
                // uses another; together they run from the origin to the destination.
                Assert.Contains("line 2 points #FF0000FF from 1.46300,103.76200", screen);
                Assert.Contains("line 3 points #FF888888 from 1.46430,103.76280 to 1.47900,103.77600", screen);
                Assert.Contains("line 2 points #FF0000FF from 1.47900,103.77600 to 1.47950,103.77700", screen);
                // Minutes and seconds are joined by a colon without zero padding, so 2 minutes 2
                // seconds prints as "2:2m".
                Assert.Contains("[0] Walk to Komtar JBCC (JB0003) | 2:2m | 0.17km", screen);
                Assert.Contains("[2] Walk to your destination | 1:29m | 0.12km", screen);
            }
        }

        /// <summary>
        /// There are two ways to get no route: a place with no result, or a reachable place while
        /// the route service is down. Either way the rider stays on the planner screen with a
        /// message.
        /// </summary>
        [Theory]
        [InlineData("Legoland", false, "Dialog: No result found")]
        [InlineData("Plaza", true, "Sorry no route found")]
        public void TransitSearchWithoutRouteStaysOnPlanner(string place, bool bingDown, string alert)
        {
            using (var rider = new Rider())
            {
                SignInAt(rider, "1.463", "103.762");
                rider.Run("tap destination", "type searchTerm " + place, "wait 3500", "item placeList 0");
                if (bingDown)
                {
                    // The route service is taken offline only after the place is chosen, so the
                    // place search still works and only the route request fails.
                    rider.Offline("SOLRONIX_BING_URL");
                }

                var screen = rider.Run("tap search");
                Assert.Contains("Title: Journey Planner", screen);
                Assert.Contains(alert, screen);
            }
        }

        /// <summary>
        /// 125 s is 2 min 5 s, giving "2:5m", and 3600 s gives "60:0m" because minutes are not
        /// carried into hours. With null values, the duration is "0:0m" and the distance is "km"
        /// with no number in front.
        /// </summary>
        [Theory]
        [InlineData("125", "0.17", "2:5m", "0.17km")]
        [InlineData("3600", "12.5", "60:0m", "12.5km")]
        [InlineData(null, null, "0:0m", "km")]
        public void ItineraryItemShowsBingSecondsAsMinutesAndSeconds(string seconds, string km, string duration, string distance)
        {
            // Both fields are strings; the test sets them directly, and the formatted values come
            // from the Duration and Distance properties.
            var item = new ItineraryItem { travelDuration = seconds, travelDistance = km };
            Assert.Equal(duration, item.Duration);
            Assert.Equal(distance, item.Distance);
        }
    }
}

/*
 * Tests the bus section: the route list and its two-hour cache, the search box, a route's map of
 * stops and road lines, road drawing for long or empty routes, and the polyline decoder. Rows
 * picks list lines out of the rendered screen by their bracketed index. RequestLog captures what
 * is printed to standard output so a test can count Google Directions requests made between Clear
 * and the assert. AssertRoadJoins then checks that each pair of neighbouring stops has a drawn
 * line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Gms.Maps.Model;
using SolroNix.Droid.Views.Bus;
using Xunit;

namespace SolroNix.Tests
{
    public class BusTests
    {
        [Fact]
        public void RoutesListShowsInboundRoutesByOperatorOrderThroughTheCache()
        {
            using (var rider = new Rider())
            {
                var screen = rider.Run("menu Bus Service");
                Assert.Contains("Title: Bus Services", screen);
                // Only the three inbound routes are listed, in operator order rather than by
                // title.
                Assert.Equal(new[]
                {
                    "[0] JL1 Tebrau City - JB Sentral | Johor Link Bus",
                    "[1] SE2 Larkin Sentral - JB Sentral | Selatan Express",
                    "[2] IS3 UTM Skudai - JB Sentral | Iskandar Shuttle"
                }, Rows(screen));

                // Within two hours the cached list is shown; older, it is fetched again.
                rider.Store.BusRoutes.First(r => r.Id == "route-se2-in").Title = "SE2 Larkin - JB";
                // The title was just changed in the store, but the list still shows the old one
                // because it comes from the cache.
                Assert.Contains("[1] SE2 Larkin Sentral - JB Sentral", rider.Run("menu Bus Service"));
                // The cache is a SQLite file somewhere under the app's data directory, and exactly
                // one must exist.
                var cache = Directory.GetFiles(rider.DataDir, "SolroNix-blobs.db", SearchOption.AllDirectories).Single();
                // Age moves every cache entry's creation time to three hours ago in UTC ticks,
                // past the two-hour limit.
                void Age()
                {
                    using (var db = new SQLite.SQLiteConnection(cache))
                    {
                        db.Execute("UPDATE CacheElement SET CreatedAt = ?", DateTime.UtcNow.AddHours(-3).Ticks);
                    }
                }
                Age();
                // With the entry aged out, the list is fetched again and shows the new title.
                Assert.Contains("[1] SE2 Larkin - JB | Selatan Express", rider.Run("menu Bus Service"));

                // Offline, the old list stays shown and cached.
                rider.Offline("SOLRONIX_TRANSIT_URL");
                Age();
                Assert.Contains("[1] SE2 Larkin - JB | Selatan Express", rider.Run("menu Bus Service"));
                Age();
                Assert.Contains("[1] SE2 Larkin - JB | Selatan Express", rider.Run("menu Bus Service"));
            }
        }

        [Fact]
        public void SearchMatchesStopTitleStopCodeAndRouteTitle()
        {
            using (var rider = new Rider())
            {
                rider.Run("menu Bus Service");
                // A stop-title search lists both directions of each route serving the stop,
                // including outbound ones the unfiltered list hides.
                Assert.Equal(new[] { "[0] IS3 JB Sentral - UTM Skudai | Iskandar Shuttle", "[1] IS3 UTM Skudai - JB Sentral | Iskandar Shuttle" },
                    Rows(rider.Run("type search danga")));
                Assert.Equal(new[] { "[0] SE2 JB Sentral - Larkin Sentral | Selatan Express", "[1] SE2 Larkin Sentral - JB Sentral | Selatan Express" },
                    Rows(rider.Run("type search jb0013")));
                Assert.Equal(new[] { "[0] JL1 JB Sentral - Tebrau City | Johor Link Bus", "[1] JL1 Tebrau City - JB Sentral | Johor Link Bus" },
                    Rows(rider.Run("type search jl1")));
                // Matching ignores case; only the first seven characters are compared because each
                // route's two titles differ by direction.
                Assert.Equal(new[] { "[0] IS3", "[1] IS3", "[2] JL1", "[3] JL1", "[4] SE2", "[5] SE2" },
                    Rows(rider.Run("type search SENTRAL")).Select(r => r.Substring(0, 7)));
                Assert.Empty(Rows(rider.Run("type search nowhere")));
                // An empty search shows all six routes, both directions of each.
                Assert.Equal(6, Rows(rider.Run("type search ")).Length);
            }
        }

        [Fact]
        public void RouteShowsItsStopsAndRoadOnTheMapAndGoesBackUp()
        {
            using (var log = new RequestLog())
            using (var rider = new Rider())
            {
                rider.Run("menu Bus Service");
                // Requests made while opening the list are dropped so only the route's own are
                // counted.
                log.Clear();
                var screen = rider.Run("item listView 0");
                Assert.Contains("Title: JL1 Tebrau City - JB Sentral", screen);
                Assert.Contains("marker AEON Tebrau City - JB0010 at 1.54850,103.79600 icon bus_marker", screen);
                Assert.Contains("marker JB Sentral - JB0001 at 1.46310,103.76490 icon bus_marker", screen);
                // Ten marker lines, one for each stop of the route.
                Assert.Equal(10, screen.Split('\n').Count(l => l.Contains("  marker ")));
                Assert.Contains("camera bounds 1.46120,103.76280 to 1.54850,103.79600", screen);
                // Neither a loading dialog nor an error line remains once drawing has finished.
                Assert.DoesNotContain("Progress:", screen);
                Assert.DoesNotContain("\nError:", screen);
                // Ten stops: stops 0-7, then 7-9.
                Assert.Equal(2, log.Count("/maps/api/directions/json"));
                AssertRoadJoins(screen, RouteStops(rider, "route-jl1-in"));

                // Home goes back up to the list, which still holds its three rows.
                screen = rider.Run("home");
                Assert.Contains("Title: Bus Services", screen);
                Assert.Equal(3, Rows(screen).Length);
            }
        }

        [Theory]
        [InlineData(0, 0)] // no stops: nothing to draw, and the loading dialog still goes
        [InlineData(15, 3)] // the last batch holds one stop
        [InlineData(17, 3)] // the last batch starts after the seventh stop
        public void LongRouteRoadHasNoGaps(int stops, int requests)
        {
            using (var log = new RequestLog())
            using (var rider = new Rider())
            {
                var codes = rider.Store.Stops.Select(s => s.Code).Take(stops).ToList();
                // The route takes the first seeded stop codes in order, under a title that puts it
                // at row 0 when searching LONG.
                rider.Store.BusRoutes.Add(new SolroNix.Services.Route { Id = "route-long", Title = "LONG", OperatorId = "op-jlb", IsInbound = true, Stops = codes });
                rider.Run("menu Bus Service", "type search LONG");
                log.Clear();
                var screen = rider.Run("item listView 0");
                Assert.Contains("Title: LONG", screen);
                // With batches of eight stops that share their end stop, 15 stops split as 0-7,
                // 7-14 and 14, and 17 as 0-7, 7-14 and 14-16: three requests each.
                Assert.Equal(requests, log.Count("/maps/api/directions/json"));
                Assert.DoesNotContain("Progress:", screen);
                AssertRoadJoins(screen, RouteStops(rider, "route-long"));
            }
        }

        [Theory]
        [InlineData("??", "0.00000,0.00000")]
        [InlineData("@@", "-0.00001,-0.00001")]
        [InlineData("_p~iF~ps|U_ulLnnqC_mqNvxq`@", "38.50000,-120.20000 40.70000,-120.95000 43.25200,-126.45300")]
        public void PolylineDecodes(string encoded, string points)
        {
            // GetUninitializedObject makes the view without running any constructor, so no view
            // setup happens before the private decoder is called through reflection.
            var view = RuntimeHelpers.GetUninitializedObject(typeof(BusStopsView));
            var decode = typeof(BusStopsView).GetMethod("decodePolyline", BindingFlags.NonPublic | BindingFlags.Instance);
            var path = (List<LatLng>)decode.Invoke(view, new object[] { encoded });
            // LatLng's ToString gives the five-decimal lat,lng text, and the decoded points are
            // joined with spaces.
            Assert.Equal(points, string.Join(" ", path));
        }

        static string[] Rows(string screen)
        {
            // List rows are the lines whose trimmed text starts with '[', the index prefix.
            return screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[")).ToArray();
        }

        static List<string> RouteStops(Rider rider, string routeId)
        {
            // Maps the route's stop codes, in route order, to the same LatLng text the screen
            // prints.
            return rider.Store.BusRoutes.First(r => r.Id == routeId).Stops
                .Select(c => rider.Store.Stops.First(s => s.Code == c))
                .Select(s => new LatLng(s.Latitude, s.Longitude).ToString()).ToList();
        }

        // Every stop is joined to the next by a drawn road line.
        static void AssertRoadJoins(string screen, List<string> stops)
        {
            for (var i = 1; i < stops.Count; i++)
            {
                // Carriage returns are removed so the line break after each pair matches on any
                // platform; that trailing break keeps one coordinate from matching as the start of
                // a longer one.
                Assert.Contains("from " + stops[i - 1] + " to " + stops[i] + "\n", screen.Replace("\r", string.Empty));
            }
        }

        /// <summary>The services stand-in's request lines (it writes one a request to standard output).</summary>
        sealed class RequestLog : IDisposable
        {
            /// <summary>
            /// The writer in place when the log was made, put back on Dispose.
            /// </summary>
            readonly TextWriter _old = Console.Out;
            /// <summary>
            /// Invariant culture, so numbers written into the log use a decimal point.
            /// </summary>
            readonly StringWriter _lines = new StringWriter(CultureInfo.InvariantCulture);

            public RequestLog()
            {
                // From here every Console write, each request line included, goes into the buffer.
                Console.SetOut(_lines);
            }

            public void Clear()
            {
                // Empties the buffer in place; the writer stays installed as Console.Out.
                _lines.GetStringBuilder().Clear();
            }

            public int Count(string path)
            {
                // Matches GET lines by path prefix, so a query string after the path still counts.
                return _lines.ToString().Split('\n').Count(l => l.StartsWith("GET " + path));
            }

            public void Dispose()
            {
                Console.SetOut(_old);
            }
        }
    }
}

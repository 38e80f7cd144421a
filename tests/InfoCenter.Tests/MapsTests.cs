/*
 * Tests the map panel: layers made from elements get pins from SQL rows, either by a place search
 * through a local geocoder service or by latitude and longitude, and the search bar and
 * right-click menu add and delete manual pins. PlacesFixture starts Geocoder.exe in the background
 * from a shell with a data file of two places, waits until its text search URL answers and kills
 * it once the class's tests are done. Helpers raise the search bar's event, click at a pin's pixel
 * position and collect open context menus by reflection.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using InfoCenter;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Map;
using Xunit;

namespace InfoCenter.Tests
{
    /// <summary>
    /// The Places service of Host.ini's Maps.PlacesTextSearchUrl, started from a script as README says
    /// (`mono Geocoder.exe places &`, its standard input closed); the searches below need it to serve on.
    /// </summary>
    public sealed class PlacesFixture : IDisposable
    {
        /// <summary>
        /// The backgrounded mono process itself, not the shell that started it, so Dispose stops
        /// the service.
        /// </summary>
        private readonly Process m_Geocoder;

        public PlacesFixture()
        {
            string file = TempFile.Named(".txt");
            // Each line holds name, address, latitude and longitude separated by semicolons; the
            // tests expect searches to return these addresses and coordinates.
            File.WriteAllLines(file, new[] {
                "Brandenburger Tor;Pariser Platz, 10117 Berlin, Germany;52.516275;13.377704",
                "Marienplatz;Marienplatz, 80331 München, Germany;48.137154;11.576124" });
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Geocoder.exe");
            // The shell starts mono in the background and prints its process ID through $!, which
            // is read from the first output line.
            var script = Process.Start(new ProcessStartInfo("sh", "-c \"mono '" + exe + "' '" + file + "' >/dev/null & echo $!\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
            m_Geocoder = Process.GetProcessById(int.Parse(script.StandardOutput.ReadLine()));
            script.WaitForExit();
            // Waits up to 50 × 200 ms = 10 seconds for the service, then goes on even if it never
            // answered.
            for (int i = 0; i < 50 && !Serving(); i++)
                Thread.Sleep(200);
        }

        private static bool Serving()
        {
            // Any non-empty reply from the local port counts as serving; a WebException means not
            // yet.
            try { return new System.Net.WebClient().DownloadString("http://127.0.0.1:8089/maps/api/place/textsearch/json?query=x") != ""; }
            catch (System.Net.WebException) { return false; }
        }

        public void Dispose() => m_Geocoder.Kill();
    }

    [Collection("UI")]
    public unsafe class MapsTests : IClassFixture<PlacesFixture>
    {
        private static RadMap Map(InfoCenterControlBase panel) => (RadMap)panel.DataControl;

        [Fact]
        public void LayersGetPinsFromSqlByPlaceSearchOrCoordinates()
        {
            Db.Exec("DROP TABLE IF EXISTS [MapsStores]");
            Db.Exec("CREATE TABLE [MapsStores] ([Kind] VARCHAR(10), [Name] VARCHAR(30), [SearchValue] VARCHAR(50), [LinkValue] VARCHAR(10), [Latitude] VARCHAR(20), [Longitude] VARCHAR(20))");
            // Of the four S rows, Dom is found by search, Lager has coordinates, Atlantis is
            // unknown to the service and Halb has only a longitude, so two pins are expected; the
            // D row belongs to Depots.
            Db.Exec("INSERT INTO [MapsStores] VALUES ('S','Dom','Marienplatz München','1',NULL,NULL),('S','Lager',NULL,'2','52.5','13.25')," +
                    "('S','Atlantis','Atlantis',NULL,NULL,NULL),('S','Halb',NULL,NULL,NULL,'13'),('D','Depot',NULL,NULL,'50','8')");
            using (var d = new Dashboard())
            {
                var panel = d.Panel("MAPS:", "MapsStores");
                InfoCenterControl.add_element(d.W, d.S("Stores"), d.S("Layer"));
                // Both spellings of the type create layers, which are then looked up by upper-case
                // names such as STORES and DEPOTS.
                InfoCenterControl.add_element(d.W, d.S("Depots"), d.S("LAYER"));
                InfoCenterControl.set_element_property(d.W, d.S("Stores"), d.S("COLOR"), d.S("#0000FF"));
                InfoCenterControl.set_element_property(d.W, d.S("Stores"), d.S("SQL"), d.S("SELECT * FROM [MapsStores] WHERE [Kind] = 'S'"));
                InfoCenterControl.set_element_property(d.W, d.S("Depots"), d.S("SQL"), d.S("SELECT * FROM [MapsStores] WHERE [Kind] = 'D'"));
                Assert.Equal(0, InfoCenterControl.fill(d.W));

                var stores = Map(panel).Layers["STORES"].Overlays;
                Assert.Equal(2, stores.Count);
                Assert.Equal(48.137154, stores[0].Location.Latitude, 6);
                // A searched pin's tooltip is its Name, a newline and the address the service
                // returned.
                Assert.Equal("Dom\nMarienplatz, 80331 München, Germany", stores[0].ToolTipText);
                Assert.Equal(new PointG(52.5, 13.25), stores[1].Location);
                // COLOR #0000FF makes every Stores pin blue; Depots has no COLOR and is expected
                // red.
                Assert.All(stores, p => Assert.Equal(Color.Blue.ToArgb(), p.BackColor.ToArgb()));
                var depot = Assert.Single(Map(panel).Layers["DEPOTS"].Overlays);
                Assert.Equal(Color.Red, depot.BackColor);
                // The default Pins layer stays empty because every row went to a named layer.
                Assert.Empty(Map(panel).Layers["Pins"].Overlays);

                // A refresh replaces the pins rather than adding to them, so the count stays 2.
                InfoCenterControl.refresh_current_panel(d.W);
                Assert.Equal(2, Map(panel).Layers["STORES"].Overlays.Count);
            }
        }

        [Fact]
        public void CoordinatesWithADotAreReadAlikeOnAGermanSystem()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as the decimal separator, so text such as '52.5' must still be
            // read with a dot; the culture is restored in finally.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                using (var d = new Dashboard())
                {
                    var panel = d.Panel("MAPS:", "MapsGerman");
                    InfoCenterControl.add_element(d.W, d.S("Text"), d.S("LAYER"));
                    InfoCenterControl.add_element(d.W, d.S("Number"), d.S("LAYER"));
                    InfoCenterControl.set_element_property(d.W, d.S("Text"), d.S("SQL"), d.S("SELECT 'Lager' AS [Name], '52.5' AS [Latitude], '13.25' AS [Longitude]"));
                    // Here the coordinates are numbers rather than text, the other path the
                    // reading has to handle.
                    InfoCenterControl.set_element_property(d.W, d.S("Number"), d.S("SQL"), d.S("SELECT 'Depot' AS [Name], 50.25 AS [Latitude], 8.5 AS [Longitude]"));
                    Assert.Equal(0, InfoCenterControl.fill(d.W));
                    Assert.Equal(new PointG(52.5, 13.25), Assert.Single(Map(panel).Layers["TEXT"].Overlays).Location);
                    Assert.Equal(new PointG(50.25, 8.5), Assert.Single(Map(panel).Layers["NUMBER"].Overlays).Location);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SearchBarMarksAPlaceAndTheRightClickMenuDeletesIt()
        {
            using (var d = new Dashboard())
            {
                var panel = d.Panel("MAPS:", "MapsMark");
                RadMap map = Map(panel);
                // Atlantis is not in the service's data, so no manual pin is added; Brandenburger
                // Tor adds one pin to ManPins with the returned address and longitude.
                Search(map, "Atlantis");
                Assert.Empty(map.Layers["ManPins"].Overlays);
                Search(map, "Brandenburger Tor");
                var pin = Assert.Single(map.Layers["ManPins"].Overlays);
                Assert.Equal("Pariser Platz, 10117 Berlin, Germany", pin.ToolTipText);
                Assert.Equal(13.377704, pin.Location.Longitude, 6);

                // A click 10 pixels above the pin's tip hits the drawn pin, and its menu is
                // expected to hold one item, which deletes it.
                RightClick(map, pin, 10);
                ToolStripItem delete = OpenMenuItems().Single();
                delete.PerformClick();
                Assert.Empty(map.Layers["ManPins"].Overlays);
            }
        }

        [Fact]
        public void PinsOutsideTheManualLayerOrBesideTheClickOpenNoMenu()
        {
            using (var d = new Dashboard())
            {
                var panel = d.Panel("MAPS:", "MapsNoMenu");
                RadMap map = Map(panel);
                var pin = new MapPin(new PointG(48.1, 11.5));
                map.Layers["Pins"].Add(pin);
                Search(map, "Marienplatz");
                // After zoom 6 the click above the Pins pin opens nothing because that layer is
                // not the manual one, and a click 30 pixels below the manual pin's tip misses it.
                map.Zoom(6);
                RightClick(map, pin, 10);
                RightClick(map, map.Layers["ManPins"].Overlays[0], -30);
                Assert.Empty(OpenMenuItems());
            }
        }

        private static void Search(RadMap map, string text)
        {
            var bar = map.MapElement.SearchBarElement;
            // The search bar's event delegate is read from its private field and invoked with the
            // text, as a search entered in the bar would.
            var handler = (EventHandler<MapSearchEventArgs>)bar.GetType().GetField("SearchCriteriaChanged", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bar);
            handler(bar, new MapSearchEventArgs(text));
        }

        /// <summary>A right click dy pixels above the pin's tip, where the map draws it.</summary>
        private static void RightClick(RadMap map, MapVisualElement pin, int dy)
        {
            // The pin's location becomes world pixel coordinates at the current zoom, shifted by
            // the pan offset into control coordinates; subtracting dy moves the click up.
            PointL p = MapTileSystemHelper.LatLongToPixelXY(pin.Location, map.MapElement.ZoomLevel);
            int x = (int)(p.X + map.MapElement.PanOffset.Width), y = (int)(p.Y + map.MapElement.PanOffset.Height) - dy;
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(map, new object[] { new MouseEventArgs(MouseButtons.Right, 1, x, y, 0) });
            Application.DoEvents();
        }

        /// <summary>The items of the context menus that are open now (Mono keeps every tool strip in ToolStripManager).</summary>
        private static ToolStripItem[] OpenMenuItems()
        {
            // Mono's list of weak references to tool strips; only those still alive, of type
            // ContextMenuStrip and visible count as open.
            var strips = (IEnumerable)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var open = strips.Cast<WeakReference>().Select(w => w.Target).OfType<ContextMenuStrip>().Where(s => s.Visible).ToList();
            var items = open.SelectMany(s => s.Items.Cast<ToolStripItem>()).ToArray();
            // The menus found are closed so they stay out of later checks.
            open.ForEach(s => s.Close());
            return items;
        }
    }
}

/*
 * Tests PANEL: actions, which lay out their sub-actions as child panels in split containers and
 * fill each child from its own properties. Configure writes the data tables and the IC_Actions and
 * IC_SubActions rows; Open registers the action button on a Dashboard, loads from the server and
 * opens the panel; Children maps the panels found under a control by action ID. The tests check
 * the layout by orientation, a link action that refreshes one child, a refresh that reaches all
 * children, and children that take their settings from actions of their own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms;
using InfoCenter;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Gauges;
using Xunit;

namespace InfoCenter.Tests
{
    [Collection("UI")]
    public unsafe class PanelTests
    {
        /// <summary>
        /// Action PanelTestMulti: a grid of addresses linked to a web browser, and a PDF viewer; the browser asks for
        /// the other orientation.
        /// </summary>
        private static string Configure()
        {
            string pdf = ViewerTests.Pdf();
            // Rows named with the PanelTest prefix are deleted first, so repeated runs do not
            // duplicate actions or sub-actions.
            Db.Exec("DROP TABLE IF EXISTS [PanelTestUrls]");
            Db.Exec("CREATE TABLE [PanelTestUrls] ([No] INT, [Url] VARCHAR(100), [Chosen] INT)");
            Db.Exec("INSERT INTO [PanelTestUrls] VALUES (1, 'http://example.org/1', 1), (2, 'http://example.org/2', 0)");
            Db.Exec("DROP TABLE IF EXISTS [PanelTestDocs]");
            Db.Exec("CREATE TABLE [PanelTestDocs] ([Filename] VARCHAR(200))");
            Db.Exec("INSERT INTO [PanelTestDocs] VALUES (?)", pdf);
            Db.Exec("DELETE FROM [IC_Actions] WHERE [Name] LIKE 'PanelTest%'");
            Db.Exec("DELETE FROM [IC_SubActions] WHERE [ActionName] LIKE 'PanelTest%'");
            Db.Exec("INSERT INTO [IC_Actions] ([Name], [ActionType], [ButtonText], [Title]) VALUES ('PanelTestMulti', 'PANEL:', 'Multi', 'Multi')");
            // Prio sets the child order. Properties are KEY=VALUE lines, and the two ?
            // placeholders take the List and Web properties in that order.
            Db.Exec("INSERT INTO [IC_SubActions] ([Name], [ActionName], [Prio], [SubActionType], [Title], [Properties]) VALUES " +
                    "('PanelTestList', 'PanelTestMulti', 1, 'GRID:', 'List', ?), ('PanelTestWeb', 'PanelTestMulti', 2, 'WEB:', 'Web', ?), " +
                    "('PanelTestDoc', 'PanelTestMulti', 3, 'PDF:', 'Doc', 'SQL=SELECT [Filename] FROM [PanelTestDocs]')",
                    "SQL=SELECT [No], [Url] FROM [PanelTestUrls] ORDER BY [No]\nLINKACTION1=PanelTestWeb",
                    "SQL=SELECT [Url] FROM [PanelTestUrls] WHERE [Chosen] = 1\nORIENTATION=Horizontal");
            return pdf;
        }

        private static InfoCenterControlBase Open(Dashboard d, string strID = "PanelTestMulti")
        {
            InfoCenterControl.add_action_button(d.W, d.S(""), d.S(""), d.S("Multi"), d.S(""), d.S("PANEL:"), d.S(strID));
            InfoCenterControl.load_from_server(d.W);
            var multi = d.Panel("PANEL:", strID);
            // Lets queued UI work finish before the caller inspects the panels.
            Application.DoEvents();
            return multi;
        }

        /// <summary>
        /// Recursion stops at the first InfoCenterControlBase on each branch, so panels inside a
        /// child panel are not collected; ToDictionary throws on a duplicate action ID.
        /// </summary>
        private static Dictionary<string, InfoCenterControlBase> Children(Control root) =>
            root.Controls.Cast<Control>().SelectMany(c => c is InfoCenterControlBase p ? new[] { p } : Children(c).Values.AsEnumerable())
                .ToDictionary(p => p.InfoCenterActionID);

        [Fact]
        public void ChildPanelsAreLaidOutByOrientationAndFilled()
        {
            string pdf = Configure();
            using (var d = new Dashboard())
            {
                var root = (RadSplitContainer)Open(d).DataControl;
                // The root splits vertically into List and a nested horizontal split holding Web
                // and Doc, so the orientation given on Web applies from Web onward.
                Assert.Equal(Orientation.Vertical, root.Orientation);
                var panes = root.Controls.Cast<Control>().ToList();
                Assert.Equal(2, panes.Count);
                Assert.Equal("List", panes[0].Controls.OfType<RadLabel>().Single().Text);
                var nested = Assert.IsType<RadSplitContainer>(panes[1]);
                Assert.Equal(Orientation.Horizontal, nested.Orientation);
                Assert.Equal(new[] { "PanelTestWeb", "PanelTestDoc" },
                             nested.Controls.Cast<Control>().Select(p => p.Controls.OfType<InfoCenterControlBase>().Single().InfoCenterActionID));

                var children = Children(root);
                Assert.Equal(2, ((RadGridView)children["PanelTestList"].DataControl).Rows.Count);
                // The web child shows the Url of the row where Chosen is 1, and the PDF child
                // shows the file named in PanelTestDocs.
                Assert.Equal("http://example.org/1", ((ChromiumWebBrowser)children["PanelTestWeb"].DataControl).Address);
                Assert.Equal(pdf, ((RadPdfViewer)children["PanelTestDoc"].DataControl).DocumentPath);
            }
        }

        [Fact]
        public void ALinkActionRefreshesTheLinkedChildAndRefreshReachesAll()
        {
            Configure();
            using (var d = new Dashboard())
            {
                var children = Children(Open(d).DataControl);
                var web = (ChromiumWebBrowser)children["PanelTestWeb"].DataControl;
                var doc = (RadPdfViewer)children["PanelTestDoc"].DataControl;
                string other = ViewerTests.Pdf();
                // Both tables change before any refresh, so each child's result shows whether it
                // re-ran its query.
                Db.Exec("UPDATE [PanelTestUrls] SET [Chosen] = 1 - [Chosen]");
                Db.Exec("UPDATE [PanelTestDocs] SET [Filename] = ?", other);

                ((RadGridView)children["PanelTestList"].DataControl).Rows[1].IsCurrent = true;
                Application.DoEvents();
                // Making a grid row current triggers LINKACTION1: Web re-queries and now finds row
                // 2 chosen, while Doc keeps its old file.
                Assert.Equal("http://example.org/2", web.Address);
                Assert.NotEqual(other, doc.DocumentPath);

                Db.Exec("UPDATE [PanelTestUrls] SET [Chosen] = 1 - [Chosen]");
                // After flipping Chosen back, refreshing the panel re-queries every child.
                InfoCenterControl.refresh_current_panel(d.W);
                Application.DoEvents();
                Assert.Equal("http://example.org/1", web.Address);
                Assert.Equal(other, doc.DocumentPath);
            }
        }

        [Fact]
        public void ChildPanelsThatAreActionsAreConfiguredFromTheirActions()
        {
            string pdf = ViewerTests.Pdf();
            Db.Exec("DROP TABLE IF EXISTS [Panel14Meter]");
            Db.Exec("CREATE TABLE [Panel14Meter] ([Value] INT, [MinValue] INT, [MaxValue] INT, [Latitude] VARCHAR(20), [Longitude] VARCHAR(20))");
            Db.Exec("INSERT INTO [Panel14Meter] VALUES (64, 0, 200, '48.1', '11.5')");
            Db.Exec("DELETE FROM [IC_Actions] WHERE [Name] LIKE 'Panel14%'");
            Db.Exec("DELETE FROM [IC_SubActions] WHERE [ActionName] LIKE 'Panel14%'");
            // Each sub-action here shares its name with an action, and each of those actions
            // carries its own sub-actions: URL, FILE, LAYER, GAUGE and NEEDLE.
            Db.Exec("INSERT INTO [IC_Actions] ([Name], [ActionType], [Title]) VALUES ('Panel14Multi', 'PANEL:', 'Multi'), " +
                    "('Panel14Web', 'WEB:', 'Web'), ('Panel14Doc', 'PDF:', 'Doc'), ('Panel14Map', 'MAPS:', 'Map'), ('Panel14Gauge', 'GAUGE:', 'Gauge')");
            Db.Exec("INSERT INTO [IC_SubActions] ([Name], [ActionName], [Prio], [SubActionType], [Properties]) VALUES " +
                    "('Panel14Web', 'Panel14Multi', 1, 'WEB:', ''), ('Panel14Doc', 'Panel14Multi', 2, 'PDF:', 'ORIENTATION=Horizontal'), " +
                    "('Panel14Map', 'Panel14Multi', 3, 'MAPS:', ''), ('Panel14Gauge', 'Panel14Multi', 4, 'GAUGE:', ''), " +
                    "('Page', 'Panel14Web', 1, 'URL', 'URL=http://example.org/14'), ('Document', 'Panel14Doc', 1, 'FILE', ?), " +
                    "('Stores', 'Panel14Map', 1, 'LAYER', 'SQL=SELECT [Latitude], [Longitude] FROM [Panel14Meter]'), " +
                    "('Meter', 'Panel14Gauge', 1, 'GAUGE', 'SQL=SELECT [MinValue], [MaxValue] FROM [Panel14Meter]'), " +
                    "('Needle', 'Panel14Gauge', 2, 'NEEDLE', 'SQL=SELECT [Value] FROM [Panel14Meter]')", "FILE=" + pdf);
            using (var d = new Dashboard())
            {
                var children = Children(Open(d, "Panel14Multi").DataControl);
                Assert.Equal("http://example.org/14", ((ChromiumWebBrowser)children["Panel14Web"].DataControl).Address);
                Assert.Equal(pdf, ((RadPdfViewer)children["Panel14Doc"].DataControl).DocumentPath);
                // The layer is looked up as "STORES" from the sub-action "Stores"; the single
                // table row yields one overlay.
                Assert.Single(((RadMap)children["Panel14Map"].DataControl).Layers["STORES"].Overlays);
                var gauge = children["Panel14Gauge"].Controls.OfType<RadRadialGauge>().Single();
                // The needle takes Value 64 from its own query, while the gauge's range query
                // reads MinValue and MaxValue.
                Assert.Equal(64f, gauge.Items.OfType<RadialGaugeNeedle>().Single().Value);
            }
        }
    }
}

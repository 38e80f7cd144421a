/*
 * Tests PIVOT: panels on a Dashboard. Pivot loads a settings document holding a layout (Region as
 * rows, Month as columns, Sum of Amount) into the shared settings, opens the panel, sets the SQL
 * and fills it. Export queues a temp file for the scripted save dialog and runs the export job,
 * and Csv reads the exported CSV back without a BOM. The tests cover layout versions, kept
 * settings, exports, clipboard, document, print, mail, layout files, the context menu chart, and
 * saved charts and selections.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using InfoCenter;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Xunit;

namespace InfoCenter.Tests
{
    [Collection("UI")]
    public unsafe class PivotTests
    {
        private const string Sql = "SELECT [Region], [Product], [Month], [Amount] FROM [PivotSales]";
        private const string Layout = "<RadPivotGrid><RowGroupDescriptions><Field Name=\"Region\"/></RowGroupDescriptions>" +
            "<ColumnGroupDescriptions><Field Name=\"Month\"/></ColumnGroupDescriptions><AggregateDescriptions><Field Name=\"Amount\" Function=\"Sum\"/></AggregateDescriptions></RadPivotGrid>";
        /// <summary>
        /// Empty fields are region and month pairs with no rows; the grand total is 60 + 90 = 150.
        /// </summary>
        private static readonly string[] ByRegionAndMonth = { "Region,1,2,Grand Total", "North,30,,30", "South,30,40,70", "West,,50,50", "Grand Total,60,90,150" };

        static PivotTests()
        {
            Db.Sales("PivotSales");
        }

        /// <summary>
        /// A pivot panel the host opens and fills; its layout comes from the dashboard's saved settings of that action
        /// (as load_settings reads them from the settings file), with the DataControl node's extra attributes.
        /// </summary>
        private static PivotControl Pivot(Dashboard d, string strID, string strAttributes = "", string strSelectionMap = "", string strSql = Sql)
        {
            var xml = new XmlDocument();
            // The extra attributes go inside the DataControl tag, with the selection map placed
            // before the layout, and the whole document is loaded before the panel opens.
            xml.LoadXml("<InfoCenter><DataControls><DataControl InfoCenterActionID=\"" + strID + "\" " + strAttributes + ">" + strSelectionMap + Layout + "</DataControl></DataControls></InfoCenter>");
            InfoCenterControlBase.load_datacontrol_settings(xml.DocumentElement);
            d.Panel("PIVOT:", strID);
            var pivot = (PivotControl)d.CurrentPanel;
            InfoCenterControl.set_sqlcommand(d.W, d.S(strSql));
            Assert.Equal(0, InfoCenterControl.fill(d.W));
            return pivot;
        }

        /// <summary>The file the job writes when its save dialog answers a new file of that extension.</summary>
        private static string Export(string strExtension, Action job)
        {
            string strFile = TempFile.Named(strExtension);
            ScriptedDialogs.FileNames.Enqueue(strFile);
            job();
            return strFile;
        }

        private static string[] Csv(Dashboard d) =>
            File.ReadAllLines(Export(".csv", () => InfoCenterControl.current_panel_export_csv(d.W))).Select(l => l.Trim('\uFEFF')).ToArray();

        /// <summary>
        /// Depth-first search: a direct child of type T wins, otherwise the children are searched
        /// in order; returns null when none matches.
        /// </summary>
        private static T Find<T>(Control parent) where T : Control =>
            parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);

        [Fact]
        public void FillAggregatesTheSqlByTheSavedLayoutUnlessItsVersionDiffers()
        {
            using (var d = new Dashboard())
            {
                Pivot(d, "PivotFill");
                Assert.Equal(ByRegionAndMonth, Csv(d));
                // A VersionHash that differs leaves the saved layout unapplied, so the grouped
                // North row is missing.
                Pivot(d, "PivotOtherVersion", "VersionHash=\"12345\"");
                Assert.DoesNotContain("North,30,,30", Csv(d));
            }
        }

        [Fact]
        public void ThePanelKeepsItsLayoutInTheDashboardsSettings()
        {
            using (var d = new Dashboard())
            {
                var pivot = Pivot(d, "PivotKeep");
                // Removing the entry and then saving the panel puts its layout back into Settings,
                // so a reopened panel groups the same way.
                InfoCenterControlBase.Settings.Remove("PivotKeep");
                pivot.save_local_settings();
                d.Panel("PIVOT:", "PivotKeep");
                InfoCenterControl.set_sqlcommand(d.W, d.S(Sql));
                InfoCenterControl.fill(d.W);
                Assert.Equal(ByRegionAndMonth, Csv(d));
            }
        }

        [Fact]
        public void ExportsWriteTheFileInItsFormat()
        {
            using (var d = new Dashboard())
            {
                Pivot(d, "PivotExport");
                // Each format is checked by its start or content: "%PDF", "PK" for the zip
                // container of xlsx, a Workbook element in XML, and a centred title paragraph
                // holding the action ID in HTML.
                Assert.StartsWith("%PDF", File.ReadAllText(Export(".pdf", () => InfoCenterControl.current_panel_export_pdf(d.W))));
                Assert.StartsWith("PK", File.ReadAllText(Export(".xlsx", () => InfoCenterControl.current_panel_export_xlsx(d.W))));
                Assert.Contains("Workbook", File.ReadAllText(Export(".xml", () => InfoCenterControl.current_panel_export_xml(d.W))));
                Assert.Contains("<p style=\"text-align:center\">PivotExport</p>", File.ReadAllText(Export(".html", () => InfoCenterControl.current_panel_export_html(d.W))));
            }
        }

        [Fact]
        public void CopyPutsTheTableAsTextAndRtf()
        {
            using (var d = new Dashboard())
            {
                Pivot(d, "PivotCopy");
                InfoCenterControl.current_panel_clipboard(d.W);
                Assert.Contains("South", System.Windows.Forms.Clipboard.GetText());
                Assert.StartsWith("{\\rtf", (string)System.Windows.Forms.Clipboard.GetData(DataFormats.Rtf));
            }
        }

        [Fact]
        public void CreateDocOpensATextEditorWithTheTableThatPrints()
        {
            using (var d = new Dashboard())
            {
                Pivot(d, "PivotDoc");
                // Creating a document replaces the current panel with a text editor whose ID is
                // [TEXTEDITOR] and which holds the table (grand total 150); one print adds one
                // entry to ScriptedPrint.Printed.
                InfoCenterControl.current_panel_create_doc(d.W);
                var editor = Assert.IsType<TextEditorControl>(d.CurrentPanel);
                Assert.Equal("[TEXTEDITOR]", editor.InfoCenterActionID);
                var rich = Find<RadRichTextEditor>(editor);
                Assert.Contains("150", rich.Document.ToString());
                int nPrinted = ScriptedPrint.Printed.Count;
                InfoCenterControl.current_panel_print(d.W);
                Assert.Equal(nPrinted + 1, ScriptedPrint.Printed.Count);
            }
        }

        [Fact]
        public void MailSendsTheTableAsBodyAndClearsIt()
        {
            using (var d = new Dashboard())
            {
                Pivot(d, "PivotMail");
                InfoCenterControl.current_panel_mail_doc(d.W);
                // The last host log line for the mail call whose quoted argument is the action ID;
                // its body must be non-empty, and GV_MAIL_BODY is empty afterwards.
                string strLine = ChartTests.HostLog().Split('\n').Last(l => l.Contains("MAIL SendMailEx(,??,,\"PivotMail\")"));
                Assert.DoesNotContain("body=0 bytes", strLine);
                Assert.Equal("", d.Control.get_gv("GV_MAIL_BODY"));
            }
        }

        [Fact]
        public void LayoutSavedIsLoadedAgainAndABrokenFileIsReported()
        {
            using (var d = new Dashboard())
            {
                Pivot(d, "PivotLayout");
                // A layout with Product rows gives the "A,40,50,90" line; loading the saved file
                // again restores the Region layout.
                string strLayout = Export(".xml", () => InfoCenterControl.current_panel_settings_save(d.W));
                Assert.Contains("Region", File.ReadAllText(strLayout));
                string strByProduct = TempFile.Named(".xml");
                File.WriteAllText(strByProduct, Layout.Replace("Region", "Product"));
                ScriptedDialogs.FileNames.Enqueue(strByProduct);
                InfoCenterControl.current_panel_settings_load(d.W);
                Assert.Contains("A,40,50,90", Csv(d));
                ScriptedDialogs.FileNames.Enqueue(strLayout);
                InfoCenterControl.current_panel_settings_load(d.W);
                Assert.Equal(ByRegionAndMonth, Csv(d));

                // A truncated layout file adds one scripted message instead of throwing.
                File.WriteAllText(strByProduct, "<RadPivotGrid>");
                int nMessages = ScriptedDialogs.Messages.Count;
                ScriptedDialogs.FileNames.Enqueue(strByProduct);
                InfoCenterControl.current_panel_settings_load(d.W);
                Assert.Equal(nMessages + 1, ScriptedDialogs.Messages.Count);
            }
        }

        [Fact]
        public void ContextMenuOnACellShowsTheFieldListAndTheChartOfThePivot()
        {
            var previous = PivotGridLocalizationProvider.CurrentProvider;
            // English menu texts are needed for Item's lookups; the previous provider is restored
            // in finally, even when an assertion fails.
            PivotGridLocalizationProvider.CurrentProvider = new EnglishRadControlsLocalization.EnglishPivotGridViewLocalizationProvider();
            using (var d = new Dashboard())
            try
            {
                var pivot = Pivot(d, "PivotMenu");
                var grid = Find<RadPivotGrid>(pivot);
                var view = Find<DataGridView>(grid);
                // Column 1, row 1 of the inner DataGridView is a data cell; the clicks land 2
                // pixels inside it.
                var cell = view.GetCellDisplayRectangle(1, 1, false);
                // A right click on a data cell; the menu is built anew each time it opens.
                RadMenuItem Item(string strText)
                {
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Right, 1, cell.X + 2, cell.Y + 2, 0) });
                    var menu = (MyPivotGridContextMenu)grid.PivotGridElement.ContextMenu;
                    return menu.Items.OfType<RadMenuItem>().First(i => i.Text == strText);
                }

                // Each Item call right-clicks again, since the menu is built anew on every open.
                Item("Fields and Aggregates").PerformClick();
                Assert.True(pivot.FieldListVisible);
                var diagram = Item("Diagram");
                // The first Diagram item is checked while the pivot has no chart. The third item
                // charts the whole pivot (not just the selection) and the chart becomes the
                // current panel; clicking the first item again removes it.
                Assert.True(((RadMenuItem)diagram.Items[0]).IsChecked);
                ((RadMenuItem)diagram.Items[2]).PerformClick();
                Assert.True(pivot.HasChart());
                Assert.False(pivot.ChartSelectionOnly);
                var chart = Assert.IsType<ChartControl>(d.CurrentPanel);
                var series = ChartTests.View(chart).Series;
                Assert.Equal(new[] { 2, 2 }, series.Select(s => s.DataPoints.Count));
                ((RadMenuItem)Item("Diagram").Items[0]).PerformClick();
                Assert.False(pivot.HasChart());
            }
            finally
            {
                PivotGridLocalizationProvider.CurrentProvider = previous;
            }
        }

        [Fact]
        public void SavedSettingsWithAPivotChartKeepOneChartWindowBoundToThePivotAtEachFill()
        {
            using (var d = new Dashboard())
            {
                // The PivotChart attribute names the chart window. A second fill still leaves
                // exactly one window of that name, keeps the pivot as the current panel, and gives
                // series named by month.
                var pivot = Pivot(d, "PivotSavedChart", "PivotChart=\"PivotChart14\" PivotChartSelectionOnly=\"0\"");
                Assert.Equal(0, InfoCenterControl.fill(d.W));
                Assert.Same(pivot, d.CurrentPanel);
                Assert.True(pivot.HasChart());
                Assert.False(pivot.ChartSelectionOnly);
                var window = Assert.Single(d.Form.Controls.Find("PivotChart14", true));
                var chart = window.Controls.OfType<ChartControl>().Single();
                Assert.Equal(new[] { "1", "2" }, ChartTests.View(chart).Series.Select(s => s.Name));
                Assert.Equal(ByRegionAndMonth, Csv(d));
            }
        }

        [Fact]
        public void SavedSelectionIsRestoredForTheChartAlsoForAGroupNameWithAnApostrophe()
        {
            Db.Exec("DROP TABLE IF EXISTS [PivotQuotes]");
            Db.Exec("CREATE TABLE [PivotQuotes] ([Region] VARCHAR(20), [Product] VARCHAR(20), [Month] INT, [Amount] DECIMAL(10,2))");
            // The apostrophe in O'Brien is doubled only in the SQL literal; the selection map
            // names the row in plain text.
            Db.Exec("INSERT INTO [PivotQuotes] VALUES ('O''Brien','A',1,10),('North','A',1,20),('North','B',2,40)");
            using (var d = new Dashboard())
            {
                Pivot(d, "PivotQuotes", "PivotChart=\"PivotChart15\" PivotChartSelectionOnly=\"1\"",
                    "<SelectionMap><Column Name=\"1\"><Row Name=\"O'Brien\"/></Column></SelectionMap>", Sql.Replace("PivotSales", "PivotQuotes"));
                var chart = d.Form.Controls.Find("PivotChart15", true).Single().Controls.OfType<ChartControl>().Single();
                // With selection only, the chart has one series for month 1 and a single point for
                // the selected O'Brien row.
                var series = ChartTests.View(chart).Series.Single();
                Assert.Equal("1", series.Name);
                Assert.Equal("O'Brien", ((CategoricalDataPoint)series.DataPoints.Single()).Category);
            }
        }
    }
}

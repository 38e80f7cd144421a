/*
 * Tests of the chart panel. Each test builds a dashboard, opens a CHART: panel, adds series
 * through the exported InfoCenterControl calls and fills it. It then checks the RadChartView
 * behind the panel: its series and points, what it draws, what its outputs produce and how its
 * palette is saved and loaded. The static constructor prepares the price table once for all tests
 * of the class. HostLog returns the whole host log, so the assertions can find lines the host
 * wrote while the panel reported errors or sent mail.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using InfoCenter;
using Telerik.Charting;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Xunit;

namespace InfoCenter.Tests
{
    /// <summary>
    /// Test classes in the same xUnit collection never run in parallel, so these tests share the
    /// dashboard statics and the log file with the other "UI" classes one at a time.
    /// </summary>
    [Collection("UI")]
    public unsafe class ChartTests
    {
        /// <summary>
        /// Runs once, before the first test of the class. ChartPrices is dropped first, so every
        /// run starts from the same two rows.
        /// </summary>
        static ChartTests()
        {
            Db.Sales("ChartSales");
            Db.Exec("DROP TABLE IF EXISTS [ChartPrices]");
            // Two days of open, high, low and close prices. The CANDLESTICK case reads Mon's close
            // of 11 as its first point.
            Db.Exec("CREATE TABLE [ChartPrices] ([Day] VARCHAR(10), [O] DECIMAL(10,2), [H] DECIMAL(10,2), [L] DECIMAL(10,2), [C] DECIMAL(10,2))");
            Db.Exec("INSERT INTO [ChartPrices] VALUES ('Mon',10,12,9,11),('Tue',11,13,10,12.5)");
        }

        /// <summary>
        /// Opens the panel with the given ID and adds one series named "Amount" of the given type
        /// and SQL, with the two remaining arguments empty. The chart is not filled: callers call
        /// fill or bind themselves.
        /// </summary>
        internal static ChartControl Chart(Dashboard d, string strID, string strType, string strSql)
        {
            var chart = (ChartControl)d.Panel("CHART:", strID);
            InfoCenterControl.add_series(d.W, d.S("Amount"), d.S(strType), d.S(strSql), d.S(""), d.S(""));
            return chart;
        }

        /// <summary>
        /// Throws InvalidCastException if the panel's data control is not a chart view.
        /// </summary>
        internal static RadChartView View(InfoCenterControlBase panel) => (RadChartView)panel.DataControl;

        internal static string HostLog()
        {
            // A path set in INFRAHOST_LOG wins over infrahost.log next to the test assembly.
            string strLog = Environment.GetEnvironmentVariable("INFRAHOST_LOG");
            if (string.IsNullOrEmpty(strLog))
                strLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "infrahost.log");
            // FileShare.ReadWrite lets the file be read while the host still has it open for
            // writing. The file is read from its start, so lines of earlier tests are included.
            using (var stream = new FileStream(strLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(stream).ReadToEnd();
        }

        /// <summary>
        /// Each row gives a series type, its SQL, the data point property to read and the first
        /// point's expected value. Worked case for CANDLESTICK: ORDER BY [Day] puts 'Mon' before
        /// 'Tue', and Mon's close is 11, so Close is 11.0.
        /// </summary>
        [Theory]
        [InlineData("BAR", "SELECT [Region] AS [XValue], SUM([Amount]) AS [YValue] FROM [ChartSales] GROUP BY [Region] ORDER BY [Region]", "Value", 30.0)]
        [InlineData("RANGE", "SELECT [Region] AS [XValue], MIN([Amount]) AS [YValue], MAX([Amount]) AS [YValue2] FROM [ChartSales] GROUP BY [Region] ORDER BY [Region]", "High", 20.0)]
        [InlineData("CANDLESTICK", "SELECT [Day] AS [XValue], [O] AS [OValue], [H] AS [HValue], [L] AS [LValue], [C] AS [CValue] FROM [ChartPrices] ORDER BY [Day]", "Close", 11.0)]
        [InlineData("BUBBLE", "SELECT [Month] AS [XValue], [Amount] AS [YValue], [Amount] * 2 AS [YValue2] FROM [ChartSales] ORDER BY [Amount]", "Size", 20.0)]
        [InlineData("POLAR", "SELECT [Amount] AS [XValue], [Month] * 90 AS [YValue] FROM [ChartSales] ORDER BY [Amount]", "Value", 10.0)]
        public void SeriesOfItsTypeHoldThePointsOfItsSql(string strType, string strSql, string strMember, double dFirst)
        {
            using (var d = new Dashboard())
            {
                Chart(d, "ChartSeries" + strType, strType, strSql);
                // fill is expected to return 0 when the panel filled without error.
                Assert.Equal(0, InfoCenterControl.fill(d.W));
                // Single also proves that the panel holds exactly one series.
                var series = View(d.CurrentPanel).Series.Single();
                Assert.Equal("AMOUNT", series.Name);
                object first = series.DataPoints[0];
                Assert.Equal(dFirst, Convert.ToDouble(first.GetType().GetProperty(strMember).GetValue(first)));
            }
        }

        [Fact]
        public void FailingSqlDropsTheSeriesAndAMissingSqlIsReported()
        {
            using (var d = new Dashboard())
            {
                // The LINE series queries a table that does not exist. The BAR element added next
                // has no SQL at all.
                Chart(d, "ChartFailing", "LINE", "SELECT [XValue] FROM [ChartNoSuchTable]");
                InfoCenterControl.add_element(d.W, d.S("NoSql"), d.S("BAR"));
                InfoCenterControl.fill(d.W);
                var view = View(d.CurrentPanel);
                // Only the series without SQL is left. The one whose query failed was removed, not
                // left empty.
                Assert.Equal("NOSQL", view.Series.Single().Name);
                // The chart still draws (its white background) after the failed series was dropped.
                using (var bitmap = new Bitmap(view.Width, view.Height))
                {
                    view.DrawToBitmap(bitmap, new Rectangle(0, 0, view.Width, view.Height));
                    // Pixel (2,2) lies inside the chart's border area, which must still be painted
                    // white.
                    Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(2, 2).ToArgb());
                }
                // bind_element for the element without SQL returns this code. The same number then
                // appears in the SYSLOG line with priority 3, which is WARN in TraceLog's
                // priorities.
                Assert.Equal(268435458, InfoCenterControl.bind_element(d.W, d.S("NoSql")));
                string strLog = HostLog();
                Assert.Contains("SYSLOG CHART 268435458 3", strLog);
                Assert.Contains("ChartNoSuchTable", strLog);
                // The message names the chart by its ID.
                Assert.Contains("Konfigurationsfehler: es wurde kein SQL Skript zum Diagramm 'ChartFailing'", strLog);
            }
        }

        [Fact]
        public void ExportsPrintsCopiesAndMailsThePdf()
        {
            using (var d = new Dashboard())
            {
                var chart = Chart(d, "ChartOutput", "BAR", "SELECT [Region] AS [XValue], SUM([Amount]) AS [YValue] FROM [ChartSales] GROUP BY [Region]");
                InfoCenterControl.fill(d.W);
                string strPdf = TempFile.Named(".pdf");
                // The queued name is the file the export is expected to write; the assertion below
                // reads it back.
                ScriptedDialogs.FileNames.Enqueue(strPdf);
                InfoCenterControl.current_panel_export_pdf(d.W);
                // Every PDF file starts with the "%PDF" header.
                Assert.StartsWith("%PDF", File.ReadAllText(strPdf));

                // The count is taken first, so the assertion checks that one print was added by
                // this call.
                int nPrinted = ScriptedPrint.Printed.Count;
                InfoCenterControl.current_panel_print(d.W);
                Assert.Equal(nPrinted + 1, ScriptedPrint.Printed.Count);

                // Mono's X11 clipboard keeps no images: only that the PNG was made and read back without an error.
                int nMessages = ScriptedDialogs.Messages.Count;
                InfoCenterControl.current_panel_clipboard(d.W);
                // An unchanged message count means no error was shown while the image was made.
                Assert.Equal(nMessages, ScriptedDialogs.Messages.Count);

                chart.Title = "ChartMail";
                chart.MailDocAttached();
                // Last picks the newest matching line, because the log also holds the lines of
                // earlier runs. The title set just before appears in the SendMailEx arguments.
                string strLine = HostLog().Split('\n').Last(l => l.Contains("MAIL SendMailEx(,??,,\"ChartMail\",,"));
                // The path starts at the "/" after ",," and runs through ".pdf". For
                // ",,/tmp/x.pdf)", the start is the index of ",,/" plus 2 and the length ends 4
                // characters after the index of ".pdf)", which gives "/tmp/x.pdf".
                string strAttachment = strLine.Substring(strLine.IndexOf(",,/") + 2, strLine.IndexOf(".pdf)") + 4 - strLine.IndexOf(",,/") - 2);
                // The attachment written for the mail must be gone again once MailDocAttached
                // returns.
                Assert.False(File.Exists(strAttachment));
                Assert.Contains("body=0 bytes", strLine);
            }
        }

        [Fact]
        public void PaletteChosenInTheMenuIsSavedAndLoadedUnlessUserSettingsAreIgnored()
        {
            using (var d = new Dashboard())
            {
                var chart = Chart(d, "ChartPalette", "BAR", "SELECT 'a' AS [XValue], 1 AS [YValue]");
                var english = new EnglishRadControlsLocalization.EnglishPivotGridViewLocalizationProvider();
                var previous = PivotGridLocalizationProvider.CurrentProvider;
                // With the English provider, the menu texts are English, so the item can be found
                // as "Pastel". The previous provider is put back right after the click.
                PivotGridLocalizationProvider.CurrentProvider = english;
                var menu = new RadContextMenu();
                Assert.True(chart.modify_context_menue(ref menu));
                var palettes = (RadMenuItem)menu.Items.Last();
                // The last item added to the menu holds the 19 palettes.
                Assert.Equal(19, palettes.Items.Count);
                palettes.Items.Cast<RadMenuItem>().First(i => i.Text == "Pastel").PerformClick();
                PivotGridLocalizationProvider.CurrentProvider = previous;
                Assert.Equal("Pastel", View(chart).Area.View.Palette.Name);
                // Saving writes the chosen palette name as the Palette attribute of the panel's
                // settings document, keyed by the panel ID.
                chart.save_local_settings();
                Assert.Equal("Pastel", InfoCenterControlBase.Settings["ChartPalette"].DocumentElement.GetAttribute("Palette"));

                d.Panel("CHART:", "ChartPalette");
                var again = d.CurrentPanel;
                // Opening the same ID again gives a new panel object, and that panel loads the
                // saved palette.
                Assert.NotSame(chart, again);
                Assert.Equal("Pastel", View(again).Area.View.Palette.Name);
                View(again).Area.View.Palette = null;
                InfoCenterControl.set_element_property(d.W, d.S("IGNOREUSERSETTINGS"), d.S("Yes"));
                // With IGNOREUSERSETTINGS set to Yes, loading leaves the cleared palette null
                // instead of applying the saved one.
                again.load_local_settings();
                Assert.Null(View(again).Area.View.Palette);
            }
        }
    }
}

/*
 * Drives the Gantt panel through the InfoCenterControl entry points against tables that each test
 * rebuilds. Plan recreates a task tree and a holiday table, points the panel's main SQL and its
 * SPECIALDATES element at them, sets ZOOM and fills; the tests then inspect the returned
 * RadGanttView. One test checks the tasks and timeline scale, one samples painted pixel colours
 * before and after a zoom, and one lets the mouse rest on a row, clicks the screen tip's link and
 * checks the host log and how the tip hides.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using InfoCenter;
using Telerik.WinControls.UI;
using Xunit;

namespace InfoCenter.Tests
{
    [Collection("UI")]
    public unsafe class GanttTests
    {
        /// <summary>
        /// Wide enough to reach Control's protected On... handlers, which the tests invoke by
        /// reflection instead of sending real input.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Each call drops and recreates both tables, so every test starts from the same three
        /// tasks and two holidays whatever an earlier test left; each test passes its own strID for
        /// the panel.
        /// </summary>
        private static RadGanttView Plan(Dashboard d, string strID, string strZoom)
        {
            Db.Exec("DROP TABLE IF EXISTS [GanttTasks]");
            Db.Exec("CREATE TABLE [GanttTasks] ([ID] INT, [ParentID] INT, [Title] VARCHAR(40), [Start] DATETIME, [End] DATETIME, [Progress] DECIMAL(5,2), [ToolTip] VARCHAR(200))");
            // Task 1 is the parent of tasks 2 and 3, so the view shows one root with two children;
            // only Design has an HTML tooltip, and its link names GanttOpen and 2, which the
            // screen tip test expects to reach the host.
            Db.Exec("INSERT INTO [GanttTasks] VALUES (1,NULL,'Project','2026-03-02','2026-03-20',40,NULL)," +
                    "(2,1,'Design','2026-03-02','2026-03-06',100,'<html><b>Design</b><br><a href=\"x!ima:GanttOpen:2\">open</a></html>')," +
                    "(3,1,'Build','2026-03-09','2026-03-20',20,NULL)");
            Db.Exec("DROP TABLE IF EXISTS [GanttHolidays]");
            Db.Exec("CREATE TABLE [GanttHolidays] ([Day] DATE)");
            // Two rows, so the timeline is expected to report two special dates after the fill.
            Db.Exec("INSERT INTO [GanttHolidays] VALUES ('2026-03-11'),('2026-03-12')");
            var panel = (GanttControl)d.Panel("GANTT:", strID);
            InfoCenterControl.set_sqlcommand(d.W, d.S("SELECT [ID], [ParentID], [Title], [Start], [End], [Progress], [ToolTip] FROM [GanttTasks] ORDER BY [ID]"));
            InfoCenterControl.set_element_property(d.W, d.S("SPECIALDATES"), d.S("SQL"), d.S("SELECT [Day] FROM [GanttHolidays]"));
            InfoCenterControl.set_element_property(d.W, d.S("ZOOM"), d.S(strZoom));
            // A successful fill returns 0; GridTests shows a missing table giving a nonzero code.
            Assert.Equal(0, InfoCenterControl.fill(d.W));
            return (RadGanttView)panel.GanttView();
        }

        [Fact]
        public void TasksSpecialDatesAndWeekNumbersComeFromTheSql()
        {
            using (var d = new Dashboard())
            {
                // Zoom "110" is the value under which the week scale is expected.
                RadGanttView gantt = Plan(d, "GanttPlan", "110");
                Assert.Equal("Project", gantt.Items.Single().Title);
                Assert.Equal(new[] { "Design", "Build" }, gantt.Items[0].Items.Select(i => i.Title));
                Assert.Equal(20m, gantt.Items[0].Items[1].Progress);

                GanttViewGraphicalViewElement timeline = gantt.GanttViewElement.GraphicalViewElement;
                // SpecialDatesCount is read through reflection; 2 matches the two GanttHolidays
                // rows.
                Assert.Equal(2, timeline.GetType().GetProperty("SpecialDatesCount").GetValue(timeline));
                // The timeline is expected to begin one day before the earliest task's start.
                Assert.Equal(new DateTime(2026, 3, 1), timeline.TimelineStart);
                Assert.Equal(TimeRange.Week, timeline.TimelineRange);
                // The top header of the week that begins at the first task's start reads "KW", the
                // week number and the year.
                Assert.Equal("KW 10 2026", timeline.TimelineBehavior.GetTimelineTopElementText(new GanttViewTimelineDataItem(new DateTime(2026, 3, 2), new DateTime(2026, 3, 9))));

                // Changing ZOOM after the fill is applied at once, without another fill: 20
                // switches the scale to Day.
                InfoCenterControl.set_element_property(d.W, d.S("ZOOM"), d.S("20"));
                Assert.Equal(TimeRange.Day, timeline.TimelineRange);
            }
        }

        [Fact]
        public void ChartShowsSpecialDatesAndWeekendsAgainAfterAFillAndAZoom()
        {
            using (var d = new Dashboard())
            {
                RadGanttView gantt = Plan(d, "GanttPaint", "110");
                GanttViewGraphicalViewElement timeline = gantt.GanttViewElement.GraphicalViewElement;
                // The colour of the chart below its rows at noon of a day, as the view paints it.
                Color Day(int nDay)
                {
                    // The x column follows from time: seconds from the adjusted timeline start to
                    // noon, divided by the seconds one pixel spans, plus the width of the text
                    // part to the left of the chart.
                    var noon = new DateTime(2026, 3, nDay, 12, 0, 0);
                    int x = gantt.GanttViewElement.TextViewElement.Size.Width + (int)((noon - timeline.TimelineBehavior.AdjustedTimelineStart).TotalSeconds / timeline.OnePixelTime.TotalSeconds);
                    // A fresh bitmap is rendered on each call, so every sample shows the view as
                    // it is at that moment, including after a zoom.
                    using (var image = new Bitmap(gantt.Width, gantt.Height))
                    {
                        gantt.DrawToBitmap(image, new Rectangle(Point.Empty, image.Size));
                        return image.GetPixel(x, gantt.Height - 10);
                    }
                }
                int nRepaints = 0;
                // Counting Invalidated proves that the second fill and the later zoom change each
                // ask the view to repaint.
                gantt.Invalidated += (s, e) => nRepaints++;
                Assert.Equal(0, InfoCenterControl.fill(d.W));
                Assert.NotEqual(0, nRepaints);
                // Day 10 is an ordinary weekday, 11 is in GanttHolidays and 14 falls on a weekend,
                // so white, LightCoral and LightGray are expected; comparing ToArgb avoids Color
                // equality failing between a named colour and the same ARGB value.
                Assert.Equal(new[] { Color.White, Color.LightCoral, Color.LightGray }.Select(c => c.ToArgb()), new[] { Day(10), Day(11), Day(14) }.Select(c => c.ToArgb()));

                nRepaints = 0;
                InfoCenterControl.set_element_property(d.W, d.S("ZOOM"), d.S("150"));
                Assert.NotEqual(0, nRepaints);
                Assert.Equal(TimeRange.Month, timeline.TimelineRange);
                // After zoom 150 (Month scale) days 10, 12 and 15, again a weekday, a holiday and
                // a weekend day, must keep those background colours.
                Assert.Equal(new[] { Color.White, Color.LightCoral, Color.LightGray }.Select(c => c.ToArgb()), new[] { Day(10), Day(12), Day(15) }.Select(c => c.ToArgb()));
            }
        }

        [Fact]
        public void ScreenTipOfARestingMouseRunsTheImaOfItsLink()
        {
            // The log is looked up in INFRAHOST_LOG or next to the test binaries; its length
            // before the test is remembered so that only the lines written during this test are
            // read later.
            string log = Environment.GetEnvironmentVariable("INFRAHOST_LOG") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "infrahost.log");
            long nLogStart = File.Exists(log) ? new FileInfo(log).Length : 0;
            using (var d = new Dashboard())
            {
                d.Form.Location = new Point(300, 200);
                RadGanttView gantt = Plan(d, "GanttTip", "110");
                // The mouse rests on the second row (Design) until the tip's timer asks for the tip.
                var at = new Point(100, gantt.GanttViewElement.HeaderHeight + gantt.GanttViewElement.ItemHeight * 3 / 2);
                // 1.5 item heights below the header is the vertical middle of the second row;
                // OnMouseMove is protected and so invoked through reflection.
                typeof(Control).GetMethod("OnMouseMove", Any).Invoke(gantt, new object[] { new MouseEventArgs(MouseButtons.None, 0, at.X, at.Y, 0) });
                Form tip = null;
                // Polls for up to four seconds, pumping messages every 20 ms so that the tip's
                // timer can fire; the tip is recognised by its type name among the visible open
                // forms.
                for (var end = DateTime.Now.AddSeconds(4); tip == null && DateTime.Now < end; System.Threading.Thread.Sleep(20))
                {
                    Application.DoEvents();
                    tip = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "GanttScreenTip" && f.Visible);
                }
                Assert.NotNull(tip);

                // The tip holds a single RadLabel whose HTML text is laid out in lines of parts;
                // exactly one part carries an HtmlTag, the link.
                var label = tip.Controls.OfType<RadLabel>().Single();
                var link = ((Telerik.WinControls.TextPrimitiveUtils.TextPrimitiveHtmlImpl)label.LabelElement.LabelText.Impl).TextBlock.Lines
                    .SelectMany(l => l.List).Single(t => t.HtmlTag != null);
                // Clicking 2 pixels inside the link's drawing rectangle hits the link itself
                // rather than its edge.
                Point click = Point.Round(new PointF(link.DrawingRectangle.X + 2, link.DrawingRectangle.Y + 2));
                typeof(Control).GetMethod("OnMouseClick", Any).Invoke(label, new object[] { new MouseEventArgs(MouseButtons.Left, 1, click.X, click.Y, 0) });

                // The host variable receives 2, the last part of the link target in Design's
                // tooltip.
                Assert.Equal("2", d.Control.get_gv("GV_reportlinkobject"));
                string recorded;
                // FileShare.ReadWrite allows reading while the log may still be open for writing;
                // seeking to nLogStart skips everything written before this test.
                using (var stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    stream.Seek(nLogStart, SeekOrigin.Begin);
                    recorded = new StreamReader(stream).ReadToEnd();
                }
                Assert.Contains("IMA GanttOpen", recorded);

                // Leaving the tip for the chart keeps it, leaving it for elsewhere on the screen hides it.
                Rectangle chart = gantt.RectangleToScreen(gantt.ClientRectangle);
                // A point 5 pixels inside the chart's bottom-right corner counts as still over the
                // chart.
                Cursor.Position = new Point(chart.Right - 5, chart.Bottom - 5);
                typeof(Control).GetMethod("OnMouseLeave", Any).Invoke(tip, new object[] { EventArgs.Empty });
                Assert.True(tip.Visible);
                // 100 pixels up and left of the chart is outside it, so leaving the tip now hides
                // it.
                Cursor.Position = new Point(chart.Left - 100, chart.Top - 100);
                typeof(Control).GetMethod("OnMouseLeave", Any).Invoke(tip, new object[] { EventArgs.Empty });
                Assert.False(tip.Visible);
            }
        }
    }
}

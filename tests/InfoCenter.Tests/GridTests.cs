/*
 * Tests the grid panel: filling from SQL, reading the current row through the host entry points,
 * dragging a row onto another grid, XLSX and template export including cancel, and saving and
 * loading the column layout. Grid creates a panel, sets its SQL and fills it, and GaugeTests use
 * it too. ScriptedDialogs supplies the file names dialogs would ask for and records the messages
 * shown. Private members such as the drag service's PreviewDragStart event and the export
 * BackgroundWorker are reached by reflection.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using InfoCenter;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Xunit;

namespace InfoCenter.Tests
{
    [Collection("UI")]
    public unsafe class GridTests
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// ORDER BY 1 sorts by the first selected column, so the row order that index-based asserts
        /// rely on is fixed.
        /// </summary>
        internal static GridControl Grid(Dashboard d, string strID, string strTable, string strColumns = "[Region], [Product], [Amount]")
        {
            var grid = (GridControl)d.Panel("GRID:", strID);
            InfoCenterControl.set_sqlcommand(d.W, d.S("SELECT " + strColumns + " FROM [" + strTable + "] ORDER BY 1"));
            Assert.Equal(0, InfoCenterControl.fill(d.W));
            return grid;
        }

        /// <summary>
        /// Opens the workbook as a zip package and returns the XML of the first part whose URI
        /// contains "sheet", enough to search for header texts and cell values.
        /// </summary>
        private static string Xlsx(string strFile)
        {
            using (var zip = System.IO.Packaging.ZipPackage.Open(strFile, FileMode.Open, FileAccess.Read))
            using (var reader = new StreamReader(zip.GetParts().First(p => p.Uri.ToString().Contains("sheet")).GetStream()))
                return reader.ReadToEnd();
        }

        [Fact]
        public void FillShowsTheRowsAndTheHostReadsTheCurrentRow()
        {
            Db.Sales("GridSales");
            using (var d = new Dashboard())
            {
                var grid = Grid(d, "GridFill", "GridSales");
                // The five rows sorted by Region put West last, at index 4, with Amount 50.
                Assert.Equal(5, grid.GridView.Rows.Count);
                Assert.Equal("West", grid.GridView.Rows[4].Cells[0].Value);
                Assert.Equal(50m, grid.GridView.Rows[4].Cells[2].Value);
                grid.GridView.CurrentRow = grid.GridView.Rows[3];
                // The current row is reported as its zero-based index: Rows[3] gives 3, and its
                // region is available by link value.
                Assert.Equal(3, InfoCenterControl.grid_query_selected_row(d.W));
                Assert.Equal("South", grid.CurrentLinkValue("region"));
                Assert.Equal(-1, SelectedRow(d, "NoSuchGrid"));
                // The new panel GridOther becomes current: asking by ID still finds GridFill's row
                // 3, while the call without an ID reads the unfilled GridOther and gets -1.
                d.Panel("GRID:", "GridOther");
                Assert.Equal(3, SelectedRow(d, "GridFill"));
                Assert.Equal(-1, InfoCenterControl.grid_query_selected_row(d.W));
                InfoCenterControl.set_sqlcommand(d.W, d.S("SELECT * FROM [GridNoSuchTable]"));
                // A query on a missing table makes fill return 0x10000002 instead of 0.
                Assert.Equal(0x10000002, InfoCenterControl.fill(d.W));
            }
        }

        private static int SelectedRow(Dashboard d, string strID)
        {
            // The SCString lives on this method's stack, so its address is valid only for the
            // duration of the call.
            var scs = new SCString { pszData = d.S(strID) };
            return InfoCenterControl.grid_query_selected_row(d.W, &scs);
        }

        [Fact]
        public void DraggedRowDroppedOnAnotherGridRunsItsDropScriptAndBothRefill()
        {
            Db.Sales("GridDragA");
            Db.Sales("GridDragB");
            using (var d = new Dashboard())
            {
                var source = Grid(d, "GridDragSource", "GridDragA");
                var target = Grid(d, "GridDragTarget", "GridDragB");
                // SELECT 1 lets the drop go ahead, and the drop script inserts one row, which the
                // target's refill shows as a sixth row.
                target.set_CanDropScript("", Db.OleDbConnectionString, "SELECT 1");
                target.set_DropScript("", Db.OleDbConnectionString, "INSERT INTO [GridDragB] VALUES ('East','C',3,60)");

                // The row drag begins as RowSelectionGridBehavior starts it; WinForms then drops it on the target.
                var service = source.GridView.GridViewElement.GetService<RadGridViewDragDropService>();
                // The delegate behind the service's PreviewDragStart event is read from its
                // backing field and invoked for the data row at index 2, as the grid's row
                // selection would start a drag.
                var start = (EventHandler<PreviewDragStartEventArgs>)typeof(RadDragDropService).GetField("PreviewDragStart", Any).GetValue(service);
                var e = new PreviewDragStartEventArgs(new GridDataRowElement(source.GridView.Rows[2]));
                start(service, e);
                Assert.True(e.CanStart);
                // The drop point is 30 pixels into row 1 of the target's inner DataGridView, half
                // way down, converted to screen coordinates because DragEventArgs carries them.
                var view = target.GridView.Controls.OfType<DataGridView>().First();
                Rectangle row = view.GetRowDisplayRectangle(1, false);
                Point over = view.PointToScreen(new Point(row.Left + 30, row.Top + row.Height / 2));
                typeof(Control).GetMethod("OnDragDrop", Any).Invoke(view, new object[] { new DragEventArgs(null, 0, over.X, over.Y, DragDropEffects.Move, DragDropEffects.None) });

                // The host reads back the two indexes used above: source row 2, target row 1.
                Assert.Equal(2, InfoCenterControl.query_drag_source_row_index(d.W));
                Assert.Equal(1, InfoCenterControl.query_drop_target_row_index(d.W));
                Assert.Equal(6, target.GridView.Rows.Count);
            }
        }

        [Fact]
        public void XlsxExportWritesTheRowsAndOpenHandsTheWorkbookToExcel()
        {
            Db.Sales("GridXlsx");
            using (var d = new Dashboard())
            {
                Grid(d, "GridXlsx", "GridXlsx");
                string file = TempFile.Named(".xlsx");
                ScriptedDialogs.FileNames.Enqueue(file);
                InfoCenterControl.current_panel_export_xlsx(d.W);
                string sheet = Xlsx(file);
                Assert.Contains("Region", sheet);
                // The Amount 50 of West has to appear as a cell value in the sheet XML.
                Assert.Contains("<x:v>50</x:v>", sheet);

                var output = new StringWriter();
                TextWriter stdout = Console.Out;
                // OpenXLSX's Excel hand-off is checked from console output, so Console.Out is
                // redirected and restored in finally even when the call throws.
                Console.SetOut(output);
                try
                {
                    d.CurrentPanel.OpenXLSX();
                }
                finally
                {
                    Console.SetOut(stdout);
                }
                // The reported size must be a positive byte count without a leading zero.
                Assert.Matches(@"Excel: Workbooks.Add '.*\.xlsx' \([1-9][0-9]* bytes\)", output.ToString());
            }
        }

        [Fact]
        public void CancelOfALongExportWritesNoFileAndOpensNoExcel()
        {
            Db.Exec("DROP TABLE IF EXISTS [GridLong]");
            Db.Exec("CREATE TABLE [GridLong] ([Region] VARCHAR(20), [Product] VARCHAR(20), [Amount] INT)");
            // 20000 rows from a sequence table make the export run long enough for Cancel to
            // arrive while rows are still being written.
            Db.Exec("INSERT INTO [GridLong] SELECT 'R', 'P', seq FROM seq_1_to_20000");
            using (var d = new Dashboard())
            {
                Grid(d, "GridLong", "GridLong");
                // The user presses Cancel while the rows are being written; the export then ends.
                void Cancel(Action export)
                {
                    // Forms already open are remembered, so only the progress form of this export
                    // is cancelled.
                    var before = Application.OpenForms.OfType<ProgressForm>().ToList();
                    var user = System.Threading.Tasks.Task.Run(() =>
                    {
                        // Polls every 5 ms for up to 2000 tries and clicks Cancel through
                        // BeginInvoke, because the form belongs to the UI thread.
                        for (int i = 0; i < 2000; i++, System.Threading.Thread.Sleep(5))
                        {
                            ProgressForm form = Application.OpenForms.OfType<ProgressForm>().FirstOrDefault(f => !before.Contains(f));
                            if (form != null)
                            {
                                form.BeginInvoke((Action)(() => form.CancelButton.PerformClick()));
                                return;
                            }
                        }
                    });
                    export();
                    // Waiting on the task makes sure it has posted the click or given up before
                    // the message is checked.
                    user.Wait();
                    Assert.Contains("Export was aborted", ScriptedDialogs.Messages.Last());
                    // The export's BackgroundWorker may still be busy after Cancel; messages are
                    // pumped for up to 5 seconds so it ends before the next export begins.
                    for (int i = 0; i < 500 && IsBusy(d.CurrentPanel); i++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                }

                string file = TempFile.Named(".xlsx");
                ScriptedDialogs.FileNames.Enqueue(file);
                Cancel(() => InfoCenterControl.current_panel_export_xlsx(d.W));
                // After a cancelled export no file exists at the chosen name.
                Assert.False(File.Exists(file));

                var output = new StringWriter();
                TextWriter stdout = Console.Out;
                Console.SetOut(output);
                try
                {
                    Cancel(() => d.CurrentPanel.OpenXLSX());
                }
                finally
                {
                    Console.SetOut(stdout);
                }
                Assert.DoesNotContain("Excel:", output.ToString());
            }
        }

        /// <summary>
        /// Reads the private asyncExport worker declared on GridControlBase from the panel.
        /// </summary>
        private static bool IsBusy(InfoCenterControlBase panel) =>
            ((System.ComponentModel.BackgroundWorker)typeof(GridControlBase).GetField("asyncExport", Any).GetValue(panel)).IsBusy;

        [Fact]
        public void TemplateExportWritesHeaderRowsAndFooter()
        {
            Db.Sales("GridTemplate");
            using (var d = new Dashboard())
            {
                var grid = Grid(d, "GridTemplate", "GridTemplate");
                string file = TempFile.Named(".txt");
                // The record pattern {Region};{Amount} turns the West row into West;50 between the
                // BEGIN and END texts.
                grid.add_export("List", "List", "{Region};{Amount}", "\\n", "BEGIN\\n", "END", "", file, "", "");
                grid.Export("List");
                string text = File.ReadAllText(file);
                Assert.StartsWith("BEGIN", text);
                Assert.Contains("West;50", text);
                Assert.EndsWith("END", text);
            }
        }

        [Fact]
        public void LayoutSavedWithTheDashboardComesBackForTheSameSql()
        {
            Db.Sales("GridLayout");
            string file = TempFile.Named(".xml");
            using (var d = new Dashboard())
            {
                var grid = Grid(d, "GridLayout", "GridLayout");
                grid.GridView.Columns[1].Width = 222;
                grid.GridView.Columns[2].IsVisible = false;
                // save_local_settings keeps the layout with the dashboard, so the second Dashboard
                // gets width 222 and the hidden column back for the same SQL without any load
                // call.
                grid.save_local_settings();
                ScriptedDialogs.FileNames.Enqueue(file);
                InfoCenterControl.current_panel_settings_save(d.W);
            }
            using (var d = new Dashboard())
            {
                var grid = Grid(d, "GridLayout", "GridLayout");
                Assert.Equal(222, grid.GridView.Columns[1].Width);
                Assert.False(grid.GridView.Columns[2].IsVisible);
                // Showing column 2 and then loading the file saved earlier hides it again, so a
                // load replaces the current layout.
                grid.GridView.Columns[2].IsVisible = true;
                ScriptedDialogs.FileNames.Enqueue(file);
                InfoCenterControl.current_panel_settings_load(d.W);
                Assert.False(grid.GridView.Columns[2].IsVisible);
            }
        }
    }
}

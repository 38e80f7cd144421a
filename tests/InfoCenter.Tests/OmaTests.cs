/*
 * Drives the OMA data grid and pivot grid through Module1's exported functions the way a native
 * host does, passing raw wrapper pointers and unmanaged strings. Each test instance shows a new
 * form, looks up the DataGridWrapper for the form's window handle, creates, parents and shows the
 * grid, and then gets the managed grid back from the handle the wrapper reports. A static
 * constructor rebuilds a four-row orders table once, and each string handed to Module1 stays
 * allocated until Dispose frees it. The pivot tests look up a separate PivotGridWrapper for the
 * same window and fill it the same way.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;
using infraOMA;
using Telerik.WinControls.UI;
using Xunit;

namespace InfoCenter.Tests
{
    /// <summary>
    /// The OMA data grid and pivot grid, driven through Module1's DataGrid*/PivotGrid* functions as the native host
    /// calls them: each test embeds a new grid in a form of its own.
    /// </summary>
    [Collection("UI")]
    public unsafe class OmaTests : IDisposable
    {
        /// <summary>
        /// Ordered by ISN, so row positions are fixed: Meyer 11 at row 0, Adams 12 at row 1, Zorn
        /// 13 at row 2 and Beck 14 at row 3.
        /// </summary>
        private const string Orders = "SELECT [ISN], [Customer], [City], [Amount] FROM [OmaTestOrders] ORDER BY [ISN]";
        private readonly Form m_Form = new Form { Width = 800, Height = 600 };
        /// <summary>
        /// Every buffer from S and SC is recorded here, so it stays valid for the whole test and is
        /// freed only in Dispose.
        /// </summary>
        private readonly List<IntPtr> m_Memory = new List<IntPtr>();
        /// <summary>
        /// The wrapper that the form's handle maps to; every DataGrid* call in the tests goes
        /// through it.
        /// </summary>
        private readonly DataGridWrapper* W;
        private readonly OmaDataGrid m_Grid;

        /// <summary>
        /// Runs once before the first instance; dropping the table first means each run starts from
        /// the same four rows, whatever an earlier run left.
        /// </summary>
        static OmaTests()
        {
            Db.Exec("DROP TABLE IF EXISTS [OmaTestOrders]");
            Db.Exec("CREATE TABLE [OmaTestOrders] ([ISN] INT, [Customer] VARCHAR(20), [City] VARCHAR(20), [Amount] DECIMAL(10,2))");
            Db.Exec("INSERT INTO [OmaTestOrders] VALUES (11,'Meyer','Berlin',120),(12,'Adams','Hamburg',80.5),(13,'Zorn','Berlin',300),(14,'Beck','Munich',45)");
        }

        public OmaTests()
        {
            // Lets dialogs take their answers from the ScriptedDialogs queues, as the field-list
            // export test does with FileNames.
            Telerik.WinControls.ScriptedDialogs.Scripted = true;
            m_Form.Show();
            // The steps follow the host's order: look up the wrapper by window, create, parent and
            // show. The managed grid is then recovered from the handle the wrapper reports and is
            // added to the form's controls.
            W = Module1.DataGridQueryControlWrapper(Hwnd);
            Module1.DataGridCreate(W);
            Module1.DataGridSetParent(W, Hwnd);
            Module1.DataGridShow(W);
            m_Grid = (OmaDataGrid)Control.FromHandle((IntPtr)Module1.DataGridQueryHandle(W));
            m_Form.Controls.Add(m_Grid);
        }

        private HWND__* Hwnd => (HWND__*)m_Form.Handle;

        /// <summary>
        /// The grid's inner WinForms DataGridView is the first child of GridView; the cell
        /// assertions read values and styles straight from it.
        /// </summary>
        private DataGridView View => (DataGridView)m_Grid.GridView.Controls[0];

        /// <summary>
        /// Copies the UTF-8 bytes and a terminating NUL to unmanaged memory for char* parameters;
        /// "No.", for example, takes 4 bytes.
        /// </summary>
        private sbyte* S(string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s + "\0");
            IntPtr p = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, p, bytes.Length);
            m_Memory.Add(p);
            return (sbyte*)p;
        }

        /// <summary>
        /// Builds an SCString in unmanaged memory around a buffer from S; for "Potsdam", nLength is
        /// 7 and nAlloc is 8, which counts the NUL.
        /// </summary>
        private SCString* SC(string s)
        {
            IntPtr p = Marshal.AllocHGlobal(sizeof(SCString));
            m_Memory.Add(p);
            *(SCString*)p = new SCString { pszData = S(s), nLength = s.Length, nAlloc = s.Length + 1 };
            return (SCString*)p;
        }

        /// <summary>
        /// No separate fill call follows: GridFillsFromItsSql shows that the rows are loaded once
        /// the SQL command is set after the connection string.
        /// </summary>
        private void Fill(string strSql)
        {
            Module1.DataGridSetConnectionString(W, S(Db.OleDbConnectionString));
            Module1.DataGridSetSqlCommand(W, S(strSql));
        }

        /// <summary>
        /// The form, and with it the grid, is disposed before the strings it may still point to are
        /// freed.
        /// </summary>
        public void Dispose()
        {
            m_Form.Dispose();
            foreach (IntPtr p in m_Memory)
                Marshal.FreeHGlobal(p);
        }

        [Fact]
        public void HostCreatesEmbedsAndResizesTheGrid()
        {
            Module1.DataGridResize(W, 420, 310);
            Assert.Equal(new Size(420, 310), m_Grid.Size);
            // nResizing is back at 0 once DataGridResize returns.
            Assert.Equal(0, W->nResizing);
            // The query functions round-trip: the parent is the form, the child handle is the
            // grid's first control, and the form's handle maps back to the same wrapper pointer.
            Assert.True(Module1.DataGridQueryParent(W) == Hwnd);
            Assert.Equal(m_Grid.Controls[0].Handle, (IntPtr)Module1.DataGridQueryChildHandle(W));
            Assert.True(Module1.DataGridQueryControlWrapper(Hwnd) == W);
        }

        [Fact]
        public void GridFillsFromItsSql()
        {
            Fill(Orders);
            Assert.Equal(4, Module1.DataGridQueryRowCount(W));
            Assert.Equal("Adams", View.Rows[1].Cells[1].Value);
        }

        [Fact]
        public void WrongSqlLeavesTheGridEmpty()
        {
            Fill("SELECT [Nothing] FROM [OmaNoSuchTable]");
            // Bad SQL raises nothing and leaves a row count of 0.
            Assert.Equal(0, Module1.DataGridQueryRowCount(W));
        }

        [Fact]
        public void WrapperWithoutGridAnswersNoGrid()
        {
            // A zeroed wrapper has no grid behind it. DataGridQuerySorting leaves both out values
            // at 7, row count and SetItem answer -1, and the selection queries answer 0.
            var empty = default(DataGridWrapper);
            int nColumn = 7, nDirection = 7;
            Module1.DataGridQuerySorting(&empty, &nColumn, &nDirection);
            Assert.Equal(new[] { 7, 7 }, new[] { nColumn, nDirection });
            Assert.Equal(-1, Module1.DataGridQueryRowCount(&empty));
            Assert.Equal(-1, Module1.DataGridSetItem(&empty, 0, SC("City"), SC("x")));
            Assert.Equal(0, Module1.DataGridQuerySelectionCount(&empty));
            Assert.Equal(0u, Module1.DataGridQueryFirstSelection(&empty));
        }

        [Fact]
        public void SetItemWritesAnExistingCell()
        {
            Fill(Orders);
            // SetItem returns 0 on success. Row 4 is past the last row (0 to 3), "Nothing" is no
            // column, and "many" cannot go into the decimal Amount column, so each of those
            // returns -1.
            Assert.Equal(0, Module1.DataGridSetItem(W, 1, SC("City"), SC("Potsdam")));
            Assert.Equal("Potsdam", View.Rows[1].Cells[2].Value);
            Assert.Equal(-1, Module1.DataGridSetItem(W, 4, SC("City"), SC("x")));
            Assert.Equal(-1, Module1.DataGridSetItem(W, 0, SC("Nothing"), SC("x")));
            Assert.Equal(-1, Module1.DataGridSetItem(W, 0, SC("Amount"), SC("many")));
        }

        [Fact]
        public void HeadersShowTheHostsTextsColourAndLastVisibleColumn()
        {
            // Header texts are set before Fill and replace headings from the first column on,
            // while City and Amount keep their SQL names. Last visible column 1 hides columns 2
            // and 3. The colour is a Win32 COLORREF, hence the comparison through
            // ColorTranslator.FromWin32.
            Module1.DataGridAddHeaderText(W, S("No."));
            Module1.DataGridAddHeaderText(W, S("Name"));
            Module1.DataGridSetLastVisibleColumn(W, 1);
            Fill(Orders);
            Module1.DataGridSetHeaderColor(W, 0x00FFCC99);
            DataGridViewColumn[] columns = View.Columns.Cast<DataGridViewColumn>().ToArray();
            Assert.Equal(new[] { "No.", "Name", "City", "Amount" }, columns.Select(c => c.HeaderText));
            Assert.Equal(new[] { true, true, false, false }, columns.Select(c => c.Visible));
            Assert.All(columns, c => Assert.Equal(ColorTranslator.FromWin32(0x00FFCC99), c.HeaderCell.Style.BackColor));
        }

        /// <summary>
        /// Direction code 2 is descending, so by Amount Zorn (300, ISN 13) comes first. Code 5 is
        /// queried back as 1 (ascending), so Beck (45, ISN 14) comes first. Column -4 becomes
        /// column 0, ISN descending, so 14 comes first.
        /// </summary>
        [Theory]
        [InlineData(3, 2, 3, 2, 13)]  // host 2: descending
        [InlineData(3, 5, 3, 1, 14)]  // any other code: ascending
        [InlineData(-4, 2, 0, 2, 14)] // a negative column: the first
        public void SortingTakesTheHostsDirectionCodes(int nColumn, int nDirection, int nQueriedColumn, int nQueriedDirection, int nFirstIsn)
        {
            Fill(Orders);
            Module1.DataGridSetSorting(W, nColumn, nDirection);
            int c, d;
            Module1.DataGridQuerySorting(W, &c, &d);
            Assert.Equal(new[] { nQueriedColumn, nQueriedDirection }, new[] { c, d });
            Assert.Equal(nFirstIsn, Convert.ToInt32(View.Rows[0].Cells[0].Value));
        }

        [Fact]
        public void LocateAndSelectFindRowsByValue()
        {
            Fill(Orders);
            // LocateItem matches case-insensitively ("zorn" finds row 2) and returns -1 for no
            // match or for an unknown column; SelectItem also selects the row it finds.
            Assert.Equal(2, Module1.DataGridLocateItem(W, S("Customer"), S("zorn")));
            Assert.Equal(-1, Module1.DataGridLocateItem(W, S("Customer"), S("Nobody")));
            Assert.Equal(-1, Module1.DataGridLocateItem(W, S("Nothing"), S("Zorn")));
            Assert.Equal(3, Module1.DataGridSelectItem(W, S("Customer"), S("Beck")));
            Assert.Equal(3, Module1.DataGridQuerySelectedRow(W));

            Module1.DataGridSetSorting(W, 1, 1); // Adams, Beck, Meyer, Zorn
            // After the sort, "me" matches Meyer at sorted row 2; its ISN is 11.
            Assert.Equal(2, Module1.DataGridSelectSortedItem(W, S("me")));
            Assert.Equal(11u, Module1.DataGridQueryCurrentIsn(W));
            // Row 3 is Zorn (ISN 13); the second call finds no row after it.
            Module1.DataGridSelectNextRow(W);
            Module1.DataGridSelectNextRow(W); // stays on the last row
            Assert.Equal(3, Module1.DataGridQuerySelectedRow(W));
            Assert.Equal(13u, Module1.DataGridQueryCurrentIsn(W));
        }

        [Fact]
        public void SelectionWalkGoesByIsn()
        {
            Fill(Orders);
            Module1.DataGridSelectAll(W);
            // Selection is walked by ISN value: next and previous return 0 past either end, and
            // SelectionIndex is 1-based (13 is the third, so 3) and 0 for an ISN that is not
            // selected.
            Assert.Equal(4, Module1.DataGridQuerySelectionCount(W));
            Assert.Equal(11u, Module1.DataGridQueryFirstSelection(W));
            Assert.Equal(12u, Module1.DataGridQueryNextSelection(W, 11));
            Assert.Equal(0u, Module1.DataGridQueryNextSelection(W, 14));
            Assert.Equal(11u, Module1.DataGridQueryPrevSelection(W, 12));
            Assert.Equal(0u, Module1.DataGridQueryPrevSelection(W, 11));
            Assert.Equal(3, Module1.DataGridQuerySelectionIndex(W, 13));

            // Once 12 is removed, 13 follows 11 directly and its index drops to 2.
            Module1.DataGridRemoveSelection(W, 12);
            Assert.Equal(13u, Module1.DataGridQueryNextSelection(W, 11));
            Assert.Equal(2, Module1.DataGridQuerySelectionIndex(W, 13));
            Assert.Equal(0, Module1.DataGridQuerySelectionIndex(W, 12));

            Module1.DataGridDeselectAll(W);
            Assert.Equal(0u, Module1.DataGridQueryFirstSelection(W));
        }

        [Fact]
        public void WithoutIsnColumnTheIsnIsThePositionInTheResult()
        {
            // With no ISN column, the ISN is the 1-based position in the SQL result: Beck 1, Zorn
            // 2, Adams 3, Meyer 4. Sorted by Customer, Adams (3) comes first and Beck (1) follows.
            Fill("SELECT [Customer] FROM [OmaTestOrders] ORDER BY [ISN] DESC");
            Module1.DataGridSetSorting(W, 0, 1); // Adams (3rd of the result), Beck (1st), ...
            Module1.DataGridSelectAll(W);
            Assert.Equal(3u, Module1.DataGridQueryFirstSelection(W));
            Assert.Equal(1u, Module1.DataGridQueryNextSelection(W, 3));
        }

        [Fact]
        public void ColourMapColoursRowsWhoseValueLiesBetweenTheBounds()
        {
            Fill(Orders); // Meyer 120, Adams 80.5, Zorn 300, Beck 45
            // The Amount entry includes its bounds, so Meyer (120) and Adams (80.5) get red text
            // on the light back colour, while Zorn (300) gets nothing. The text entry with an
            // empty low bound covers Adams and Beck; Adams keeps the first entry's colours, and
            // Beck gets green with back colour -1, which leaves BackColor empty. Column 2 (City)
            // is checked to show that the whole row is coloured, not just the compared column.
            Module1.DataGridAddColorMapEntry(W, 3, SC("50"), SC("120"), 0x0000FF, 0xCCFFFF); // numbers, bounds included
            Module1.DataGridAddColorMapEntry(W, 1, SC(""), SC("Beck"), 0x00FF00, -1);        // text, open low bound; the first entry wins
            Color red = ColorTranslator.FromWin32(0x0000FF), green = ColorTranslator.FromWin32(0x00FF00), back = ColorTranslator.FromWin32(0xCCFFFF);
            DataGridViewRow[] rows = View.Rows.Cast<DataGridViewRow>().ToArray();
            Assert.Equal(new[] { back, back, Color.Empty, Color.Empty }, rows.Select(r => r.Cells[2].Style.BackColor));
            Assert.Equal(new[] { red, red, Color.Empty, green }, rows.Select(r => r.Cells[2].Style.ForeColor));

            Module1.DataGridResetColorMap(W);
            Assert.All(View.Rows.Cast<DataGridViewRow>(), r => Assert.True(r.Cells[2].Style.BackColor.IsEmpty));
        }

        [Fact]
        public void ExcelExportWritesTheShownColumnsToAnXlsx()
        {
            Fill(Orders);
            // Set after Fill here: one header text renames column 0 and leaves "Customer", and the
            // last visible column limits the export to two columns.
            Module1.DataGridAddHeaderText(W, S("No."));
            Module1.DataGridSetLastVisibleColumn(W, 1);
            Assert.Equal(0, Module1.DataGridExcelExport(W));
            // The export returns 0 and writes to ExportFileName; each worksheet row is read back
            // as its cell texts joined by "|".
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(m_Grid.ExportFileName, false))
            {
                IEnumerable<string> rows = document.WorkbookPart.WorksheetParts.First().Worksheet.Descendants<Row>()
                    .Select(r => string.Join("|", r.Elements<Cell>().Select(c => c.InnerText)));
                Assert.Equal(new[] { "No.|Customer", "11|Meyer", "12|Adams", "13|Zorn", "14|Beck" }, rows);
            }
            File.Delete(m_Grid.ExportFileName);
        }

        [Fact]
        public void CreatingAgainReplacesTheWrappersGrid()
        {
            // Calling Create again on a wrapper disposes the control it held, for the data grid as
            // for the pivot, which empties the form. The new controls still fill once they are
            // added.
            PivotGridWrapper* p = Module1.PivotGridQueryControlWrapper(Hwnd);
            Module1.PivotGridCreate(p);
            Control pivot = Control.FromHandle((IntPtr)Module1.PivotGridQueryHandle(p));
            m_Form.Controls.Add(pivot);
            Module1.DataGridCreate(W);
            Module1.PivotGridCreate(p);
            Assert.True(m_Grid.IsDisposed && pivot.IsDisposed);
            Assert.Empty(m_Form.Controls);
            m_Form.Controls.Add(Control.FromHandle((IntPtr)Module1.DataGridQueryHandle(W)));
            Fill(Orders);
            Assert.Equal(4, Module1.DataGridQueryRowCount(W));
            Module1.PivotGridSetConnectionString(p, S(Db.OleDbConnectionString));
            Module1.PivotGridSetSqlCommand(p, S("SELECT [City], [Amount] FROM [OmaTestOrders]"));
            Assert.Equal(0, Module1.PivotGridFill(p));
        }

        /// <summary>
        /// Queries, creates and parents the pivot wrapper on the test form, then sets the
        /// connection string and SQL and asserts that PivotGridFill returns 0.
        /// </summary>
        private PivotGridWrapper* FillPivot(string strSql)
        {
            PivotGridWrapper* p = Module1.PivotGridQueryControlWrapper(Hwnd);
            Module1.PivotGridCreate(p);
            Module1.PivotGridSetParent(p, Hwnd);
            m_Form.Controls.Add(Control.FromHandle((IntPtr)Module1.PivotGridQueryHandle(p)));
            Module1.PivotGridSetConnectionString(p, S(Db.OleDbConnectionString));
            Module1.PivotGridSetSqlCommand(p, S(strSql));
            Assert.Equal(0, Module1.PivotGridFill(p));
            return p;
        }

        [Fact]
        public void PivotGridFillsFromSqlAndMessagesTheHostWindow()
        {
            PivotGridWrapper* p = FillPivot("SELECT [City], [Amount] FROM [OmaTestOrders]");
            // Reads PivotControl's non-public PivotGridView1 field; its BindingSource holds the
            // four table rows.
            var pivot = (RadPivotGrid)typeof(PivotControl).GetField("PivotGridView1", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(Control.FromHandle((IntPtr)Module1.PivotGridQueryHandle(p)));
            Assert.Equal(4, ((BindingSource)pivot.DataSource).Count);
            Module1.PivotGridSetSqlCommand(p, S("SELECT [Nothing] FROM [OmaNoSuchTable]"));
            // A failed fill is reported by a nonzero return code, not by an exception.
            Assert.Equal(0x10000002, Module1.PivotGridFill(p));

            // The number falls in 0x8000 to 0x8FFF and changes with the tick count, so the matched
            // log line comes from this run. The line holds the host window's handle in hex and
            // then the message and its two arguments.
            int nMsg = 0x8000 + Environment.TickCount % 0x1000;
            Module1.PivotGridSendMessage(p, nMsg, 7, 42);
            string strLog = Environment.GetEnvironmentVariable("INFRAHOST_LOG") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "infrahost.log");
            Assert.Contains("MESSAGE 0x" + ((long)m_Form.Handle).ToString("x") + " " + nMsg + " 7 42", File.ReadAllLines(strLog));
        }

        [Fact]
        public void PivotGridLaidOutFromItsFieldListExportsTheSums()
        {
            var pivot = (OmaPivotGrid)Control.FromHandle((IntPtr)Module1.PivotGridQueryHandle(FillPivot("SELECT [City], [Customer], [Amount] FROM [OmaTestOrders]")));
            // Choose invokes the protected OnMouseDown on the list line with that text and then
            // clicks an item of the menu held in the private "menu" field. City becomes the rows,
            // Customer the columns and Amount the values, and the indented "  Customer" line is
            // then hidden.
            pivot.FieldListVisible = true;
            var list = (RadPivotFieldList)pivot.Controls.Find("PivotFieldList1", true).Single();
            var fields = list.Controls.OfType<ListBox>().Single();
            // A right click on a line of the field list, then a click on an item of the menu it opens.
            void Choose(string strLine, string strItem)
            {
                Rectangle line = fields.GetItemRectangle(fields.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf(strLine));
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fields, new object[] { new MouseEventArgs(MouseButtons.Right, 1, line.X + 2, line.Y + 2, 0) });
                var menu = (RadDropDownMenu)typeof(RadPivotFieldList).GetField("menu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
                menu.Items.OfType<RadMenuItem>().Single(i => i.Text == strItem).PerformClick();
            }
            Choose("City", "Row Labels");
            Choose("Customer", "Column Labels");
            Choose("Amount", "Values");
            Choose("  Customer", "Hide");

            // The export's save dialog takes this queued name. Berlin sums to 120 + 300 = 420 and
            // the grand total is 545.5; the BOM is trimmed from each line.
            string strFile = TempFile.Named(".csv");
            Telerik.WinControls.ScriptedDialogs.FileNames.Enqueue(strFile);
            pivot.ExportCSV();
            Assert.Equal(new[] { "City,Sum of Amount", "Berlin,420", "Hamburg,80.5", "Munich,45", "Grand Total,545.5" }, File.ReadAllLines(strFile).Select(l => l.Trim('\uFEFF')));
            File.Delete(strFile);
        }
    }
}

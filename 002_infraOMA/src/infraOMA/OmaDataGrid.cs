using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using InfoCenter;
using Telerik.WinControls.UI;

namespace infraOMA
{
    /// <summary>
    /// The data grid the host embeds through Module1's DataGrid* functions. It is InfoCenter's grid
    /// panel (GridControl) without an InfoCenter around it: the host hands over the connection
    /// string and the SQL, and the grid loads as soon as it has both.
    /// Rows and columns are 0-based and counted as shown (after sorting). A row's ISN is the value
    /// of its column "ISN" when the result has one, else its position in the result, 1-based; ISN 0
    /// means none.
    /// </summary>
    public class OmaDataGrid : GridControl
    {
        // The wrapper of each grid by the host window it was embedded in.
        private static readonly Dictionary<IntPtr, IntPtr> s_Wrappers = new Dictionary<IntPtr, IntPtr>();

        private unsafe DataGridWrapper* m_pWrapper;
        private readonly List<string> m_ColumnHeaders = new List<string>();
        private readonly List<DataGridColorMap> m_ColorMaps = new List<DataGridColorMap>();
        private Color m_colHeader;
        private int m_nLastVisibleColumn;
        // Column and direction (1 ascending, -1 descending) as the host set them; -1/0 = unsorted.
        private int m_nSortColumn;
        private int m_nSortDirection;

        public OmaDataGrid() : base(null)
        {
            m_nLastVisibleColumn = -1;
            m_nSortColumn = -1;
            m_nSortDirection = 0;
            // The host places and sizes the grid itself (Resize); the panel's docking would tie it to
            // the host window.
            Dock = DockStyle.None;
            GridView.MultiSelect = true;
            GridView.DataBindingComplete += GridView_DataBindingComplete;
            GridView.CellFormatting += GridView_CellFormatting;
            GridView.ViewCellFormatting += GridView_ViewCellFormatting;
        }

        /// <summary>
        /// The file the last excel_export wrote.
        /// </summary>
        public string ExportFileName { get; private set; }

        /// <summary>
        /// The wrapper of the grid in this host window; a new, empty one the first time, for
        /// Create to fill.
        /// </summary>
        public static unsafe DataGridWrapper* query_control_wrapper(HWND__* hwndParent)
        {
            IntPtr pWrapper;
            if (!s_Wrappers.TryGetValue((IntPtr)hwndParent, out pWrapper))
            {
                pWrapper = Marshal.AllocHGlobal(sizeof(DataGridWrapper));
                *(DataGridWrapper*)pWrapper = default(DataGridWrapper);
                ((DataGridWrapper*)pWrapper)->hwndParent = hwndParent;
                s_Wrappers[(IntPtr)hwndParent] = pWrapper;
            }
            return (DataGridWrapper*)pWrapper;
        }

        public unsafe void register_wrapper(DataGridWrapper* pWrapper)
        {
            m_pWrapper = pWrapper;
        }

        public unsafe void register_parent(HWND__* hwndParent)
        {
            m_hwndParent = (IntPtr)hwndParent;
            s_Wrappers[(IntPtr)hwndParent] = (IntPtr)m_pWrapper;
        }

        public unsafe void set_connection_string(sbyte* pszConnectionString)
        {
            set_ConnectionString("", new string(pszConnectionString));
            if (!string.IsNullOrEmpty(_SQLCommand))
            {
                fill();
            }
        }

        public unsafe void set_sqlcommand(sbyte* pszCommand)
        {
            set_SQLCommand("", new string(pszCommand));
            if (!string.IsNullOrEmpty(_ConnectionString))
            {
                fill();
            }
        }

        /// <summary>
        /// The host's SQL is final: there are no InfoCenter macros to expand.
        /// </summary>
        public override string prepare_sqlscript(string strSQL)
        {
            return strSQL;
        }

        public override int fill()
        {
            int nResult = base.fill();
            if (nResult == 0)
            {
                apply_sorting();
            }
            return nResult;
        }

        public unsafe void set_name(sbyte* pszText)
        {
            GridView.Name = new string(pszText);
        }

        public void set_focus()
        {
            GridView.Focus();
        }

        /// <summary>
        /// Sets the value of an existing cell. Returns 0, or -1 when the row or the column does not
        /// exist or the value does not fit the column.
        /// </summary>
        public unsafe int set_item(int nRow, sbyte* pszColumn, sbyte* pszValue)
        {
            DataRowView rowView = query_row_view(nRow);
            if (rowView == null)
            {
                return -1;
            }
            int nColumn = query_column_index(new string(pszColumn));
            if (nColumn < 0)
            {
                return -1;
            }
            try
            {
                rowView[nColumn] = new string(pszValue);
            }
            catch (Exception)
            {
                return -1;
            }
            GridView.RefreshView();
            return 0;
        }

        public void set_header_color(int lBackRGB)
        {
            m_colHeader = FromRGB(lBackRGB);
            GridView.RefreshView();
        }

        public unsafe void add_header_text(sbyte* pszText)
        {
            m_ColumnHeaders.Add(new string(pszText));
            apply_columns();
        }

        public void set_last_visible_column(int nLastVisibleColumn)
        {
            m_nLastVisibleColumn = nLastVisibleColumn;
            apply_columns();
        }

        /// <summary>
        /// Empties the grid and forgets the header texts, like PivotControl.reset.
        /// </summary>
        public void reset()
        {
            GridView.DataSource = null;
            m_ColumnHeaders.Clear();
        }

        public void set_sorting(int nColumn, int nDirection)
        {
            m_nSortColumn = nColumn;
            m_nSortDirection = nDirection;
            apply_sorting();
        }

        public unsafe void query_sorting(int* nColumn, int* nDirection)
        {
            *nColumn = m_nSortColumn;
            *nDirection = m_nSortDirection;
        }

        /// <summary>
        /// Row of the first row whose value in the column is the restriction, or -1.
        /// </summary>
        public int locate_item(string strColumn, string strRestriction)
        {
            int nColumn = query_column_index(strColumn);
            if (nColumn < 0)
            {
                return -1;
            }
            for (int nRow = 0; nRow < GridView.Rows.Count; nRow++)
            {
                if (string.Equals(query_text(nRow, nColumn), strRestriction, StringComparison.CurrentCultureIgnoreCase))
                {
                    return nRow;
                }
            }
            return -1;
        }

        public int select_item(string strColumn, string strRestriction)
        {
            int nRow = locate_item(strColumn, strRestriction);
            if (nRow >= 0)
            {
                GridView.CurrentRow = GridView.Rows[nRow];
            }
            return nRow;
        }

        /// <summary>
        /// Selects the first row whose value in the sorted column (the first column when unsorted)
        /// begins with the text; returns its row, or -1.
        /// </summary>
        public int select_sorted_item(string strText)
        {
            int nColumn = m_nSortColumn >= 0 ? m_nSortColumn : 0;
            for (int nRow = 0; nRow < GridView.Rows.Count; nRow++)
            {
                string strValue = query_text(nRow, nColumn);
                if (strValue != null && strValue.StartsWith(strText, StringComparison.CurrentCultureIgnoreCase))
                {
                    GridView.CurrentRow = GridView.Rows[nRow];
                    return nRow;
                }
            }
            return -1;
        }

        public int query_row_count()
        {
            return GridView.Rows.Count;
        }

        public int query_selected_row()
        {
            return grid_query_selected_row();
        }

        public void select_next_row()
        {
            int nRow = grid_query_selected_row() + 1;
            if (nRow < GridView.Rows.Count)
            {
                GridView.CurrentRow = GridView.Rows[nRow];
            }
        }

        public void select_all()
        {
            foreach (GridViewRowInfo row in GridView.Rows)
            {
                row.IsSelected = true;
            }
        }

        public void deselect_all()
        {
            foreach (GridViewRowInfo row in GridView.Rows)
            {
                row.IsSelected = false;
            }
        }

        /// <summary>
        /// Writes the grid (visible columns, rows as shown) to a new .xlsx file in the temporary
        /// folder and opens it in Excel, as GridControlBase.OpenXLSX does. Returns 0, or -1 on failure.
        /// </summary>
        public int excel_export()
        {
            string strFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            ExportErrorMsg = "";
            export_async(strFileName);
            if (!string.IsNullOrEmpty(ExportErrorMsg))
            {
                m_strErrorMsg = ExportErrorMsg;
                m_nErrorCode = 0x10000004;
                return -1;
            }
            ExportFileName = strFileName;
            var xlApp = new Microsoft.Office.Interop.Excel.Application();
            xlApp.Visible = true;
            xlApp.Workbooks.Add(strFileName);
            return 0;
        }

        public void remove_selection(uint nISN)
        {
            GridViewRowInfo row = query_row_of_isn(nISN);
            if (row != null)
            {
                row.IsSelected = false;
            }
        }

        public int query_first_selection()
        {
            return query_selection_from(0, 1);
        }

        public int query_next_selection(uint nISN)
        {
            GridViewRowInfo row = query_row_of_isn(nISN);
            return row == null ? 0 : query_selection_from(row.Index + 1, 1);
        }

        public int query_prev_selection(uint nISN)
        {
            GridViewRowInfo row = query_row_of_isn(nISN);
            return row == null ? 0 : query_selection_from(row.Index - 1, -1);
        }

        public int query_current_isn()
        {
            GridViewRowInfo row = GridView.CurrentRow;
            return row == null ? 0 : (int)query_isn(row);
        }

        public int query_selection_count()
        {
            return GridView.SelectedRows.Count;
        }

        /// <summary>
        /// Position (1-based, in the order shown) of the row among the selected rows; 0 when it is
        /// not selected.
        /// </summary>
        public int query_selection_index(uint nISN)
        {
            int nIndex = 0;
            foreach (GridViewRowInfo row in GridView.Rows)
            {
                if (row.IsSelected)
                {
                    nIndex++;
                    if (query_isn(row) == nISN)
                    {
                        return nIndex;
                    }
                }
            }
            return 0;
        }

        public void reset_color_map()
        {
            foreach (DataGridColorMap map in m_ColorMaps)
            {
                map.Dispose();
            }
            m_ColorMaps.Clear();
            GridView.RefreshView();
        }

        public unsafe void add_color_map_entry(int nColumn, SCString* scsLow, SCString* scsHigh, int lForeRGB, int lBackRGB)
        {
            var map = new DataGridColorMap();
            map._nColumn = nColumn;
            map._strLow = scsLow == null ? null : new string(scsLow->GetBuffer());
            map._strHigh = scsHigh == null ? null : new string(scsHigh->GetBuffer());
            map._colorFore = FromRGB(lForeRGB);
            map._colorBack = FromRGB(lBackRGB);
            m_ColorMaps.Add(map);
            GridView.RefreshView();
        }

        /// <summary>
        /// There are no InfoCenter settings to save and no linked panels to remove.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            ControlDestroyed = true;
            base.OnHandleDestroyed(e);
        }

        // A Win32 COLORREF (0x00BBGGRR); -1 (CLR_NONE) is no colour.
        private static Color FromRGB(int lRGB)
        {
            return lRGB == -1 ? Color.Empty : ColorTranslator.FromWin32(lRGB);
        }

        private DataRowView query_row_view(int nRow)
        {
            if (nRow < 0 || nRow >= GridView.Rows.Count)
            {
                return null;
            }
            return GridView.Rows[nRow].DataBoundItem as DataRowView;
        }

        private DataTable query_table()
        {
            DataRowView rowView = query_row_view(0);
            if (rowView != null)
            {
                return rowView.Row.Table;
            }
            BindingSource source = GridView.DataSource as BindingSource;
            return source == null ? null : source.DataSource as DataTable;
        }

        // Index of a column by its name, else by its header text; -1 if none.
        private int query_column_index(string strColumn)
        {
            DataTable table = query_table();
            if (table == null || strColumn == null)
            {
                return -1;
            }
            int nColumn = table.Columns.IndexOf(strColumn);
            if (nColumn < 0)
            {
                nColumn = m_ColumnHeaders.FindIndex(s => string.Equals(s, strColumn, StringComparison.CurrentCultureIgnoreCase));
            }
            return nColumn < table.Columns.Count ? nColumn : -1;
        }

        private string query_text(int nRow, int nColumn)
        {
            DataRowView rowView = query_row_view(nRow);
            if (rowView == null || nColumn < 0 || nColumn >= rowView.Row.Table.Columns.Count)
            {
                return null;
            }
            return Convert.ToString(rowView[nColumn], CultureInfo.CurrentCulture);
        }

        private static uint query_isn(GridViewRowInfo row)
        {
            DataRowView rowView = row.DataBoundItem as DataRowView;
            if (rowView == null)
            {
                return 0;
            }
            DataTable table = rowView.Row.Table;
            int nColumn = table.Columns.IndexOf("ISN");
            if (nColumn >= 0 && rowView[nColumn] != DBNull.Value)
            {
                try
                {
                    return Convert.ToUInt32(rowView[nColumn], CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }
            }
            return (uint)(table.Rows.IndexOf(rowView.Row) + 1);
        }

        private GridViewRowInfo query_row_of_isn(uint nISN)
        {
            if (nISN == 0)
            {
                return null;
            }
            foreach (GridViewRowInfo row in GridView.Rows)
            {
                if (query_isn(row) == nISN)
                {
                    return row;
                }
            }
            return null;
        }

        // ISN of the first selected row from nRow on in the direction nStep, or 0.
        private int query_selection_from(int nRow, int nStep)
        {
            for (; nRow >= 0 && nRow < GridView.Rows.Count; nRow += nStep)
            {
                if (GridView.Rows[nRow].IsSelected)
                {
                    return (int)query_isn(GridView.Rows[nRow]);
                }
            }
            return 0;
        }

        private void apply_sorting()
        {
            BindingSource source = GridView.DataSource as BindingSource;
            DataView view = source == null ? null : source.List as DataView;
            DataTable table = query_table();
            if (view == null || table == null || m_nSortColumn < 0 || m_nSortColumn >= table.Columns.Count)
            {
                return;
            }
            // Sorting rebinds the grid: the current row and the selection are kept by ISN.
            uint nCurrentISN = (uint)query_current_isn();
            var selection = new List<uint>();
            foreach (GridViewRowInfo row in GridView.SelectedRows)
            {
                selection.Add(query_isn(row));
            }
            view.Sort = "[" + table.Columns[m_nSortColumn].ColumnName.Replace("]", "]]") + "]" + (m_nSortDirection < 0 ? " DESC" : " ASC");
            GridViewRowInfo current = query_row_of_isn(nCurrentISN);
            if (current != null)
            {
                GridView.CurrentRow = current;
            }
            foreach (uint nISN in selection)
            {
                GridViewRowInfo row = query_row_of_isn(nISN);
                if (row != null)
                {
                    row.IsSelected = true;
                }
            }
            if (current != null && !selection.Contains(nCurrentISN))
            {
                current.IsSelected = false;
            }
        }

        // Header texts (in column order) and the last visible column; the grid makes new columns
        // on every binding.
        private void apply_columns()
        {
            for (int nColumn = 0; nColumn < GridView.Columns.Count; nColumn++)
            {
                GridViewColumn column = GridView.Columns[nColumn];
                if (nColumn < m_ColumnHeaders.Count)
                {
                    column.HeaderText = m_ColumnHeaders[nColumn];
                }
                column.IsVisible = m_nLastVisibleColumn < 0 || nColumn <= m_nLastVisibleColumn;
            }
            GridView.RefreshView();
        }

        private void GridView_DataBindingComplete(object sender, EventArgs e)
        {
            apply_columns();
        }

        // Colours every cell of a row whose value in the entry's column lies between its bounds
        // (both included; an empty bound is open; numbers compare as numbers, other values as
        // text). The first matching entry wins.
        private void GridView_CellFormatting(object sender, CellFormattingEventArgs e)
        {
            if (e.Row == null)
            {
                return;
            }
            foreach (DataGridColorMap map in m_ColorMaps)
            {
                if (map._nColumn < 0 || map._nColumn >= GridView.Columns.Count)
                {
                    continue;
                }
                if (!in_range(e.Row.Cells[map._nColumn].Value, map._strLow, map._strHigh))
                {
                    continue;
                }
                if (!map._colorBack.IsEmpty)
                {
                    e.CellElement.DrawFill = true;
                    e.CellElement.BackColor = map._colorBack;
                }
                if (!map._colorFore.IsEmpty)
                {
                    e.CellElement.ForeColor = map._colorFore;
                }
                return;
            }
        }

        // The header cells take the host's header colour.
        private void GridView_ViewCellFormatting(object sender, CellFormattingEventArgs e)
        {
            if (e.CellElement is GridHeaderCellElement && !m_colHeader.IsEmpty)
            {
                e.CellElement.DrawFill = true;
                e.CellElement.BackColor = m_colHeader;
            }
        }

        private static bool in_range(object value, string strLow, string strHigh)
        {
            if (value == null || value == DBNull.Value)
            {
                return false;
            }
            return (string.IsNullOrEmpty(strLow) || compare_bound(value, strLow) >= 0)
                && (string.IsNullOrEmpty(strHigh) || compare_bound(value, strHigh) <= 0);
        }

        // Sign of value - bound.
        private static int compare_bound(object value, string strBound)
        {
            string strValue = Convert.ToString(value, CultureInfo.InvariantCulture);
            double dValue, dBound;
            if (double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue)
                && double.TryParse(strBound, NumberStyles.Float, CultureInfo.InvariantCulture, out dBound))
            {
                return dValue.CompareTo(dBound);
            }
            return string.Compare(strValue, strBound, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}

/*
 * Runs the panel's SQL through OLE DB into a DataTable, binds it to the grid through a reused
 * BindingSource, and then applies the stored column layout. The current row answers field queries
 * and drives link actions, but row changes raised while a fill rebinds are ignored. Row drags are
 * approved per row by the can-drag script, and the source grid is held in a static field that all
 * GridControl instances share. A drop runs the target's drop script and then refreshes both the
 * target and the source. Layouts are stored with the value of this[""] and reapplied only when it
 * matches, and exports run on a background worker or through named templates with a progress
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Telerik.Documents.SpreadsheetStreaming;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace InfoCenter
{
    /// <summary>
    /// Grid panel: shows the rows of its SQL in an IC_RadGridView. The current row feeds link actions
    /// and field queries; rows can be dragged onto other grids, where the drop scripts run; the grid
    /// exports to XLSX in the background and through the panel's export templates.
    /// </summary>
    public class GridControl : GridControlBase
    {
        /// <summary>
        /// Names under which the layout serializer writes barcode column types. The grid creates no
        /// barcode columns, so every type keeps the serializer's own naming.
        /// </summary>
        public static class BarcodeColumnsManager
        {
            public static bool GetColumnName(Type columnType, out string name)
            {
                name = null;
                return false;
            }
        }

        /// <summary>
        /// The grid that shows the rows; the constructor also hands it to the base as DataControl.
        /// </summary>
        private IC_RadGridView grid1;
        /// <summary>
        /// Created on the first successful fill and kept afterwards, so later fills only swap its
        /// DataSource.
        /// </summary>
        private BindingSource m_pBindingSource;
        /// <summary>
        /// Table from the last successful fill; a failed fill leaves the previous table and binding
        /// in place.
        /// </summary>
        private DataTable m_pTable;
        /// <summary>
        /// True only while fill runs the query and rebinds, so that CurrentRowChanged events caused
        /// by rebinding do not update linked panels.
        /// </summary>
        private bool m_blFilling;

        // Row being dragged out of this grid, and the drop check last made on this grid.
        private static GridControl s_DragSourceControl;
        /// <summary>
        /// Row index of the last can-drop check on this grid; int.MinValue means the next DragOver
        /// must check again.
        /// </summary>
        private int m_nLastDropRow;
        /// <summary>
        /// Cached result of CanDropAt for m_nLastDropRow, reused while the mouse stays over the
        /// same row.
        /// </summary>
        private bool m_blLastCanDrop;

        public GridControl(InfoCenterBase _base)
            : base(_base, "GRID")
        {
            // Stays false if any setup step throws, and then the finally block disposes the
            // half-built control before the exception leaves the constructor.
            bool blConstructed = false;
            try
            {
                InitializeComponent();
                DataControl = grid1;
                Dock = DockStyle.Fill;

                // Any left press on a data row starts a row drag.
                BaseGridBehavior gridBehavior = (BaseGridBehavior) grid1.GridBehavior;
                gridBehavior.UnregisterBehavior(typeof(GridViewDataRowInfo));
                gridBehavior.RegisterBehavior(typeof(GridViewDataRowInfo), new RowSelectionGridBehavior());
                // PreviewDragStart lets DragService_PreviewDragStart decide, row by row, whether a
                // started drag may go on.
                RadGridViewDragDropService dragService = grid1.GridViewElement.GetService<RadGridViewDragDropService>();
                dragService.PreviewDragStart += DragService_PreviewDragStart;

                // Drops arrive as WinForms drag events. Enter resets the cached check, over sets
                // the effect, and drop runs the drop script.
                grid1.AllowDrop = true;
                grid1.DragEnter += Grid1_DragEnter;
                grid1.DragOver += Grid1_DragOver;
                grid1.DragDrop += Grid1_DragDrop;
                grid1.CurrentRowChanged += Grid1_CurrentRowChanged;
                grid1.CellDoubleClick += Grid1_CellDoubleClick;
                blConstructed = true;
            }
            finally
            {
                if (!blConstructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Builds a read-only grid that allows no adding, editing or deleting of rows; BeginInit
        /// and EndInit group the property changes.
        /// </summary>
        private void InitializeComponent()
        {
            grid1 = new IC_RadGridView();
            ((ISupportInitialize) grid1).BeginInit();
            SuspendLayout();
            // grid1
            grid1.Dock = DockStyle.Fill;
            grid1.Location = new Point(0, 0);
            grid1.Name = "grid1";
            grid1.ReadOnly = true;
            grid1.MasterTemplate.AllowAddNewRow = false;
            grid1.MasterTemplate.AllowDeleteRow = false;
            grid1.MasterTemplate.AllowEditRow = false;
            grid1.Size = new Size(1001, 487);
            grid1.TabIndex = 0;
            // GridControl
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(grid1);
            Name = "GridControl";
            Size = new Size(1001, 487);
            ((ISupportInitialize) grid1).EndInit();
            ResumeLayout(false);
        }

        public RadGridView GridView
        {
            get { return grid1; }
        }

        /// <summary>
        /// The element name is not used; every bind simply refills the grid.
        /// </summary>
        public override int bind_element(string strElement)
        {
            return fill();
        }

        /// <summary>
        /// Runs the panel's SQL and shows its rows; the saved column layout is applied afterwards.
        /// Returns 0, 0x10000001 when no connection can be made, 0x10000002 when the query fails.
        /// </summary>
        public override int fill()
        {
            // Cleared so that a successful fill leaves no error text from an earlier call.
            m_strErrorMsg = "";
            OleDbConnection pConnection;
            try
            {
                // Only the connection object is built here, so this catch sees errors from the
                // connection string. Open errors surface later inside Fill and get 0x10000002.
                pConnection = new OleDbConnection(get_ConnectionString(""));
            }
            catch (Exception pEx)
            {
                m_strErrorMsg = pEx.GetType() + ": " + pEx.Message;
                m_nErrorCode = 0x10000001;
                infoCenterBase?.SysLog(m_strErrorMsg, ControlName, m_nErrorCode, 3);
                return m_nErrorCode;
            }

            m_blFilling = true;
            try
            {
                var pDataAdapter = new OleDbDataAdapter();
                pDataAdapter.SelectCommand = new OleDbCommand(get_SQLCommandPrepared(""), pConnection);
                pDataAdapter.SelectCommand.CommandTimeout = CommandTimeout;
                var pTable = new DataTable();
                // The table compares and formats text with the user's culture rather than the
                // invariant one.
                pTable.Locale = CultureInfo.CurrentCulture;
                // Fill opens the closed connection itself and runs the prepared SQL with the
                // panel's CommandTimeout.
                pDataAdapter.Fill(pTable);
                pConnection.Close();

                m_pTable = pTable;
                if (m_pBindingSource == null)
                    m_pBindingSource = new BindingSource();
                m_pBindingSource.DataSource = pTable;
                // Rebinding can raise CurrentRowChanged; m_blFilling is still true at this point,
                // so those events are skipped.
                grid1.DataSource = m_pBindingSource;
            }
            catch (Exception pEx)
            {
                m_strErrorMsg = pEx.GetType() + ": " + pEx.Message;
                m_nErrorCode = 0x10000002;
                infoCenterBase?.SysLog(m_strErrorMsg, ControlName, m_nErrorCode, 3);
                // A failing Close is ignored so that the query's own error code is returned.
                try
                {
                    pConnection.Close();
                }
                catch (Exception)
                {
                }
                return m_nErrorCode;
            }
            finally
            {
                m_blFilling = false;
            }

            // Only a fill that succeeded gets here, so the local settings are applied to columns
            // that come from the new table.
            load_local_settings();
            return 0;
        }

        public override bool refresh_data()
        {
            // The fill result is not passed on; errors stay in m_strErrorMsg and m_nErrorCode, and
            // true is always returned.
            fill();
            return true;
        }

        public override void UpdateAfter_DragAndDrop_Button__custom()
        {
            fill();
        }

        /// <summary>
        /// Index (in the grid's rows, which follow the SQL's order) of the current row, or -1.
        /// </summary>
        public int grid_query_selected_row()
        {
            // Index among the grid's rows; -1 when no row is current.
            GridViewRowInfo row = grid1.CurrentRow;
            if (row == null)
                return -1;
            return row.Index;
        }

        public override int query_field_value(string strField, ref string strResult)
        {
            // Always returns 0. An unknown field or a missing current row gives an empty string,
            // not an error.
            strResult = CurrentLinkValue(strField);
            return 0;
        }

        /// <summary>
        /// Value of the named column (without case) in the current row; empty without a row or column.
        /// </summary>
        public override string CurrentLinkValue(string strFieldName)
        {
            DataRowView rowView = CurrentRowView();
            if (rowView == null || strFieldName == null)
                return "";
            DataColumnCollection columns = rowView.Row.Table.Columns;
            // IndexOf gives -1 for an unknown column, and that case returns an empty string.
            int index = columns.IndexOf(strFieldName);
            if (index < 0)
                return "";
            // A DBNull value converts to an empty string, so NULL and a missing column look the
            // same to callers.
            return Convert.ToString(rowView[index]);
        }

        private DataRowView CurrentRowView()
        {
            GridViewRowInfo row = grid1.CurrentRow;
            if (row == null)
                return null;
            // The grid is bound to a DataTable through the BindingSource, so each data row's item
            // is a DataRowView; anything else gives null.
            return row.DataBoundItem as DataRowView;
        }

        private void Grid1_CurrentRowChanged(object sender, CurrentRowChangedEventArgs e)
        {
            // Linked panels follow the user's choice, not the first row of a new fill.
            if (m_blFilling || e.CurrentRow == null)
                return;
            UpdateLinkActions();
            UpdateLinkControls();
        }

        private void Grid1_CellDoubleClick(object sender, GridViewCellEventArgs e)
        {
            // A double click outside a data row (negative RowIndex) does nothing; in a data row it
            // runs the default link action for the current row.
            if (e.Row == null || e.RowIndex < 0)
                return;
            default_link_action();
        }

        // ---------------------------------------------------------------- drag and drop

        /// <summary>
        /// A row drag starts only if can_drag allows it. The source panel and row are published first,
        /// so the can-drag script can ask the host for them.
        /// </summary>
        private void DragService_PreviewDragStart(object sender, PreviewDragStartEventArgs e)
        {
            // Only data row elements can be dragged; the header and other elements cancel the
            // drag.
            GridDataRowElement rowElement = e.DragInstance as GridDataRowElement;
            if (rowElement == null || rowElement.RowInfo == null)
            {
                e.CanStart = false;
                return;
            }
            // Name and row index are published before can_drag runs, so that scripts can read
            // them. They are not cleared when the drag is refused.
            CurrentDragSource = Name;
            CurrentDragRow = rowElement.RowInfo.Index;
            s_DragSourceControl = this;
            try
            {
                e.CanStart = can_drag(rowElement.RowInfo.DataBoundItem as DataRowView);
            }
            catch (Exception ex)
            {
                // A script error refuses the drag and is reported with code 0x10000003.
                e.CanStart = false;
                ProcessException(ex, CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error occured on action!"), 0x10000003);
            }
            // Clearing the static source makes DragOver and DragDrop on every grid refuse this
            // drag.
            if (!e.CanStart)
                s_DragSourceControl = null;
        }

        /// <summary>
        /// Without a can-drag script the base class decides; with one, the script's boolean result
        /// decides and its reason text is dropped.
        /// </summary>
        protected override bool can_drag(DataRowView dataRowView)
        {
            if (m_CanDragScript == null)
                return base.can_drag(dataRowView);
            string reason;
            return boolSelect(m_CanDragScript, out reason);
        }

        private void Grid1_DragEnter(object sender, DragEventArgs e)
        {
            // int.MinValue never equals a row index or -1, so the first DragOver after entering
            // always runs the can-drop check.
            m_nLastDropRow = int.MinValue;
            Grid1_DragOver(sender, e);
        }

        /// <summary>
        /// A row can be dropped when this grid has a drop script and its can-drop script (if any)
        /// agrees for the row under the mouse; the check runs again only when that row changes.
        /// </summary>
        private void Grid1_DragOver(object sender, DragEventArgs e)
        {
            // The drop is refused when the drag did not start in a GridControl (static source is
            // null) or when this grid has no drop script.
            e.Effect = DragDropEffects.None;
            if (s_DragSourceControl == null || m_DropScript == null)
                return;

            // Example: over row 4 the check runs once; moving within row 4 reuses m_blLastCanDrop;
            // moving below the last row gives -1 and checks again.
            int nRow = DropRowAt(new Point(e.X, e.Y));
            if (nRow != m_nLastDropRow)
            {
                m_nLastDropRow = nRow;
                m_blLastCanDrop = CanDropAt(nRow);
            }
            if (m_blLastCanDrop)
                e.Effect = (e.AllowedEffect & DragDropEffects.Move) != 0 ? DragDropEffects.Move : DragDropEffects.Copy;
        }

        private void Grid1_DragDrop(object sender, DragEventArgs e)
        {
            // The static source is cleared before any check, so a refused or failing drop cannot
            // leave a stale source for the next drag.
            GridControl source = s_DragSourceControl;
            s_DragSourceControl = null;
            if (source == null || m_DropScript == null)
                return;

            int nRow = DropRowAt(new Point(e.X, e.Y));
            try
            {
                // Checked again for the drop position, because the cached DragOver result may
                // belong to another row; the check also republishes target and row for the drop
                // script.
                if (!CanDropAt(nRow))
                    return;

                // The script's connection is opened only when closed, and it is closed again after
                // the command.
                if (m_DropScript.Connection.State == ConnectionState.Closed)
                    m_DropScript.Connection.Open();
                var cmd = m_DropScript.Connection.CreateCommand();
                cmd.CommandText = prepare_sqlscript(m_DropScript.Script);
                cmd.CommandTimeout = CommandTimeout;
                cmd.ExecuteNonQuery();
                m_DropScript.Connection.Close();
            }
            catch (Exception ex)
            {
                // On error the connection is closed, the error is reported, and neither grid is
                // refreshed.
                m_DropScript.Connection.Close();
                ProcessException(ex, CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error occured on action!"), 0x10000003);
                return;
            }

            // The target refreshes first; the source refreshes too when it is a different grid
            // that still exists, so a drop within one grid refreshes it once.
            UpdateAfter_DragAndDrop_Button();
            if (source != this && !source.IsDisposed)
                source.UpdateAfter_DragAndDrop_Button();
        }

        /// <summary>
        /// Publishes this panel and the row as drop target, then asks the can-drop script.
        /// </summary>
        private bool CanDropAt(int nRow)
        {
            // Target and row are published even when there is no can-drop script, and the drop is
            // then always allowed.
            CurrentDropTarget = Name;
            CurrentDropRow = nRow;
            if (m_CanDropScript == null)
                return true;
            try
            {
                string reason;
                return boolSelect(m_CanDropScript, out reason);
            }
            catch (Exception)
            {
                // Any script error closes the script's connection and refuses the drop instead of
                // throwing during drag events.
                m_CanDropScript.Connection.Close();
                return false;
            }
        }

        /// <summary>
        /// Index of the data row under a screen point, or -1 below the last row.
        /// </summary>
        private int DropRowAt(Point screenPoint)
        {
            // DragEventArgs give screen coordinates, so they are turned into grid client
            // coordinates. The walk up the parent chain finds the row element even over a cell's
            // child element.
            RadElement element = grid1.ElementTree.GetElementAtPoint(grid1.PointToClient(screenPoint));
            while (element != null && !(element is GridDataRowElement))
                element = element.Parent;
            GridDataRowElement rowElement = element as GridDataRowElement;
            // Headers, empty space and any point outside a data row all give -1.
            if (rowElement == null || rowElement.RowInfo == null)
                return -1;
            return rowElement.RowInfo.Index;
        }

        // ---------------------------------------------------------------- layout

        /// <summary>
        /// Stores the column layout as a RadGridView element, with the hash of the SQL it belongs to.
        /// </summary>
        public override bool SaveSettings(XmlElement xmlNode)
        {
            // Without columns nothing is written, yet saving still counts as successful.
            if (grid1.Columns.Count == 0)
                return true;
            var sbLayout = new StringBuilder();
            // The XML declaration is left out so the layout text can be parsed into an XmlDocument
            // and imported as a plain element.
            using (XmlWriter writer = XmlWriter.Create(sbLayout, new XmlWriterSettings { OmitXmlDeclaration = true }))
                grid1.SaveLayout(writer);
            var layout = new XmlDocument();
            layout.LoadXml(sbLayout.ToString());
            xmlNode.SetAttribute("VersionHash", this[""].ToString());
            // ImportNode copies the layout into the settings document, which owns xmlNode, because
            // a node from another document cannot be appended directly.
            xmlNode.AppendChild(xmlNode.OwnerDocument.ImportNode(layout.DocumentElement, true));
            return true;
        }

        /// <summary>
        /// Applies a stored layout unless it was stored for another SQL.
        /// </summary>
        public override void LoadSettings(XmlElement xmlNode)
        {
            // A grid without columns (no successful fill yet) keeps its layout, since the stored
            // columns would have nothing to apply to.
            if (xmlNode == null || grid1.Columns.Count == 0)
                return;
            // A missing or unparsable VersionHash stays 0, and 0 accepts the layout. Example:
            // stored 12345 and current 6789 skip the layout; stored 0 loads it.
            int nVersionHash = 0;
            if (xmlNode.HasAttribute("VersionHash"))
                int.TryParse(xmlNode.GetAttribute("VersionHash"), out nVersionHash);
            if (nVersionHash != 0 && nVersionHash != this[""])
                return;
            XmlNode xmlData = xmlNode.SelectSingleNode("./RadGridView");
            if (xmlData == null)
                return;
            // A layout that fails to load is ignored and the grid keeps its current columns.
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(xmlData.OuterXml)))
                    grid1.LoadLayout(reader);
            }
            catch (Exception)
            {
            }
        }

        public override void SettingsSave()
        {
            // The layout is written to the file chosen in the dialog; errors are shown with their
            // full exception text.
            var pDlg = new Telerik.WinControls.RichTextEditor.UI.SaveFileDialog();
            pDlg.SafeFileName = "Layout " + Title;
            pDlg.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            if (pDlg.ShowDialog())
            {
                try
                {
                    grid1.SaveLayout(pDlg.SafeFileName);
                }
                catch (Exception pEx)
                {
                    RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error"), MessageBoxButtons.OK, RadMessageIcon.Error);
                }
            }
        }

        public override void SettingsLoad()
        {
            // Replaces the grid layout with one read from a chosen file; errors are shown and the
            // layout stays as it was.
            var pDlg = new Telerik.WinControls.RichTextEditor.UI.OpenFileDialog();
            pDlg.FileName = "Layout " + Title;
            pDlg.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            if (pDlg.ShowDialog())
            {
                try
                {
                    grid1.LoadLayout(pDlg.FileName);
                }
                catch (Exception pEx)
                {
                    RadMessageBox.Show(this, pEx.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error"), MessageBoxButtons.OK, RadMessageIcon.Error);
                }
            }
        }

        // ---------------------------------------------------------------- exports

        /// <summary>
        /// Runs on the export worker: a header row of the visible columns' texts, then one row per
        /// grid row (numbers as numbers, everything else as its formatted text). The file is written
        /// only when the export was not cancelled.
        /// </summary>
        protected override void export_async(string strFileName)
        {
            try
            {
                // Visible columns are gathered once in grid order, so the header and every data
                // row use the same column list.
                var columns = new List<GridViewColumn>();
                foreach (GridViewColumn column in grid1.Columns)
                    if (column.IsVisible)
                        columns.Add(column);

                // The workbook is built in memory, so a cancelled or failed export leaves any
                // existing file untouched.
                var buffer = new MemoryStream();
                using (IWorkbookExporter workbook = SpreadExporter.CreateWorkbookExporter(ExportFormat, buffer))
                using (IWorksheetExporter worksheet = workbook.CreateWorksheetExporter("infoCenter"))
                {
                    using (IRowExporter rowExporter = worksheet.CreateRowExporter())
                        foreach (GridViewColumn column in columns)
                            using (ICellExporter cell = rowExporter.CreateCellExporter())
                                cell.SetValue(column.HeaderText ?? column.Name);

                    // ChildRows are the rows the grid presents. When nCount is 0 the loop and its
                    // division do not run; with nCount 250 the first progress report (1) comes at
                    // i = 2, because 3*100/250 = 1.
                    int nCount = grid1.ChildRows.Count;
                    for (int i = 0; i < nCount; i++)
                    {
                        // On cancel the using blocks dispose the exporters and the method returns
                        // before any file is written.
                        if (asyncExport.CancellationPending)
                            return;
                        GridViewRowInfo row = grid1.ChildRows[i];
                        using (IRowExporter rowExporter = worksheet.CreateRowExporter())
                        {
                            foreach (GridViewColumn column in columns)
                            {
                                object value = row.Cells[column.Index].Value;
                                using (ICellExporter cell = rowExporter.CreateCellExporter())
                                {
                                    // Unformatted numbers go out as doubles, e.g. decimal 12.5
                                    // becomes numeric 12.5; a column with a FormatString, or a
                                    // non-number, goes out as the text from GetCellText.
                                    if (string.IsNullOrEmpty(column.FormatString) && IsNumber(value))
                                        cell.SetValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                                    else
                                        cell.SetValue(GetCellText(value, column.FormatString));
                                }
                            }
                        }
                        // Only a new percentage is reported, so a long export does not flood the
                        // UI thread and Cancel stays responsive.
                        if ((i + 1) * 100 / nCount != i * 100 / nCount)
                            asyncExport.ReportProgress((i + 1) * 100 / nCount);
                    }
                }
                // Checked again after the workbook is finished, so a cancel during the last rows
                // still writes no file.
                if (asyncExport.CancellationPending)
                    return;
                File.WriteAllBytes(strFileName, buffer.ToArray());
            }
            catch (Exception ex)
            {
                // The error text goes to ExportErrorMsg and no file is written.
                ExportErrorMsg = ex.GetType() + ": " + ex.Message;
            }
        }

        /// <summary>
        /// True only for boxed numeric types; numeric text such as "42" counts as text.
        /// </summary>
        private static bool IsNumber(object value)
        {
            return value is byte || value is short || value is int || value is long || value is float
                || value is double || value is decimal || value is sbyte || value is ushort || value is uint || value is ulong;
        }

        /// <summary>
        /// Writes the grid through the export template of that name (the key "::NAME" of Exports or
        /// the bare name) into its file name, or a file the user picks when it has none.
        /// </summary>
        public override void Export(string strName)
        {
            InfoCenterExport export;
            // Example: "csv" is looked up first as given, then as "::CSV". If neither key exists,
            // the export is reported as not supported.
            if (!Exports.TryGetValue(strName, out export) && !Exports.TryGetValue("::" + strName.ToUpper(), out export))
            {
                ShowNotSupported();
                return;
            }

            // The template's file name goes through the host's macros; an empty result makes the
            // user choose a file.
            string strFileName = infoCenterBase.do_macros(export.FileName);
            if (string.IsNullOrEmpty(strFileName))
            {
                var sfdExport = new Telerik.WinControls.RichTextEditor.UI.SaveFileDialog();
                sfdExport.SafeFileName = export.Name;
                sfdExport.Filter = "All files (*.*)|*.*";
                if (!sfdExport.ShowDialog())
                    return;
                strFileName = sfdExport.SafeFileName;
            }

            // The template's Format is read as an encoding name, e.g. "utf-8". An unknown name
            // throws ArgumentException and the default encoding stays.
            Encoding encoding = Encoding.Default;
            if (!string.IsNullOrEmpty(export.Format))
            {
                try
                {
                    encoding = Encoding.GetEncoding(export.Format);
                }
                catch (ArgumentException)
                {
                }
            }

            StreamWriter stream;
            try
            {
                // If the file cannot be opened for writing, the error is reported with code
                // 0x10000004 and nothing is exported.
                stream = new StreamWriter(strFileName, false, encoding);
            }
            catch (Exception ex)
            {
                ProcessException(ex, String.Format(CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error occured during the export of '{0}'!"), strFileName), 0x10000004);
                return;
            }

            string strOutput = CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Output");
            var exporter = new GridViewSpreadExportEx(grid1, stream, export, infoCenterBase);
            // Set by the completion handler, and read only after the progress dialog has closed.
            Exception error = null;
            // Closes the file once the worker has ended, also after a cancel.
            exporter.AsyncExportCompleted += (sender, e) =>
            {
                error = e.Error;
                stream.Close();
            };
            // The progress form follows the exporter's progress and completion events; its closing
            // result tells a cancel from the end of the export.
            var form = new ProgressForm();
            exporter.AsyncExportProgressChanged += form.ProgressChanged;
            exporter.AsyncExportCompleted += form.ProgressCompleted;
            form.SetText(String.Format(CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Export to '{0}'..."), strFileName));
            exporter.RunExportAsync();
            // ShowDialog blocks until the form closes. Cancel stops the worker, and the completion
            // handler still closes the file.
            if (form.ShowDialog(infoCenterBase.Owner.FindForm()) == DialogResult.Cancel)
            {
                exporter.CancelExportAsync();
                RadMessageBox.Show(this, CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Export was aborted"), strOutput, MessageBoxButtons.OK, RadMessageIcon.Exclamation);
            }
            else if (error != null)
            {
                infoCenterBase.SysLog(error.GetType() + ": " + error.Message, ControlName, 0, 3);
                RadMessageBox.Show(this, String.Format(CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error occured during the export of '{0}'!"), strFileName), strOutput, MessageBoxButtons.OK, RadMessageIcon.Error);
            }
            else
            {
                RadMessageBox.Show(this, String.Format(CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("'{0}' was saved"), strFileName), strOutput, MessageBoxButtons.OK, RadMessageIcon.Info);
            }
            // Disposed on every path once the result has been shown.
            form.Dispose();
        }
    }
}

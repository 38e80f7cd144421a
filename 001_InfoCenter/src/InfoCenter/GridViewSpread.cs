/*
 * Holds small event-argument types, a grid behavior that starts a row drag on left mouse down, and
 * a text exporter that writes a RadGridView's rows to a StreamWriter on a BackgroundWorker. The
 * exporter writes a header, then a line for each child row, then a footer. For each row it fills
 * the description's ExportString template with cell values by field name, expands macros, resolves
 * bracket escapes, and appends the row delimiter. Progress and completion from the worker are
 * re-raised through AsyncExportProgressChanged and AsyncExportCompleted, with the exporter as
 * sender.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;

using Telerik.WinControls;
using Telerik.WinControls.UI;


using CustomLocalization;

namespace InfoCenter
{
    /// <summary>
    /// Carries a row index; the parameterless constructor sets it to -1.
    /// </summary>
    public class RowActionEventArgs : EventArgs
    {
        private int _RowIndex;
        public int RowIndex
        {
            get { return _RowIndex; }
            set { _RowIndex = value; }
        }

        public RowActionEventArgs(int _RowIndex)
        {
            this.RowIndex = _RowIndex;
        }

        public RowActionEventArgs()
        {
            this.RowIndex = -1;
        }
    }

    /// <summary>
    /// Holds three integer values, which are either set together or all zeroed by the parameterless
    /// constructor.
    /// </summary>
    public class SendMessageEventArgs: EventArgs
    {
        private int _Msg;
        public int Msg
        {
            get { return _Msg; }
            set { _Msg = value; }
        }

        private UInt32 _wParam;
        public UInt32 wParam
        {
            get { return _wParam; }
            set { _wParam = value; }
        }

        private int _lParam;
        public int lParam
        {
            get { return _lParam; }
            set { _lParam = value; }
        }


        public SendMessageEventArgs(int _Msg, UInt32 _wParam, int _lParam)
        {
            this.Msg = _Msg;
            this.wParam = _wParam;
            this.lParam = _lParam;
        }

        public SendMessageEventArgs()
        {
            this.Msg = 0;
            this.wParam = 0;
            this.lParam = 0;
        }
    }

    /// <summary>
    /// starts dragging the data row under the mouse on a left mouse down
    /// </summary>
    public class RowSelectionGridBehavior : GridDataRowBehavior
    {

        /// <summary>
        /// Only data rows start a drag; clicks elsewhere get just the base handling. Auto-scrolling
        /// is turned off before Start, and the base handler still runs afterwards.
        /// </summary>
        protected override bool OnMouseDownLeft(System.Windows.Forms.MouseEventArgs e)
        {
            GridDataRowElement row = this.GetRowAtPoint(e.Location) as GridDataRowElement;
            if (row != null)
            {
                RadGridViewDragDropService dragssver = this.GridViewElement.GetService<RadGridViewDragDropService>();
                dragssver.AllowAutoScrollColumnsWhileDragging = false;
                dragssver.AllowAutoScrollRowsWhileDragging = false;
                dragssver.Start(row);
            }
            GC.KeepAlive(this);
            return base.OnMouseDownLeft(e);
        }

    }

    public class GridViewSpreadExportEx
    {
        /// <summary>
        /// Each instance owns one worker wired to this class's handlers. Columns starts empty and
        /// is filled from the first exported row.
        /// </summary>
        public GridViewSpreadExportEx(RadGridView gridView, StreamWriter stream, InfoCenterExport infocenterExport, InfoCenterBase _base)
        {
            GridView = gridView;
            Stream = stream;
            Columns = new List<string>();
            ExportDescription = infocenterExport;

            this.infoCenterBase = _base;

            BackgroundWorker worker = new BackgroundWorker();
            this.worker = worker;
            worker.WorkerSupportsCancellation = true;
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);
            worker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);

            GC.KeepAlive(this);
        }

        public RadGridView GridView { get; set; }

        public StreamWriter Stream { get; set; }

        /// <summary>
        /// Field names in cell order; DoWork uses them to match template placeholders to cells.
        /// </summary>
        public List<string> Columns { get; set; }

        public InfoCenterExport ExportDescription { get; set; }

        public InfoCenterBase infoCenterBase { get; set; }

        /// <summary>
        /// Método para efectuar o export
        /// </summary>
        public void RunExportAsync()
        {
            InfoCenterExport ice = ExportDescription;

            // If the description, stream or grid is missing, nothing starts and no completion
            // event is raised. Starting again while the worker is still busy makes RunWorkerAsync
            // throw.
            if (ice != null && Stream != null && GridView != null)
            {
                worker.RunWorkerAsync();

                GC.KeepAlive(this);
            }
        }

        public void CancelExportAsync()
        {
            // Only requests cancellation; DoWork checks it before each row.
            worker.CancelAsync();
            GC.KeepAlive(this);
        }

        protected BackgroundWorker worker;

        public event ProgressChangedEventHandler AsyncExportProgressChanged;
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_AsyncExportProgressChanged(object value0, ProgressChangedEventArgs value1)
        {
            var evt = this.AsyncExportProgressChanged;
            if (evt != null)
            {
                evt(value0, value1);
            }
        }


        public event AsyncCompletedEventHandler AsyncExportCompleted;
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_AsyncExportCompleted(object value0, AsyncCompletedEventArgs value1)
        {
            var evt = this.AsyncExportCompleted;
            if (evt != null)
            {
                evt(value0, value1);
            }
        }

        /// <summary>
        /// Relays worker progress with the exporter, not the worker, as sender.
        /// </summary>
        protected void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressChangedEventHandler handler = AsyncExportProgressChanged;
            if (handler != null)
                handler(this, e);
        }

        protected void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // The worker's args are passed on unchanged. RunWorkerCompletedEventArgs derives from
            // AsyncCompletedEventArgs, so handlers see both Cancelled and Error.
            AsyncCompletedEventHandler handler = AsyncExportCompleted;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Runs on the worker thread. On cancellation it returns before the footer is written, so
        /// the output ends at a row boundary.
        /// </summary>
        protected void DoWork(Object sender, DoWorkEventArgs e)
        {
            InfoCenterExport exportdescription = this.ExportDescription;
            string exportHeader = infoCenterBase.do_macros(exportdescription.ExportHeader);
            exportHeader = this.ResolveSpecialChars(exportHeader);
            Stream.Write(exportHeader);

            for (int iRowIndex = 0; iRowIndex < GridView.ChildRows.Count; iRowIndex++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    GC.KeepAlive(this);
                    return;
                }

                GridViewRowInfo viewRow = GridView.ChildRows[iRowIndex];
                if (viewRow != null)
                {
                    // Column names are read once, from the first non-null row, and reused for all
                    // later rows.
                    if (Columns.Count == 0)
                    {
                        foreach (GridViewCellInfo viewCell in viewRow.Cells)
                            Columns.Add(viewCell.ColumnInfo.FieldName);
                    }
                    string strExportString = ExportDescription.ExportString;
                    // Each {FieldName} placeholder is replaced with the cell's value as text; for
                    // example, template "{Name};{Qty}" with Name=A and Qty=5 gives "A;5". Macros
                    // and escapes run only after substitution, so they also apply to text that
                    // came from cell values.
                    for (int i = 0; i < viewRow.Cells.Count && i < Columns.Count; i++)
                    {
                        strExportString = strExportString.Replace("{" + Columns[i] + "}", Convert.ToString(viewRow.Cells[i].Value));                        
                    }
                    strExportString = infoCenterBase.do_macros(strExportString);
                    strExportString = ResolveSpecialChars(strExportString);

                    Stream.Write(strExportString);

                    if (!string.IsNullOrEmpty(ExportDescription.RowDelimiter))
                    {
                        InfoCenterExport ice = ExportDescription;
                        Stream.Write(ResolveSpecialChars(ice.RowDelimiter));
                    }

                    RadGridView radGridView = GridView;

                    // Reports the percentage done before this row: for 4 rows the reports are 0,
                    // 25, 50 and 75.
                    worker.ReportProgress((int)(((double)(iRowIndex * 100)) / radGridView.ChildRows.Count));
                }
            }
            InfoCenterExport ice2 = ExportDescription;
            string exportFooter = infoCenterBase.do_macros(ice2.ExportFooter);
            exportFooter = this.ResolveSpecialChars(exportFooter);
            Stream.Write(exportFooter);
        }

        /// <summary>
        /// Replaces each [..] escape. [CR] and [LF] become a carriage return and a line feed. An
        /// integer such as [65] becomes its four bytes, most significant first (0, 0, 0, 65),
        /// decoded with the stream's encoding. Other text and blank brackets stay as written.
        /// </summary>
        protected string ResolveSpecialChars(string str)
        {
            int start = str.IndexOf("[");

            if (start >= 0)
            {
                int end;
                String strNewEscape = null, strEscape = null;
                int iStrLen;
                do
                {
                    end = str.IndexOf("]", start);
                    // An unclosed bracket ends the scan and leaves the rest of the string as it
                    // is.
                    if (end < 0)
                        break;
                    iStrLen = end - start;

                    strEscape = str.Substring(start + 1, iStrLen - 1);
                    strNewEscape = str.Substring(start, iStrLen + 1);

                    if (!string.IsNullOrWhiteSpace(strEscape))
                    {
                        if (strEscape == "CR") { strNewEscape = "\r"; }
                        if (strEscape == "LF") { strNewEscape = "\n"; }
                        Int32 iNumToAscii = 0;
                        if (Int32.TryParse(strEscape, out iNumToAscii))
                        {

                            Byte[] bytes = BitConverter.GetBytes(iNumToAscii);

                            if (BitConverter.IsLittleEndian)
                            {
                                Array.Reverse(bytes);
                            }
                            strNewEscape = Stream.Encoding.GetString(bytes);
                        }
                        str = str.Substring(0, start) + strNewEscape + str.Substring(end + 1);
                    }
                    // Searching from start + 1 moves past the escape just handled; an unrecognised
                    // escape is put back unchanged, and this skips its opening bracket.
                    start = str.IndexOf("[", start + 1);
                }
                while (start >= 0);
            }
            GC.KeepAlive(this);

            return str;
        }
    }
}

/*
 * Provides the shared Excel export path for grid-based InfoCenter controls: a BackgroundWorker
 * runs the subclass's export_async on a worker thread while a modal ProgressForm shows progress
 * and lets the user cancel. SaveXLSX wires the form to the AsyncExportProgressChanged and
 * AsyncExportCompleted events, starts the worker through RunExportAsync, and reports the outcome
 * from ExportErrorMsg once the dialog returns. OpenXLSX reuses SaveXLSX with a temporary file and
 * hooks ProgressCompleted, so Excel opens a workbook from that file only after an export that was
 * neither cancelled nor failed. An AutoResetEvent set at the end of DoWork lets CleanupDataControl
 * wait for a running export before teardown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using Telerik.WinControls;
using Telerik.WinControls.Data;
using Telerik.WinControls.UI;
using Telerik.WinControls.XmlSerialization;
using Telerik.WinControls.UI.Data;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.WinControls.UI.Export;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Expressions.Functions;
using Telerik.Windows.Documents.Spreadsheet.Theming;
using Telerik.Windows.Documents.Fixed.Model.Editing.Tables;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.Utilities;
using Telerik.Windows.Documents.Fixed.Model.Editing;
using Telerik.Windows.Documents.Spreadsheet.PropertyBags;
using Telerik.Windows.Documents.Spreadsheet.Expressions;

using Telerik.Windows.Documents.Spreadsheet.Model.Shapes;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
using Telerik.Windows.Documents.Fixed.Model.Objects;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Fixed.Model.Editing.Flow;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.Model.Data;
using Telerik.Windows.Documents.Fixed.Model.Resources;
using Telerik.Windows.Documents.Fixed.Model.Graphics;
using Telerik.Windows.Documents.Fixed.Model.Fonts;


namespace InfoCenter
{
    /// <summary>
    /// Subclasses implement export_async, which writes the file named by its argument; it can read
    /// ExportFormat, set ExportErrorMsg, and use asyncExport to report progress or check for
    /// cancellation.
    /// </summary>
    public abstract class GridControlBase : InfoCenterControlBase
    {
        /// <summary>
        /// Passed as the source name when SaveXLSX logs an export error.
        /// </summary>
        protected readonly string ControlName;
        /// <summary>
        /// Created once per control with both progress reporting and cancellation enabled, so
        /// ReportProgress and CancelAsync are valid on it.
        /// </summary>
        protected readonly BackgroundWorker asyncExport;
        /// <summary>
        /// Signalled when DoWork finishes, even when it finishes by an exception, and reset before
        /// each run; CleanupDataControl waits on it.
        /// </summary>
        private AutoResetEvent asyncExportEnded;
        private string errorMsg;
        private Telerik.Documents.SpreadsheetStreaming.SpreadDocumentFormat exportFormat;

        public GridControlBase(InfoCenterBase _base, string controlName)
            : base(_base)
        {
            // Avoid leaking if the constructor raises an exception
            bool success = false;

            try
            {
                this.ControlName = controlName;

                this.asyncExport = new BackgroundWorker();
                this.asyncExportEnded = new AutoResetEvent(false);
                this.asyncExport.WorkerSupportsCancellation = true;
                this.asyncExport.WorkerReportsProgress = true;
                this.asyncExport.DoWork += new DoWorkEventHandler(asyncExport_DoWork);
                this.asyncExport.RunWorkerCompleted += new RunWorkerCompletedEventHandler(asyncExport_RunWorkerCompleted);
                this.asyncExport.ProgressChanged += new ProgressChangedEventHandler(asyncExport_ProgressChanged);

                // Exit gracefully
                success = true;
            }
            finally
            {
                // Only reached on failure; it disposes the partly built base control before the
                // exception propagates.
                if (!success) { base.Dispose(true); }
            }
        }

        /// <summary>
        /// Runs on the worker thread. The error text is cleared first so that a message from an
        /// earlier export is not reported for this one.
        /// </summary>
        private void asyncExport_DoWork(object sender, DoWorkEventArgs e)
        {
            this.ExportErrorMsg = "";
            try
            {
                this.export_async((string)e.Argument);
                // Cancellation is only checked after export_async has returned, so stopping early
                // depends on export_async polling CancellationPending itself. Setting e.Cancel
                // makes RunWorkerCompleted report Cancelled.
                if (asyncExport.CancellationPending)
                {
                    e.Cancel = true;
                }
            }
            finally
            {
                // Set the event, also when export_async throws
                asyncExportEnded.Set();
            }
        }
        /// <summary>
        /// Called on the worker thread with the file name that was passed to RunExportAsync.
        /// </summary>
        protected abstract void export_async(string strFileName);

        private void asyncExport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Results ignored; an exception thrown by export_async is reported like an error
            // text it set.
            if (e.Error != null)
                this.ExportErrorMsg = e.Error.GetType() + ": " + e.Error.Message;
            // Only the cancel flag is forwarded; error state reaches subscribers through
            // ExportErrorMsg, which both ProgressCompleted and SaveXLSX check.
            var args = new AsyncCompletedEventArgs(null, e.Cancelled, null);
            this.raise_AsyncExportCompleted(sender, args);
        }

        private void asyncExport_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.raise_AsyncExportProgressChanged(sender, e);
        }



        /// <summary>
        /// Set to Xlsx by SaveXLSX just before the worker starts, so export_async sees the format
        /// for the current run.
        /// </summary>
        protected Telerik.Documents.SpreadsheetStreaming.SpreadDocumentFormat ExportFormat
        {
            get { return this.exportFormat; }
        }

        /// <summary>
        /// An empty value means success. It is written on the worker thread by DoWork or the
        /// export, and again on completion; it is read only after completion.
        /// </summary>
        protected string ExportErrorMsg
        {
            get { return errorMsg; }
            set { errorMsg = value; }
        }

        protected event ProgressChangedEventHandler AsyncExportProgressChanged;
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_AsyncExportProgressChanged(object value0, ProgressChangedEventArgs value1)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var evt = this.AsyncExportProgressChanged;
            if (evt != null)
            {
                evt(value0, value1);
            }
        }

        protected event AsyncCompletedEventHandler AsyncExportCompleted;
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
        /// With a composite format such as "{0:N2}", 3.14159 becomes "3.14" under the current
        /// culture. Without a format, Convert.ToString is used, which gives an empty string for
        /// null.
        /// </summary>
        protected string GetCellText(object value, string formatString)
        {
            if (!string.IsNullOrEmpty(formatString))
                return string.Format(formatString, value);
            else
                return Convert.ToString(value);
        }

        protected override void CleanupDataControl()
        {
            // Ask the BackgroundWorker to cancel itself and 
            // then wait for the event to be set
            this.asyncExport.CancelAsync();
            if (this.asyncExport.IsBusy)
            {
                // Blocks until the finally block in DoWork sets the event. Because RunExportAsync
                // calls Reset, this cannot return on a signal left over from an earlier run.
                this.asyncExportEnded.WaitOne();
            }

            // Keep pumping messages until the BackgroundWorker 
            // has finished
            if (this.asyncExport.IsBusy)
            {
                // When the worker was started from a UI thread, IsBusy stays true until its
                // completion is dispatched through the message loop, so messages are pumped here
                // while polling every 10 ms.
                do
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                while (this.asyncExport.IsBusy);
            }
        }

        protected override bool TryGetSelection_xmlRootName(ref string strSelection_xmlRootName)
        {
            // Fixed root element name for this control's saved selection; the method always
            // reports success.
            strSelection_xmlRootName = "GridSelection";

            return true;
        }


        public override void ExportXLSX()
        {
            Telerik.WinControls.RichTextEditor.UI.SaveFileDialog sfdExport = new Telerik.WinControls.RichTextEditor.UI.SaveFileDialog();
            sfdExport.SafeFileName = "infoCenter";
            sfdExport.Filter = "Excel files (*.xlsx|*.xlsx|All files (*.*)|*.*";
            if (sfdExport.ShowDialog())
            {
                // overwrite is true, so SaveXLSX deletes any existing file of the chosen name
                // before exporting.
                this.SaveXLSX(sfdExport.SafeFileName, String.Format("Export nach '{0}'...", sfdExport.SafeFileName), 
                    CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Export was aborted"),
                    String.Format(CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("'{0}' was saved"), sfdExport.SafeFileName), true);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Temporary export target shared between OpenXLSX and ProgressCompleted.
        /// </summary>
        protected String m_strOpenExcelTempFilePath;
        public override void OpenXLSX()
        {
            // A new GUID name avoids clashing with an existing file, which is why SaveXLSX is
            // called with overwrite false.
            m_strOpenExcelTempFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xlsx");    

            // Subscribed before SaveXLSX adds the progress form's handler, so it is invoked first
            // when the export completes.
            this.AsyncExportCompleted += new AsyncCompletedEventHandler(ProgressCompleted);
            this.SaveXLSX(this.m_strOpenExcelTempFilePath, CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Export to Excel..."),
                CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Export was aborted"), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Export to excel successful"), false);
        }

        public void ProgressCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Unsubscribes itself, so each OpenXLSX call opens Excel only once, and only when the
            // export wrote the file.
            this.AsyncExportCompleted -= new AsyncCompletedEventHandler(ProgressCompleted);
            if (e.Cancelled || !string.IsNullOrEmpty(this.ExportErrorMsg))
                return;
            // Starts a visible Excel instance through COM interop.
            Microsoft.Office.Interop.Excel.Application xlApp = new Microsoft.Office.Interop.Excel.Application();
            xlApp.Visible = true;
            String strTargetFilePath = this.m_strOpenExcelTempFilePath;
            // Workbooks.Add with a path creates a new workbook based on that file; the temporary
            // file is deleted right after.
            xlApp.Workbooks.Add(strTargetFilePath);
            System.IO.File.Delete(this.m_strOpenExcelTempFilePath);
        }

        /// <summary>
        /// Runs one export modally. It deletes fileName first when overwrite is true, starts the
        /// worker, and shows a ProgressForm until it closes. Then, depending on the dialog result
        /// and ExportErrorMsg, it shows cancelMessage, a generic error, or exportFinishedMessage.
        /// </summary>
        public void SaveXLSX(string fileName, string exportMessage, string cancelMessage, string exportFinishedMessage, bool overwrite)
        {            
            Cursor current = this.Cursor;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (overwrite)
                {
                    if (System.IO.File.Exists(fileName))
                    {
                        System.IO.File.Delete(fileName);
                    }
                }
                this.exportFormat = Telerik.Documents.SpreadsheetStreaming.SpreadDocumentFormat.Xlsx;

                ProgressForm form = new ProgressForm();
                // These handlers are added on every call and removed once the dialog has
                // returned, so only the current ProgressForm is subscribed.
                this.AsyncExportProgressChanged += new ProgressChangedEventHandler(form.ProgressChanged);
                this.AsyncExportCompleted += new AsyncCompletedEventHandler(form.ProgressCompleted);
                form.SetText(exportMessage);
                this.RunExportAsync(fileName);
                // ShowDialog blocks here but keeps pumping messages, so the worker's progress and
                // completion events reach the form while it is open. A Cancel result only requests
                // cancellation; the worker is not waited for.
                if (form.ShowDialog(this.infoCenterBase.Owner.FindForm()) == DialogResult.Cancel)
                {
                    this.CancelExportAsync();
                    Cursor.Current = Cursors.Default;
                    RadMessageBox.Show(this, cancelMessage, CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Output"), MessageBoxButtons.OK, RadMessageIcon.Exclamation);
                }
                else
                {
                    Cursor.Current = Cursors.Default;
                    if (!string.IsNullOrEmpty(this.ExportErrorMsg))
                    {
                        // The error text goes to the system log with ControlName as its source;
                        // the user sees only a generic message naming the file.
                        this.infoCenterBase.SysLog(this.ExportErrorMsg, ControlName, 0, 3);
                        RadMessageBox.Show(this, String.Format(CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error occured during the export of '{0}'!"), fileName), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Output"), MessageBoxButtons.OK, RadMessageIcon.Error);
                    }
                    else
                    {
                        RadMessageBox.Show(this, exportFinishedMessage, CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Output"), MessageBoxButtons.OK, RadMessageIcon.Info);
                    }
                }
                this.AsyncExportProgressChanged -= new ProgressChangedEventHandler(form.ProgressChanged);
                this.AsyncExportCompleted -= new AsyncCompletedEventHandler(form.ProgressCompleted);
            }
            catch (Exception exception)
            {
                // Any exception from the steps above, such as a failing delete or dialog, is shown
                // to the user in full.
                Cursor.Current = Cursors.Default;
                RadMessageBox.Show(this, exception.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString("Error"), MessageBoxButtons.OK, RadMessageIcon.Error);
            }
            Cursor.Current = Cursors.Default;
        }


        public void RunExportAsync(string strFileName)
        {
            if (this.asyncExport.IsBusy)
            {
                // Action not allowed, as a background export
                // is already in progress.
                return;
            }

            // Ensure the AsyncWaitHandle is not signalled
            this.asyncExportEnded.Reset();
            // The file name becomes e.Argument in asyncExport_DoWork.
            this.asyncExport.RunWorkerAsync(strFileName);
        }

        public void CancelExportAsync()
        {
            // Only sets CancellationPending; the export stops when export_async or DoWork checks
            // it.
            this.asyncExport.CancelAsync();
        }
    }
}

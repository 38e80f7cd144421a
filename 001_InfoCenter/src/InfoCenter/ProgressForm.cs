using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace InfoCenter
{
    /// <summary>
    /// Modal progress of a background export. ProgressChanged moves the bar, ProgressCompleted closes the
    /// form (OK, or Cancel when the export was cancelled); the Cancel button or closing the window makes
    /// ShowDialog return Cancel, and the caller then cancels the export.
    /// </summary>
    public class ProgressForm : Form
    {
        private Label labelText;
        private ProgressBar progressBar;
        private Button buttonCancel;
        private bool m_blCompleted;
        private DialogResult m_CompletedResult;

        public ProgressForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelText = new Label();
            this.progressBar = new ProgressBar();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // labelText
            this.labelText.AutoEllipsis = true;
            this.labelText.Location = new Point(12, 12);
            this.labelText.Size = new Size(360, 20);
            // progressBar
            this.progressBar.Location = new Point(12, 38);
            this.progressBar.Size = new Size(360, 20);
            this.progressBar.Minimum = 0;
            this.progressBar.Maximum = 100;
            // buttonCancel
            this.buttonCancel.Location = new Point(272, 68);
            this.buttonCancel.Size = new Size(100, 25);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Text = CustomLocalization.ProgressFormLocalizationProvider.CurrentProvider.GetLocalizedString("Cancel");
            // ProgressForm
            this.ClientSize = new Size(384, 105);
            this.Controls.Add(this.labelText);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.buttonCancel);
            this.CancelButton = this.buttonCancel;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = CustomLocalization.ProgressFormLocalizationProvider.CurrentProvider.GetLocalizedString("Progress...");
            this.ResumeLayout(false);
        }

        public void SetText(string text)
        {
            this.labelText.Text = text;
        }

        public void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.progressBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
        }

        /// <summary>
        /// The completion can arrive before the dialog is shown; it then closes the form as soon as
        /// it is shown. A form that was already closed (an earlier export's) ignores it.
        /// </summary>
        public void ProgressCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (this.IsDisposed || m_blCompleted)
                return;
            m_blCompleted = true;
            m_CompletedResult = e.Cancelled ? DialogResult.Cancel : DialogResult.OK;
            this.progressBar.Value = 100;
            if (this.Visible)
                this.DialogResult = m_CompletedResult;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (m_blCompleted)
                this.DialogResult = m_CompletedResult;
        }
    }
}

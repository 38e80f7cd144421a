namespace InfoCenter
{
    partial class infoCenterControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.radDock1 = new Telerik.WinControls.UI.Docking.RadDock();
            this.radPageViewActions = new Telerik.WinControls.UI.RadPageView();
            this.actionPageRoot = new InfoCenter.ICActionPage();
            this.SuspendLayout();
            // 
            // actionPageRoot
            // 
            this.actionPageRoot.Name = "actionPageRoot";
            this.actionPageRoot.PagePath = "";
            this.actionPageRoot.Text = "InfoCenter";
            // 
            // radPageViewActions
            // 
            this.radPageViewActions.Dock = System.Windows.Forms.DockStyle.Left;
            this.radPageViewActions.Name = "radPageViewActions";
            this.radPageViewActions.Pages.Add(this.actionPageRoot);
            this.radPageViewActions.SelectedPage = this.actionPageRoot;
            this.radPageViewActions.Size = new System.Drawing.Size(200, 600);
            this.radPageViewActions.TabIndex = 1;
            // 
            // radDock1
            // 
            this.radDock1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radDock1.Name = "radDock1";
            this.radDock1.Size = new System.Drawing.Size(800, 600);
            this.radDock1.TabIndex = 0;
            // 
            // infoCenterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // The dock is added last and brought to the front, so it is Controls[0]: the piece that
            // the host re-parents and return_control hands out. Docking lays out the action bar
            // on the left first and lets the dock fill the rest.
            this.Controls.Add(this.radPageViewActions);
            this.Controls.Add(this.radDock1);
            this.radDock1.BringToFront();
            this.Name = "infoCenterControl";
            this.Size = new System.Drawing.Size(1000, 600);
            this.ResumeLayout(false);

        }

        #endregion

        private Telerik.WinControls.UI.Docking.RadDock radDock1;
        private Telerik.WinControls.UI.RadPageView radPageViewActions;
        private InfoCenter.ICActionPage actionPageRoot;
    }
}

namespace InfoCenter
{
    partial class GaugeControl
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gauge1 = new Telerik.WinControls.UI.Gauges.RadRadialGauge();
            ((System.ComponentModel.ISupportInitialize)(this.gauge1)).BeginInit();
            this.SuspendLayout();
            // 
            // gauge1
            // 
            this.gauge1.AllowDrop = true;
            this.gauge1.BackColor = System.Drawing.Color.White;
            this.gauge1.CausesValidation = false;
            this.gauge1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gauge1.Location = new System.Drawing.Point(0, 0);
            this.gauge1.Name = "gauge1";
            this.gauge1.RangeEnd = 10000D;
            this.gauge1.Size = new System.Drawing.Size(1078, 527);
            this.gauge1.StartAngle = 180D;
            this.gauge1.SweepAngle = 180D;
            this.gauge1.TabIndex = 6;
            this.gauge1.Text = "radRadialGauge1";
            // 
            // GaugeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gauge1);
            this.Name = "GaugeControl";
            this.Size = new System.Drawing.Size(1078, 527);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            ((System.ComponentModel.ISupportInitialize)(this.gauge1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private Telerik.WinControls.UI.Gauges.RadRadialGauge gauge1;
        private System.Data.OleDb.OleDbConnection m_pConnection;
        private System.Windows.Forms.BindingSource m_pBindingSource;

        // Preset for Title
        private string TitlePreset { get; set; }

        #region Events

        public delegate void MouseClickEventHandler(object sender, System.Windows.Forms.MouseEventArgs e);

        public event MouseClickEventHandler MouseClick;

        protected void raise_MouseClick(object value0, System.Windows.Forms.MouseEventArgs value1)
        {
            MouseClick?.Invoke(value0, value1);
        }

        #endregion
    }
}

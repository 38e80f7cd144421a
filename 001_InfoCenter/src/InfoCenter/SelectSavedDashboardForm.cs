/*
 * Dialog for choosing a saved dashboard template. The constructor loads the IC_Templates rows that
 * are not disabled and that belong to the given station or to none, and to the given user or to
 * none. It then binds them to a read-only, filterable grid. A button click or a cell double-click
 * both go to DashboardSelected. That method either shows a "Nothing selected" message, or stores
 * the chosen row's Name, UserOrGroup and Station in SelectedElementValues, sets DialogResult.OK
 * and closes the form.
 */
using InfoCenter.DatabaseClasses;
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Windows.Forms;

namespace InfoCenter
{
    public class SelectSavedDashboardForm : Telerik.WinControls.UI.RadForm
    {
        private SelectedElement selectedElementValues;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private Telerik.WinControls.UI.RadButton radButtonSelect;
        private Telerik.WinControls.UI.RadGridView radGridViewDashboardList;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The query runs on a new OleDbConnection built from ConnectionString; the connection
        /// argument is only read for its ConnectionTimeout.
        /// </summary>
        public SelectSavedDashboardForm(DbConnection connection, string ConnectionString, string strUser, string strStation)
        {
            InitializeComponent();
            Localize();

            //Load tables from database
            string query = "SELECT [Name], [UserOrGroup], [Station], [Text], [Description] FROM [dbo].[IC_Templates] " +
                "WHERE [IsDisabled] = 0 AND ([Station] = ? OR [Station] IS NULL) AND ([UserOrGroup] = ? OR [UserOrGroup] IS NULL)";

            // OleDb binds "?" placeholders by position, not by name, so Station must be added
            // before UserOrGroup to match the WHERE clause.
            OleDbDataAdapter adapter = new OleDbDataAdapter();
            adapter.SelectCommand = new OleDbCommand(query, new OleDbConnection(ConnectionString));
            string val3 = "Station";
            adapter.SelectCommand.Parameters.Add(new OleDbParameter(val3, strStation));
            string val4 = "UserOrGroup";
            adapter.SelectCommand.Parameters.Add(new OleDbParameter(val4, strUser));
            // The connection's timeout, in seconds, is reused as the command timeout.
            adapter.SelectCommand.CommandTimeout = connection.ConnectionTimeout;
            DataSet dataSet = new DataSet();
            dataSet.Locale = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                // Fill opens the new, closed connection itself and closes it again afterwards.
                adapter.Fill(dataSet);
            }
            finally
            {
                // Connection, command and adapter are disposed even if Fill throws; the exception
                // then leaves the constructor.
                adapter.SelectCommand.Connection.Dispose();
                adapter.SelectCommand.Dispose();
                adapter?.Dispose();
            }

            // The single SELECT fills exactly one table, the first in the DataSet.
            DataTable templateTable = dataSet.Tables[0];
            LocalizeTableColumns(templateTable);

            //Bind the loaded Datatable to the grid
            BindingSource bindingSource = new BindingSource();
            bindingSource.DataSource = templateTable;
            radGridViewDashboardList.DataSource = bindingSource;
        }

        #region Localization
        /// <summary>
        /// Localization
        /// </summary>
        private void Localize()
        {
            // Without a provider, the texts set from resources in InitializeComponent stay.
            if (CustomLocalization.SelectSavedDashboardFormLocalizationProvider.CurrentProvider != null)
            {
                string sentence = "Select saved dashboard";
                Text = CustomLocalization.SelectSavedDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(sentence);

                string sentence2 = "Select";
                radButtonSelect.Text = CustomLocalization.SelectSavedDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(sentence2);
            }
        }

        /// <summary>
        /// Method used to localize the input data table ( lading it from the currently used IC_Templates localitzation provider)
        /// </summary>
        /// <param name="table">The data table to localize</param>
        private void LocalizeTableColumns(DataTable table)
        {
            // Without a provider, the captions stay the column names.
            if (CustomLocalization.Ic_TemplatesLocalizationProvider.CurrentProvider == null)
                return;
            // Only Caption changes; ColumnName stays the field name from the query.
            foreach (DataColumn col in table.Columns)
                col.Caption = CustomLocalization.Ic_TemplatesLocalizationProvider.CurrentProvider.GetLocalizedString(col.ColumnName);      //Localize column names
        }
        #endregion

        /// <summary>
        /// Set only in DashboardSelected, so it stays null unless the dialog closes with OK.
        /// </summary>
        public SelectedElement SelectedElementValues
        {
            get { return selectedElementValues; }
            private set { selectedElementValues = value; }
        }

        /// <summary>
        /// Releases the resources used by the form
        /// </summary>
        /// <param name="disposing">true to release managed resources</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the controls of the form
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSavedDashboardForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.radGridViewDashboardList = new Telerik.WinControls.UI.RadGridView();
            this.radButtonSelect = new Telerik.WinControls.UI.RadButton();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radGridViewDashboardList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radGridViewDashboardList.MasterTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radButtonSelect)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.radGridViewDashboardList);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.radButtonSelect);
            // 
            // radGridViewDashboardList
            // 
            resources.ApplyResources(this.radGridViewDashboardList, "radGridViewDashboardList");
            // 
            // 
            // 
            this.radGridViewDashboardList.MasterTemplate.AllowAddNewRow = false;
            this.radGridViewDashboardList.MasterTemplate.AllowDeleteRow = false;
            this.radGridViewDashboardList.MasterTemplate.AllowEditRow = false;
            this.radGridViewDashboardList.MasterTemplate.AllowRowResize = false;
            this.radGridViewDashboardList.MasterTemplate.AutoSizeColumnsMode = Telerik.WinControls.UI.GridViewAutoSizeColumnsMode.Fill;
            this.radGridViewDashboardList.MasterTemplate.EnableFiltering = true;
            this.radGridViewDashboardList.MasterTemplate.ViewDefinition = new Telerik.WinControls.UI.TableViewDefinition();
            this.radGridViewDashboardList.Name = "radGridViewDashboardList";
            this.radGridViewDashboardList.ShowCellErrors = false;
            this.radGridViewDashboardList.CellDoubleClick += new Telerik.WinControls.UI.GridViewCellEventHandler(this.radGridViewDashboardCellListDoubleClick);
            // 
            // radButtonSelect
            // 
            resources.ApplyResources(this.radButtonSelect, "radButtonSelect");
            this.radButtonSelect.Name = "radButtonSelect";
            this.radButtonSelect.Click += new System.EventHandler(this.radButtonSelect_Click);
            // 
            // SelectSavedDashboardForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "SelectSavedDashboardForm";
            this.RootElement.ApplyShapeToControl = true;
            this.ShowIcon = false;
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.radGridViewDashboardList.MasterTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radGridViewDashboardList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radButtonSelect)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The button and a cell double-click share one selection path.
        /// </summary>
        private void radButtonSelect_Click(object sender, EventArgs e)
        {
            DashboardSelected();
        }

        private void radGridViewDashboardCellListDoubleClick(object sender, Telerik.WinControls.UI.GridViewCellEventArgs e)
        {
            DashboardSelected();
        }

        private void DashboardSelected()
        {
            // With no selected row, a message is shown and the form stays open.
            if (0 >= radGridViewDashboardList.SelectedRows.Count)
            {
                string caption = "Nothing selected";
                string data = "You must select the dashboard to load";
                // Without a provider, the English texts are shown.
                if (CustomLocalization.SelectSavedDashboardFormLocalizationProvider.CurrentProvider != null)
                {
                    data = CustomLocalization.SelectSavedDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(data);
                    caption = CustomLocalization.SelectSavedDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(caption);
                }
                Telerik.WinControls.RadMessageBox.Show(this, data, caption, MessageBoxButtons.OK, Telerik.WinControls.RadMessageIcon.Info);
            }

            else
            {        //if something selected

                // Only the first selected row is used.
                Telerik.WinControls.UI.GridViewRowInfo selectedRow = radGridViewDashboardList.SelectedRows[0];
                // UserOrGroup and Station can be NULL in rows matched through IS NULL, so each
                // cell value goes through GetOopValue before being stored.
                string name = DatabaseBase.GetOopValue<string>(selectedRow.Cells["Name"].Value);
                string userOrGroup = DatabaseBase.GetOopValue<string>(selectedRow.Cells["UserOrGroup"].Value);
                string station = DatabaseBase.GetOopValue<string>(selectedRow.Cells["Station"].Value);

                SelectedElementValues = new SelectedElement(name, userOrGroup, station);
                // Setting DialogResult tells the caller that a choice was made; Close then ends
                // the dialog.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Holds the three key values of the chosen template; they can only be set through the
        /// constructor.
        /// </summary>
        public class SelectedElement
        {
            public string Name { get; private set; }
            public string UserOrGroup { get; private set; }
            public string Station { get; private set; }

            public SelectedElement(string name, string userOrGroup, string station)
            {
                Name = name;
                UserOrGroup = userOrGroup;
                Station = station;
            }
        }
    }
}

/*
 * Dialog that writes the current dashboard template XML to the database, either as a new row or as
 * an update to a row the caller passes in as a Dto. The constructor that is used fixes m_SaveType,
 * and the save button routes to insert or update. Both paths validate first, fill a Dto, and call
 * Database.Insert or Update; on a true result they show a success box and close with
 * DialogResult.OK, and an OleDbException is shown in an error box. The "save for" radio buttons
 * decide whether the Station and UserOrGroup columns get the current station and user or null. On
 * update they are set from the stored row and locked.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Text;
using System.Windows.Forms;
using CustomLocalization;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using InfoCenter.DatabaseClasses.IC_TEMPLATES;

namespace InfoCenter
{
    public class SaveDashboardForm : RadForm
    {
        #region Nested Type Definitions

        /// <summary>
        /// Scope of a saved dashboard. The database encodes it only by which of UserOrGroup and
        /// Station are null; Undefined means no radio button is checked.
        /// </summary>
        private enum SaveForEnum
        {
            Undefined,
            Global,
            User,
            Station,
            UserAndStation
        }

        /// <summary>
        /// User can either insert a new dashboard and save it to the database, or update an existing one.
        /// Use this enum to distinguish between the two cases.
        /// </summary>
        private enum SaveType
        {
            Insert,
            Update
        }

        #endregion

        #region Private Variables
        /// <summary>
        /// Passed to Database on every insert or update; this form neither opens nor closes it.
        /// </summary>
        private readonly DbConnection m_Connection;
        /// <summary>
        /// The template as string.
        /// This will be saved to the database.
        /// </summary>
        private readonly string m_TemplateXml;

        /// <summary>
        /// Current user.
        /// </summary>
        private readonly string m_StrUser;

        /// <summary>
        /// Current station.
        /// </summary>
        private readonly string m_StrStation;

        /// <summary>
        /// Save or Update
        /// </summary>
        private readonly SaveType m_SaveType;

        /// <summary>
        /// Is set via ctor, if the user has choosen to update an existing dashboard. Not set otherwise. Used for UPDATE operation.
        /// </summary>
        private Dto m_Dto;

        private RadTextBoxControl radTextBox_Name;
        private RadTextBoxControl radTextBox_Description;
        private RadButton radButtonSave;
        private RadLabel radLabel_Name;
        private RadGroupBox radGroupBoxSaveFor;
        private RadRadioButton radRadioButtonForUserAndStation;
        private RadRadioButton radRadioButtonForStation;
        private RadRadioButton radRadioButtonForUser;
        private RadRadioButton radRadioButtonForGlobal;
        private RadLabel radLabel_Text;
        private RadTextBoxControl radTextBox_Text;
        private RadLabel radLabel_Description;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the UI for the "Update existing dashboard" view.
        /// This will also prefill the UI with data.
        /// Not possible to select a saved dashboard for the "Save new dashboard" view.
        /// </summary>
        public SaveDashboardForm(DbConnection connection, string templateXml, string strUser, string strStation, Dto dto)
        {
            // InitializeComponent must run first because it creates the controls that Localize and
            // the prefill below write to.
            InitializeComponent();
            Localize();
            m_Connection = connection;
            m_TemplateXml = templateXml;
            m_StrUser = strUser;
            m_StrStation = strStation;
            m_SaveType = SaveType.Update;
            m_Dto = dto;

            // prefill the UI
            radTextBox_Name.Enabled = false;  // must not be changed.
            radGroupBoxSaveFor.Enabled = false;  // must not be changed
            // Name, Station and UserOrGroup come from the stored row and stay as they are, because
            // the update path never reads these controls back.
            radTextBox_Name.Text = dto.Name;
            radTextBox_Text.Text = dto.Text;
            radTextBox_Description.Text = dto.Description;

            // GetSaveForType never returns Undefined, so exactly one radio button is checked here;
            // for example, a row with a null user and a set station checks the Station button.
            switch (GetSaveForType(dto.UserOrGroup, dto.Station))
            {
                case SaveForEnum.Global:
                    radRadioButtonForGlobal.CheckState = CheckState.Checked;
                    break;
                case SaveForEnum.User:
                    radRadioButtonForUser.CheckState = CheckState.Checked;
                    break;
                case SaveForEnum.Station:
                    radRadioButtonForStation.CheckState = CheckState.Checked;
                    break;
                case SaveForEnum.UserAndStation:
                    radRadioButtonForUserAndStation.CheckState = CheckState.Checked;
                    break;
            }
        }

        /// <summary>
        /// Insert constructor: m_Dto stays null, which is fine because only the Update path reads
        /// it. This constructor prefills nothing and checks no radio button itself.
        /// </summary>
        public SaveDashboardForm(DbConnection connection, string templateXml, string strUser, string strStation)
        {
            InitializeComponent();
            Localize();
            m_SaveType = SaveType.Insert;
            m_Connection = connection;
            m_TemplateXml = templateXml;
            m_StrUser = strUser;
            m_StrStation = strStation;
        }

        #endregion

        #region Private Methods

        private void Localize()
        {
            // With no provider the controls keep the texts applied from the designer resources.
            if (SaveDashboardFormLocalizationProvider.CurrentProvider == null)
                return;

            // The asterisk marks the three required inputs, Name, Text and the save-for group,
            // which are the three checks in ValidateWithErrorMessage.
            string asterix = "*";

            #region Form
            {
                // Each key is the English text itself, so the lookup key and the default wording
                // are the same string.
                string key = "Save dashboard";
                Text = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
            }
            #endregion

            #region Button
            {
                string key = "Save";
                radButtonSave.Text = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
            }
            #endregion

            #region RadLabel
            {
                string key = "Name";
                radLabel_Name.Text = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key) + asterix;
            }
            {
                string key = "Text";
                radLabel_Text.Text = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key) + asterix;
            }
            {
                string key = "Description";
                radLabel_Description.Text = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
            }
            #endregion

            #region RadGroupBox
            {
                string key = "Save dashboard for";
                radGroupBoxSaveFor.HeaderText = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key) + asterix;
            }
            #endregion

            #region RadRadioButton
            {
                string key = "Global";
                radRadioButtonForGlobal.Text = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
            }
            {
                string key = "User";
                radRadioButtonForUser.Text = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
            }
            {
                string key = "Station";
                radRadioButtonForStation.Text = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
            }
            {
                string key = "User and Station";
                radRadioButtonForUserAndStation.Text = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
            }
            #endregion
        }

        #region Component Designer generated code
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                // Called in finally so the base form and its controls are disposed even if
                // disposing components throws.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveDashboardForm));
            this.radTextBox_Name = new Telerik.WinControls.UI.RadTextBoxControl();
            this.radTextBox_Description = new Telerik.WinControls.UI.RadTextBoxControl();
            this.radButtonSave = new Telerik.WinControls.UI.RadButton();
            this.radLabel_Name = new Telerik.WinControls.UI.RadLabel();
            this.radGroupBoxSaveFor = new Telerik.WinControls.UI.RadGroupBox();
            this.radRadioButtonForUserAndStation = new Telerik.WinControls.UI.RadRadioButton();
            this.radRadioButtonForStation = new Telerik.WinControls.UI.RadRadioButton();
            this.radRadioButtonForUser = new Telerik.WinControls.UI.RadRadioButton();
            this.radRadioButtonForGlobal = new Telerik.WinControls.UI.RadRadioButton();
            this.radLabel_Text = new Telerik.WinControls.UI.RadLabel();
            this.radTextBox_Text = new Telerik.WinControls.UI.RadTextBoxControl();
            this.radLabel_Description = new Telerik.WinControls.UI.RadLabel();
            ((System.ComponentModel.ISupportInitialize)(this.radTextBox_Name)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radTextBox_Description)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radButtonSave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel_Name)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radGroupBoxSaveFor)).BeginInit();
            this.radGroupBoxSaveFor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radRadioButtonForUserAndStation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radRadioButtonForStation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radRadioButtonForUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radRadioButtonForGlobal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel_Text)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radTextBox_Text)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel_Description)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // radTextBox_Name
            // 
            resources.ApplyResources(this.radTextBox_Name, "radTextBox_Name");
            this.radTextBox_Name.Name = "radTextBox_Name";
    // 
    // radTextBox_Description
    // 
    this.radTextBox_Description.AcceptsReturn = true;
            resources.ApplyResources(this.radTextBox_Description, "radTextBox_Description");
            this.radTextBox_Description.Multiline = true;
            this.radTextBox_Description.Name = "radTextBox_Description";
    // 
    // radButtonSave
    // 
            resources.ApplyResources(this.radButtonSave, "radButtonSave");
            this.radButtonSave.Name = "radButtonSave";
            this.radButtonSave.Click += new System.EventHandler(this.radButtonSave_Click);
            // 
            // radLabel_Name
            // 
            resources.ApplyResources(this.radLabel_Name, "radLabel_Name");
            this.radLabel_Name.Name = "radLabel_Name";
            // 
            // radGroupBoxSaveFor
            // 
            this.radGroupBoxSaveFor.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.radGroupBoxSaveFor.Controls.Add(this.radRadioButtonForUserAndStation);
            this.radGroupBoxSaveFor.Controls.Add(this.radRadioButtonForStation);
            this.radGroupBoxSaveFor.Controls.Add(this.radRadioButtonForUser);
            this.radGroupBoxSaveFor.Controls.Add(this.radRadioButtonForGlobal);
            resources.ApplyResources(this.radGroupBoxSaveFor, "radGroupBoxSaveFor");
            this.radGroupBoxSaveFor.Name = "radGroupBoxSaveFor";
            // 
            // radRadioButtonForUserAndStation
            // 
            resources.ApplyResources(this.radRadioButtonForUserAndStation, "radRadioButtonForUserAndStation");
            this.radRadioButtonForUserAndStation.Name = "radRadioButtonForUserAndStation";
            // 
            // radRadioButtonForStation
            // 
            resources.ApplyResources(this.radRadioButtonForStation, "radRadioButtonForStation");
            this.radRadioButtonForStation.Name = "radRadioButtonForStation";
            // 
            // radRadioButtonForUser
            // 
            resources.ApplyResources(this.radRadioButtonForUser, "radRadioButtonForUser");
            this.radRadioButtonForUser.Name = "radRadioButtonForUser";
            // 
            // radRadioButtonForGlobal
            // 
            resources.ApplyResources(this.radRadioButtonForGlobal, "radRadioButtonForGlobal");
            this.radRadioButtonForGlobal.Name = "radRadioButtonForGlobal";
            // 
            // radLabel_Text
            // 
            resources.ApplyResources(this.radLabel_Text, "radLabel_Text");
            this.radLabel_Text.Name = "radLabel_Text";
            // 
            // radTextBox_Text
            // 
            resources.ApplyResources(this.radTextBox_Text, "radTextBox_Text");
            this.radTextBox_Text.Name = "radTextBox_Text";
            // 
            // radLabel_Description
            // 
            resources.ApplyResources(this.radLabel_Description, "radLabel_Description");
            this.radLabel_Description.Name = "radLabel_Description";
            // 
            // SaveDashboardForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.radLabel_Description);
            this.Controls.Add(this.radLabel_Text);
            this.Controls.Add(this.radTextBox_Text);
            this.Controls.Add(this.radGroupBoxSaveFor);
            this.Controls.Add(this.radLabel_Name);
            this.Controls.Add(this.radButtonSave);
            this.Controls.Add(this.radTextBox_Description);
            this.Controls.Add(this.radTextBox_Name);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SaveDashboardForm";
            this.ShowIcon = false;
            ((System.ComponentModel.ISupportInitialize)(this.radTextBox_Name)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radTextBox_Description)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radButtonSave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel_Name)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radGroupBoxSaveFor)).EndInit();
            this.radGroupBoxSaveFor.ResumeLayout(false);
            this.radGroupBoxSaveFor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radRadioButtonForUserAndStation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radRadioButtonForStation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radRadioButtonForUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radRadioButtonForGlobal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel_Text)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radTextBox_Text)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel_Description)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Returns the selected radio button for "Save For"
        /// </summary>
        private SaveForEnum GetSelectedFor()
        {
            // Checks run in a fixed order, Global, User, Station, UserAndStation; if more than one
            // button were checked, the first in this order wins.
            if (this.radRadioButtonForGlobal.IsChecked)
                return SaveForEnum.Global;

            if (this.radRadioButtonForUser.IsChecked)
                return SaveForEnum.User;

            if (this.radRadioButtonForStation.IsChecked)
                return SaveForEnum.Station;

            if (this.radRadioButtonForUserAndStation.IsChecked)
                return SaveForEnum.UserAndStation;

            // uh, oh! Validation failed
            return SaveForEnum.Undefined;
        }

        /// <summary>
        /// Examine the user and station field and determine the save for type. Used to set up radio buttons.
        /// </summary>
        private static SaveForEnum GetSaveForType(string user, string station)
        {
            // Inverse of the Station and UserOrGroup assignment in InsertNewDasboard. Example:
            // user "u1" and a null station give User; both null give Global.
            if (user == null)
                return station == null ? SaveForEnum.Global : SaveForEnum.Station;

            return station == null ? SaveForEnum.User : SaveForEnum.UserAndStation;
        }

        private void radButtonSave_Click(object sender, EventArgs e)
        {
            // m_SaveType is fixed by the constructor, so one form instance only ever inserts or
            // only ever updates.
            switch (this.m_SaveType)
            {
                case SaveType.Insert:
                    this.InsertNewDasboard();
                    break;
                case SaveType.Update:
                    this.UpdateExistingDashboard();
                    break;
            }
        }

        /// <summary>
        /// Inserts a new dashboard into the list.
        /// </summary>
        private void InsertNewDasboard()
        {
            // Validation shows its own message box, so a failed check just returns and leaves the
            // form open for correction.
            if (!ValidateWithErrorMessage())
                return;

            var selectedFor = GetSelectedFor();
            // One timestamp is used for both create and modify, so a new row starts with equal
            // values.
            var now = DateTime.Now;

            // Validation has already made sure Name and Text are not empty, so the null conversion
            // only matters for Description. Example: UserAndStation stores both m_StrStation and
            // m_StrUser, Station stores only the station, and Global stores null in both. New rows
            // are never the standard dashboard and always start at version "1.0".
            var dto = new Dto
            {
                Name = ConvertEmptyStringToNullPointer(this.radTextBox_Name.Text),
                IsStandard = false,
                IsDisabled = false,
                ForceLoad = false,
                Text = ConvertEmptyStringToNullPointer(this.radTextBox_Text.Text),
                Description = ConvertEmptyStringToNullPointer(this.radTextBox_Description.Text),
                Theme = null,
                Template = this.m_TemplateXml,
                Station = selectedFor == SaveForEnum.Station || selectedFor == SaveForEnum.UserAndStation ? this.m_StrStation : null,
                UserOrGroup = selectedFor == SaveForEnum.User || selectedFor == SaveForEnum.UserAndStation ? this.m_StrUser : null,
                DeviceType = null,
                Version = "1.0",
                CreateUser = this.m_StrUser,
                ModifyUser = this.m_StrUser,
                CreateTimeStamp = now,
                ModifyTimeStamp = now
            };

            try
            {
                // try to insert new row
                var database = new Database(this.m_Connection, dto);
                // When Insert returns false, no message is shown and the form stays open.
                if (database.Insert())
                    this.SaveSuccess();
            }
            catch (OleDbException e)
            {
                // Only OleDbException is caught here; any other exception from Database leaves
                // this handler.
                SaveError(e);
            }
        }

        private void SaveError(OleDbException e)
        {
            // English fallback texts, used when no localization provider is set.
            var failed = "Writing to database failed!";
            var errorHeader = "Saving Error";
            if (SaveDashboardFormLocalizationProvider.CurrentProvider != null)
            {
                var key = "Writing to database failed!";
                failed = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);

                key = "Saving Error";
                errorHeader = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
            }
            var errMessage = failed;
            // A non-null exception message replaces the localized failure text, so the database's
            // own wording is what the user sees; only the header stays localized.
            if(e.Message != null) errMessage = e.Message;
            RadMessageBox.Show(this, errMessage, errorHeader, MessageBoxButtons.OK, RadMessageIcon.Error);
        }

        /// <summary>
        /// Updates one existing dashboard database row
        /// </summary>
        private void UpdateExistingDashboard()
        {
            // valdate that all editable fields contain a value
            if (!ValidateWithErrorMessage())
                return;

            // Only Template, ModifyUser, Text, Description, IsStandard and ModifyTimeStamp change.
            // Name, scope, creator and CreateTimeStamp keep the loaded values, in line with the
            // disabled name box and save-for group.
            this.m_Dto.Template = this.m_TemplateXml;
            this.m_Dto.ModifyUser = this.m_StrUser;
            this.m_Dto.Text = ConvertEmptyStringToNullPointer(this.radTextBox_Text.Text);
            this.m_Dto.Description = ConvertEmptyStringToNullPointer(this.radTextBox_Description.Text);
            // it is not allowed to change the startup dashboard, 
            // if somebody changes the dashboard so that it is flagged as dirty we need to reset to "false"!
            this.m_Dto.IsStandard = false;  
            // CreateTimeStamp is left untouched, so after an update only the modify stamp moves
            // forward.
            var now = DateTime.Now;
            this.m_Dto.ModifyTimeStamp = now;

            // try update
            try
            {
                // m_Dto has already been changed above, so if Update fails or throws, the
                // in-memory Dto keeps the new values while the row may not.
                var db = new Database(this.m_Connection, this.m_Dto);
                if (db.Update())
                    this.SaveSuccess();
            }
            catch (OleDbException e)
            {
                SaveError(e);
            }
        }

        /// <summary>
        /// Returns true for success.
        /// If there are validation errors then a message box is opened for each try, with a detailed message text about the error.
        /// </summary>
        private bool ValidateWithErrorMessage()
        {
            // English defaults; each one is also the lookup key when a provider is set.
            var failed = "Name must contain a value";
            var selectATemplate = "Text must contain a value";
            var noSelection = "Nothing selected for \"Save dashboard for\"";
            var errorHeader = "Saving Error";
            if (SaveDashboardFormLocalizationProvider.CurrentProvider != null)
            {
                var key = "Name must contain a value";
                failed = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
                key = "Text must contain a value";
                selectATemplate = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
                key = "Nothing selected for \"Save dashboard for\"";
                noSelection = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
                key = "Saving Error";
                errorHeader = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
            }
            // success is set to true whenever a check fails, and the method returns its negation,
            // so true is returned only when all three checks pass.
            bool success = false;
            var sb = new StringBuilder();   // collects all errors during validation

            // Every failing check adds a line. Example: an empty name and no radio button give one
            // box with two lines, and the method returns false.
            if (string.IsNullOrEmpty(this.radTextBox_Name.Text))
            {
                success = true;
                sb.Append(failed).Append(Environment.NewLine);
            }

            if (string.IsNullOrEmpty(this.radTextBox_Text.Text))
            {
                success = true;
                sb.Append(selectATemplate).Append(Environment.NewLine);
            }

            if (GetSelectedFor() == SaveForEnum.Undefined)
            {
                success = true;
                sb.Append(noSelection).Append(Environment.NewLine);
            }

            // Errors are gathered first so the user sees one box listing all problems instead of
            // one box per problem.
            if (success)
                RadMessageBox.Show(this, sb.ToString(), errorHeader, MessageBoxButtons.OK, RadMessageIcon.Error);

            return !success;
        }

        /// <summary>
        /// Shows a success message and closes the form. To the outside the call looks ok, so the caller can assume the
        /// save was successful.
        /// </summary>
        private void SaveSuccess()
        {
            // English defaults used when no provider is set.
            var success = "Dashboard saved to database";
            var saveSuccess = "Saving Success";
            if (SaveDashboardFormLocalizationProvider.CurrentProvider != null)
            {
                var key = "Dashboard saved to database";
                success = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
                key = "Saving Success";
                saveSuccess = SaveDashboardFormLocalizationProvider.CurrentProvider.GetLocalizedString(key);
            }
            RadMessageBox.Show(this, success, saveSuccess, MessageBoxButtons.OK, RadMessageIcon.Info);
            // DialogResult is set before Close, so the caller's ShowDialog returns OK only after a
            // successful save.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// If the value is empty ("") the empty string is converted to a null pointer.
        /// </summary>
        private static string ConvertEmptyStringToNullPointer(string value)
        {
            // Only "" and null become null; a whitespace-only value such as " " is stored
            // unchanged.
            return string.IsNullOrEmpty(value) ? null : value;
        }

        #endregion
    }
}

/*
 * Defines plain property holders used by the info center: a selection field with its label and up
 * to two input controls, an export definition, a link action bound to a control, and a report
 * link. ControlTimer ties a Windows Forms timer to a control so that each tick asks that control
 * to bind the element named after the timer. Apart from constructor defaults and that tick wiring,
 * the classes carry no logic.
 */
using System;
using System.Collections.Generic;

namespace InfoCenter
{
    /// <summary>
    /// Unlike the other holders, only Visible, SaveValue and Properties get defaults here. The
    /// string fields and control references start as null, so code reading them has to allow for
    /// that.
    /// </summary>
    public class InfoCenterSelection
    {
        private string m_Name;
        private string m_Text;
        private string m_Type;
        private string m_Format;
        /// <summary>
        /// Properties is a key/value dictionary here, whereas InfoCenterExport and
        /// InfoCenterLinkAction keep Properties as a single string.
        /// </summary>
        private Dictionary<string, string> m_Properties;
        private bool m_Visible;
        private bool m_SaveValue;
        private string m_SQLPlaceholder;
        /// <summary>
        /// Values, label controls and controls come in numbered pairs (1 and 2), so one selection
        /// can carry two sets of them.
        /// </summary>
        private string m_PresetValue1;
        private string m_PresetValue2;
        private string m_InitValue1;
        private string m_InitValue2;
        private Telerik.WinControls.UI.RadLabel m_Label;
        private Telerik.WinControls.UI.RadLabel m_LabelControl1;
        private Telerik.WinControls.UI.RadLabel m_LabelControl2;
        private Telerik.WinControls.RadControl m_Control1;
        private Telerik.WinControls.RadControl m_Control2;

        public string Name { get { return m_Name; } set { this.m_Name = value; } }
        public string Text { get { return m_Text; } set { this.m_Text = value; } }
        public string Type { get { return m_Type; } set { this.m_Type = value; } }
        public string Format { get { return m_Format; } set { this.m_Format = value; } }
        public Dictionary<string, string> Properties { get { return m_Properties; } set { this.m_Properties = value; } }
        public bool Visible { get { return m_Visible; } set { this.m_Visible = value; } }
        public bool SaveValue { get { return m_SaveValue; } set { this.m_SaveValue = value; } }
        public string SQLPlaceholder { get { return m_SQLPlaceholder; } set { this.m_SQLPlaceholder = value; } }
        public string PresetValue1 { get { return m_PresetValue1; } set { this.m_PresetValue1 = value; } }
        public string PresetValue2 { get { return m_PresetValue2; } set { this.m_PresetValue2 = value; } }
        public string InitValue1 { get { return m_InitValue1; } set { this.m_InitValue1 = value; } }
        public string InitValue2 { get { return m_InitValue2; } set { this.m_InitValue2 = value; } }
        public Telerik.WinControls.UI.RadLabel Label { get { return m_Label; } set { this.m_Label = value; } }
        public Telerik.WinControls.UI.RadLabel LabelControl1 { get { return m_LabelControl1; } set { this.m_LabelControl1 = value; } }
        public Telerik.WinControls.UI.RadLabel LabelControl2 { get { return m_LabelControl2; } set { this.m_LabelControl2 = value; } }
        public Telerik.WinControls.RadControl Control1 { get { return m_Control1; } set { this.m_Control1 = value; } }
        public Telerik.WinControls.RadControl Control2 { get { return m_Control2; } set { this.m_Control2 = value; } }

        public InfoCenterSelection()
        {
            m_Visible = true;
            m_SaveValue = true;
            // The dictionary starts empty rather than null, so callers can add or look up keys
            // without a null check.
            m_Properties = new Dictionary<string, string>();
        }
    }


    /// <summary>
    /// Every string field starts as an empty string, so a field reads as null only if a caller
    /// assigns null to it.
    /// </summary>
    public class InfoCenterExport
    {
        private string m_Name;
        private string m_Text;
        /// <summary>
        /// The export string, row delimiter, header and footer are stored as raw text; nothing in
        /// this class combines or validates them.
        /// </summary>
        private string m_ExportString;
        private string m_RowDelimiter;
        private string m_ExportHeader;
        private string m_ExportFooter;
        private string m_Format;
        private string m_FileName;
        private string m_Properties;
        private string m_ScriptName;

        public string Name { get { return m_Name; } set { this.m_Name = value; } }
        public string Text { get { return m_Text; } set { this.m_Text = value; } }
        public string ExportString { get { return m_ExportString; } set { this.m_ExportString = value; } }
        public string RowDelimiter { get { return m_RowDelimiter; } set { this.m_RowDelimiter = value; } }
        public string ExportHeader { get { return m_ExportHeader; } set { this.m_ExportHeader = value; } }
        public string ExportFooter { get { return m_ExportFooter; } set { this.m_ExportFooter = value; } }
        public string Format { get { return m_Format; } set { this.m_Format = value; } }
        public string FileName { get { return m_FileName; } set { this.m_FileName = value; } }
        public string Properties { get { return m_Properties; } set { this.m_Properties = value; } }
        public string ScriptName { get { return m_ScriptName; } set { this.m_ScriptName = value; } }

        public InfoCenterExport()
        {
            m_Name = "";
            m_Text = "";
            m_ExportString = "";
            m_RowDelimiter = "";
            m_ExportHeader = "";
            m_ExportFooter = "";
            m_Format = "";
            m_FileName = "";
            m_Properties = "";
            m_ScriptName = "";
        }
    }


    /// <summary>
    /// All strings start empty, IsDefault starts false and Control starts null until an owning
    /// control is assigned.
    /// </summary>
    public class InfoCenterLinkAction
    {
        private string m_Name;
        private string m_Text;
        private string m_Type;
        private string m_Restriction;
        private string m_PanelID;
        private string m_Properties;
        private string m_RefValue;
        private string m_IMAFile;
        private string m_IMAScript;
        private bool m_IsDefault;
        /// <summary>
        /// Reference to an InfoCenterControlBase; it is null right after construction.
        /// </summary>
        private InfoCenterControlBase m_Control;

        public string Name { get { return m_Name; } set { this.m_Name = value; } }
        public string Text { get { return m_Text; } set { this.m_Text = value; } }
        public string Type { get { return m_Type; } set { this.m_Type = value; } }
        public string Restriction { get { return m_Restriction; } set { this.m_Restriction = value; } }
        public string PanelID { get { return m_PanelID; } set { this.m_PanelID = value; } }
        public string Properties { get { return m_Properties; } set { this.m_Properties = value; } }
        public string RefValue { get { return m_RefValue; } set { this.m_RefValue = value; } }
        public string IMAFile { get { return m_IMAFile; } set { this.m_IMAFile = value; } }
        public string IMAScript { get { return m_IMAScript; } set { this.m_IMAScript = value; } }
        public bool IsDefault { get { return m_IsDefault; } set { this.m_IsDefault = value; } }
        public InfoCenterControlBase Control { get { return m_Control; } set { this.m_Control = value; } }

        public InfoCenterLinkAction()
        {
            m_Name = "";
            m_Text = "";
            m_Type = "";
            m_Restriction = "";
            m_PanelID = "";
            m_Properties = "";
            m_RefValue = "";
            m_IMAFile = "";
            m_IMAScript = "";
            m_IsDefault = false;
            m_Control = null;
        }
    }


    /// <summary>
    /// Follows the same defaults as the link action: empty strings and IsDefault false.
    /// </summary>
    public class InfoCenterReportLink
    {
        private string m_Text;
        private string m_Restriction;
        private string m_Callback;
        private string m_RefValue;
        private string m_CBData;
        private bool m_IsDefault;

        public string Text { get { return m_Text; } set { this.m_Text = value; } }
        public string Restriction { get { return m_Restriction; } set { this.m_Restriction = value; } }
        public string Callback { get { return m_Callback; } set { this.m_Callback = value; } }
        public string RefValue { get { return m_RefValue; } set { this.m_RefValue = value; } }
        public string CBData { get { return m_CBData; } set { this.m_CBData = value; } }
        public bool IsDefault { get { return m_IsDefault; } set { this.m_IsDefault = value; } }

        public InfoCenterReportLink()
        {
            m_Text = "";
            m_Restriction = "";
            m_Callback = "";
            m_RefValue = "";
            m_CBData = "";
            m_IsDefault = false;
        }
    }


    /// <summary>
    /// A Windows Forms timer raises Tick on the UI thread's message loop, so bind_element runs on
    /// that thread. Construction does not start the timer: Enabled stays false until the owner sets
    /// Interval and starts it.
    /// </summary>
    public class ControlTimer : System.Windows.Forms.Timer
    {
        /// <summary>
        /// There is no setter, so after construction the timer stays tied to the one control it was
        /// given.
        /// </summary>
        private InfoCenterControlBase m_DataControl;
        private string m_Name;

        public string Name { get { return m_Name; } set { this.m_Name = value; } }
        public InfoCenterControlBase DataControl { get { return m_DataControl; } }

        /// <summary>
        /// dataControl is stored as given and is not checked for null here; a null value would
        /// surface only when a tick dereferences it.
        /// </summary>
        public ControlTimer(InfoCenterControlBase dataControl, string name)
        {
            // The flag turns true only after the name, control and Tick handler are all set. If
            // any of those steps throws, the finally block disposes the partly built timer before
            // the exception leaves the constructor.
            bool blnHandlersToBeDisposed = false;
            try
            { 
                Name = name;
                m_DataControl = dataControl;
                Tick += new System.EventHandler(OnElapsed);

                blnHandlersToBeDisposed = true;
            }
            finally
            {
                if (!blnHandlersToBeDisposed)
                {
                    this.Dispose(true);
                }
            }
        }

        /// <summary>
        /// One static handler serves every instance. The sender is the timer that ticked, so the
        /// cast recovers that timer's own control and Name. For example, a timer named 'Orders'
        /// calls bind_element("Orders") on its control at each interval.
        /// </summary>
        private static void OnElapsed(object source, EventArgs e)
        {
            ((ControlTimer)source).DataControl.bind_element(((ControlTimer)source).Name);
        }
    }
}

/*
 * Declares, without implementing, the surface a host offers to InfoCenterControlBase controls:
 * creating documents and windows, adding, finding, refreshing and removing controls and panels,
 * script and macro handling, global values, ini queries, licensing checks, logging and help. It
 * also declares iLinkControl, which the host exposes through a settable property. Every bool
 * crossing the interface is marked with MarshalAs U1, fixing a one-byte representation whenever
 * these members are marshaled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Telerik.WinControls.UI.Docking;

namespace InfoCenter
{
    public interface InfoCenterBase
    {
        /// <summary>
        /// The U1 attribute on this parameter follows the same one-byte bool layout used on every
        /// bool return, parameter and accessor below.
        /// </summary>
        ToolWindow add_new_document([MarshalAs(UnmanagedType.U1)] bool blFloating);
        /// <summary>
        /// Of the four overloads, only the one taking a DockWindow returns a control; the others
        /// place the control by window name, by position and size, or by neither.
        /// </summary>
        void add_data_control(string strType, string strTitle, InfoCenterControlBase dataControl, string strWindowName);
        void add_data_control(string strType, string strTitle, InfoCenterControlBase dataControl, Point pos, Size size);
        void add_data_control(String strType, String strTitle, InfoCenterControlBase dataControl);
        InfoCenterControlBase add_data_control(DockWindow window, string strType, string strActionID, InfoCenterControlBase LinkParent);
        [return: MarshalAs(UnmanagedType.U1)]
        bool is_window_existing(string strName);
        void remove_data_control(InfoCenterControlBase dataControl);
        void remove_data_control_from_panel(string strPanelName);
        InfoCenterControlBase query_data_control(string strPanelName);
        string query_hidden_action_text(string strName);
        string query_hidden_action_type(string strName);
        InfoCenterControlBase start_hidden_action(string strName, InfoCenterControlBase LinkParent);
        [return: MarshalAs(UnmanagedType.U1)]
        bool config_load_script(InfoCenterControlBase dataControl, string strScriptname, ref string strSQLScript, ref string strSQLConnection);
        string prepare_sqlscript(string strSQL);
        [return: MarshalAs(UnmanagedType.U1)]
        bool is_current_control(InfoCenterControlBase dataControl);
        void refresh_current_panel();
        void refresh_panel(string strName);
        void refresh_control(InfoCenterControlBase dataControl);
        void remove_panel(string strName);

        Control Owner { get; }

        bool Locked { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        bool is_refreshing { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        bool is_debug { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        bool is_closing { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        bool is_free_version { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        /// <summary>
        /// Any caller can both read and replace this value, so it is state shared through the host
        /// rather than owned by one control.
        /// </summary>
        iLinkControl m_currentLinkControl { get; set; }

        [return: MarshalAs(UnmanagedType.U1)]
        bool is_available(string strComponent);
        string do_macros(string strMacros);
        int execute_ima(string strIMA);
        int execute_ima_script(string strIMAScript);
        int execute_callback(string strCB, string strData);
        void set_gv(string strID, string strValue, [MarshalAs(UnmanagedType.U1)] bool blKeepCodePage);
        void set_gv(string strID, string strValue);
        string get_gv(string strID);
        int IniQueryValue(string strSection, string strKey, ref string strValue);
        /// <summary>
        /// Results come back through the ref strings while the int is returned; ulEntry is
        /// unsigned, so a negative index cannot be passed.
        /// </summary>
        int IniQueryEntry(string strSection, uint ulEntry, ref string strKey, ref string strValue);
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe bool IniValueIsTrue(string strSection, string strKey, bool* pbFound);

        [return: MarshalAs(UnmanagedType.U1)]
        bool IniValueIsTrue(string strSection, string strKey);

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsFeatureLicensed(string strFeatureCode);
        void SysLog(string strMsg, string strSource, int nError, int nType);
        Dictionary<string, string> resolve_properties(string strProperties);
        void OpenHelp(string strActionType, string strActionName);

    }

    public interface iLinkControl
    {
        /// <summary>
        /// Takes a field name and returns a string.
        /// </summary>
        string ParentLinkValue(string strFieldName);
    }
}

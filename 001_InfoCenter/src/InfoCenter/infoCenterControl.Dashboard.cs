/*
 * Hosts a native-hosted dashboard: query_control_wrapper creates one control per host window;
 * load_settings reads its connection, identity and cached panel layouts from the ini;
 * add_action_button builds the action bar; load_from_server completes each action from IC_Actions
 * and IC_SubActions. A button click goes through open_action to add_data_control, which builds the
 * panel (create_panel), configures it (configure_panel, configure_area), shows it in a dock window
 * (show_panel) and fills it. m_Windows ties each dock window to its panel, and m_CurrentPanel,
 * kept up to date by show_panel, window activation and release_window, is the target of the host's
 * fill, property and export calls. Host services such as ini access, macros and global variables
 * go through P/Invoke, each call building and destroying its own SCString buffer. Whole layouts
 * are saved as XML to a settings file on closing and as named dashboards in IC_Templates.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using CustomLocalization;
using InfoCenter.DatabaseClasses;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Docking;

namespace InfoCenter
{
    /// <summary>
    /// The dashboard the host drives through InfoCenterControl: an action bar on the left and a
    /// dock with one window per data panel. The panel most recently added or activated is the
    /// current panel, which the host's fill and output calls act on.
    /// </summary>
    public unsafe partial class infoCenterControl : UserControl, InfoCenterBase
    {
        /// <summary>
        /// One action: from add_action_button, completed by load_from_server (IC_Actions) with its
        /// panels (IC_SubActions).
        /// </summary>
        private class ICAction
        {
            /// <summary>
            /// The key the host gave; m_Actions stores the action under ID.ToUpper(), and the
            /// button's Name carries the ID unchanged, so open_action finds it again through the
            /// case-insensitive query_action.
            /// </summary>
            public string ID;
            /// <summary>
            /// The panel type passed to create_panel, such as "CHART:"; load_action_from_server
            /// replaces it with the server's ActionType when that is not empty, and an action found
            /// only through a link starts with "".
            /// </summary>
            public string Type;
            /// <summary>
            /// The button text from the host, replaced by the server's ButtonText when there is
            /// one; add_data_control uses it as the panel title when the definition has no Title.
            /// </summary>
            public string Text;
            /// <summary>
            /// Null until load_action_from_server finds the action's row; add_data_control counts
            /// the action as configured only when this is set or Panels has entries, and
            /// query_action keeps a loaded action only when this is set.
            /// </summary>
            public DatabaseClasses.IC_ACTIONS.Dto Dto;
            /// <summary>
            /// Starts empty, so Panels.Count can be read before any load; each successful
            /// load_action_from_server replaces the whole list, even when no IC_Actions row was
            /// found.
            /// </summary>
            public List<DatabaseClasses.IC_SUBACTIONS.Dto> Panels = new List<DatabaseClasses.IC_SUBACTIONS.Dto>();
            /// <summary>
            /// Set only for actions placed on the bar by add_action_button; actions loaded through
            /// query_action keep null, and load_action_from_server then skips the button update.
            /// </summary>
            public ICActionButton Button;
        }

        /// <summary>
        /// The native host stand-in (stubs/host/infrahost.h). Strings travel as UTF-8.
        /// </summary>
        private static class Host
        {
            /// <summary>
            /// Every import below comes from this one native library; none of them sets CharSet or
            /// CallingConvention, so the runtime's defaults apply to all of them.
            /// </summary>
            private const string Lib = "infrahost";

            /// <summary>
            /// Initializes a caller-owned SCString in place. Each wrapper below pairs it with
            /// SCStringDestroy in a finally, so the native buffer is released even when the call or
            /// the conversion throws.
            /// </summary>
            [DllImport(Lib)] public static extern SCString* SCStringConstruct(SCString* self);
            [DllImport(Lib)] public static extern void SCStringDestroy(SCString* self);
            /// <summary>
            /// The wrappers treat 0 as a found key and read the output buffer only then; any other
            /// result leaves the caller's string as it was.
            /// </summary>
            [DllImport(Lib)] public static extern int IniQueryValue(string section, string key, SCString* value);
            [DllImport(Lib)] public static extern int IniQueryEntry(string section, uint nEntry, SCString* key, SCString* value);
            /// <summary>
            /// The result is nonzero for a true value; *pFound is set by the host, and
            /// IniValueIsTrue turns it into a bool only when the caller asked for it.
            /// </summary>
            [DllImport(Lib)] public static extern int IniValueIsTrueChars(string section, string key, int* pFound);
            /// <summary>
            /// set_gv passes nKeepCodePage as exactly 0 or 1.
            /// </summary>
            [DllImport(Lib)] public static extern void GlbVarSet(string name, string value, int nKeepCodePage);
            [DllImport(Lib)] public static extern int GlbVarGet(string name, SCString* value);
            [DllImport(Lib)] public static extern int IsFeatureLicensed(string featureCode);
            [DllImport(Lib)] public static extern int IsAvailable(string component);
            /// <summary>
            /// do_macros ignores the returned code and reads whatever the host wrote into the
            /// result buffer.
            /// </summary>
            [DllImport(Lib)] public static extern int DoMacros(string text, SCString* result);
            [DllImport(Lib)] public static extern int ExecuteIma(string ima);
            [DllImport(Lib)] public static extern int ExecuteImaScript(string script);
            [DllImport(Lib)] public static extern int ExecuteCallback(string callback, string data);
            [DllImport(Lib)] public static extern void SysLog(string msg, string source, int nError, int nType);
            [DllImport(Lib)] public static extern void OpenHelp(string actionType, string actionName);

            /// <summary>
            /// Decodes nLength bytes from pszData as UTF-8, so nLength counts bytes, not
            /// characters: a buffer holding the bytes 48 69 with nLength 2 gives "Hi".
            /// </summary>
            public static string ToString(SCString* s)
            {
                // A buffer the host never filled has no data pointer and reads as "" instead of
                // failing on a null pointer.
                if (s->pszData == null)
                    return "";
                return new string(s->pszData, 0, s->nLength, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Passed as the source of every SysLog call in this class.
        /// </summary>
        private const string SysLogSource = "INFOCENTER";

        /// <summary>The wrapper of each host window, made once by query_control_wrapper.</summary>
        private static readonly Dictionary<IntPtr, IntPtr> c_Wrappers = new Dictionary<IntPtr, IntPtr>();
        /// <summary>Folder of the images named in add_action_button.</summary>
        private static string c_UIFolder = "";

        /// <summary>
        /// The unmanaged wrapper handed to the host; query_control_wrapper sets it once right after
        /// creating the control, and nothing here changes it later.
        /// </summary>
        private InfoCenterControlWrapper* m_pWrapper;
        private IntPtr m_hwndParent;
        /// <summary>
        /// The panel that the host's current-panel calls act on. show_panel, open_action and window
        /// activation set it; release_window clears it or moves it to the active window's panel.
        /// While it is null those calls return 0 or do nothing, except set_connection_string and
        /// set_window_title, which then apply to the dashboard itself.
        /// </summary>
        private InfoCenterControlBase m_CurrentPanel;
        /// <summary>
        /// Only ever grows and is shared by all action IDs, so suffixes are not counted per action:
        /// opening SALES twice gives SALES and SALES_1, and then opening STOCK twice gives STOCK
        /// and STOCK_2.
        /// </summary>
        private int m_nPanelCount;
        /// <summary>
        /// The only link between a dock window and the panel it hosts; entries are added by
        /// show_panel and removed only by release_window.
        /// </summary>
        private readonly Dictionary<DockWindow, InfoCenterControlBase> m_Windows = new Dictionary<DockWindow, InfoCenterControlBase>();
        /// <summary>
        /// Keyed by the upper-case action ID; holds the bar's actions and any action that
        /// query_action found on the server.
        /// </summary>
        private readonly Dictionary<string, ICAction> m_Actions = new Dictionary<string, ICAction>();
        /// <summary>
        /// Upper-case IDs that query_action could not load, so they are not queried again until
        /// reset clears the set.
        /// </summary>
        private readonly HashSet<string> m_MissingActions = new HashSet<string>();
        /// <summary>
        /// Keyed by the group name exactly as the host gave it, so lookups here are case-sensitive,
        /// unlike those of m_Actions.
        /// </summary>
        private readonly Dictionary<string, ICActionPage> m_GroupPages = new Dictionary<string, ICActionPage>();
        /// <summary>
        /// Panels that configure_panel gave a help action; create_context_menue adds the Help item
        /// only for these.
        /// </summary>
        private readonly HashSet<InfoCenterControlBase> m_HelpPanels = new HashSet<InfoCenterControlBase>();
        /// <summary>
        /// Only the timers that app_minimized itself stopped, so app_restored does not start timers
        /// that were already off.
        /// </summary>
        private readonly List<ControlTimer> m_PausedTimers = new List<ControlTimer>();
        /// <summary>
        /// Built once in the constructor and shown for every right click on the action bar.
        /// </summary>
        private RadContextMenu m_SettingsMenu;

        // The dashboard's own connection and identity, from the ini (section INFOCENTER).
        private string m_strConnectionString = "";
        /// <summary>
        /// The account and machine names are only defaults; load_settings replaces them with
        /// non-empty ini values, and they go into every action and dashboard query.
        /// </summary>
        private string m_strUser = Environment.UserName;
        private string m_strStation = Environment.MachineName;
        /// <summary>
        /// Empty unless the ini sets DeviceType; passed to the action queries.
        /// </summary>
        private string m_strDeviceType = "";
        /// <summary>
        /// Rebuilt by each load_settings from the ini's comma-separated UserGroups list.
        /// </summary>
        private readonly List<string> m_UserGroups = new List<string>();

        public infoCenterControl()
        {
            // The handlers below are wired after InitializeComponent because radDock1 and the
            // action pages are created there.
            InitializeComponent();

            radDock1.ActiveWindowChanged += radDock1_ActiveWindowChanged;
            radDock1.DockWindowClosed += radDock1_DockWindowClosed;

            m_SettingsMenu = create_settings_menue();
            // Right clicks on the page view and on the root page open the dashboard menu;
            // add_action_button wires the same handler to each group page it creates.
            radPageViewActions.MouseUp += actionBar_MouseUp;
            actionPageRoot.MouseUp += actionBar_MouseUp;
        }

        #region Host: window and state

        /// <summary>
        /// Returns the wrapper kept for the host window, creating the wrapper, its control slot and
        /// a new control on first use.
        /// </summary>
        public static InfoCenterControlWrapper* query_control_wrapper(IntPtr hwndParent)
        {
            IntPtr existing;
            // A second call for the same host window returns the existing wrapper and builds no
            // second control.
            if (c_Wrappers.TryGetValue(hwndParent, out existing))
                return (InfoCenterControlWrapper*)existing;

            // AllocHGlobal memory is not moved by the garbage collector, so the addresses stay
            // valid while the host holds them.
            var w = (InfoCenterControlWrapper*)Marshal.AllocHGlobal(sizeof(InfoCenterControlWrapper));
            var obj = (InfoCenterControlObj*)Marshal.AllocHGlobal(sizeof(InfoCenterControlObj));
            // The object slot is initialized before the control exists; reset_control_obj binds
            // the new control to it once m_pWrapper has been set.
            w->pControl = InfoCenterControl.init_control_obj(obj);
            w->hwndParent = hwndParent;
            // Starts at 0 for every new wrapper.
            w->nWidthHeightSet = 0;

            var control = new infoCenterControl();
            control.m_pWrapper = w;
            InfoCenterControl.reset_control_obj(obj, control);

            // Stored as IntPtr because pointer types cannot be generic type arguments; the value
            // is the same wrapper address returned below.
            c_Wrappers[hwndParent] = (IntPtr)w;
            return w;
        }

        /// <summary>
        /// Static, so the folder applies to the images of every dashboard; add_action_button
        /// resolves images when it adds a button, so the folder must be set before the buttons are
        /// added.
        /// </summary>
        public static void set_ui_folder(sbyte* pszFolder)
        {
            c_UIFolder = new string(pszFolder);
        }

        public void register_parent(IntPtr hwndParent)
        {
            m_hwndParent = hwndParent;
        }

        public void set_name(sbyte* pszText)
        {
            // query_settings_file names the default layout file after this Name, so set_name has
            // to come before load_settings and app_closing for the right file to be used.
            Name = new string(pszText);
        }

        /// <summary>
        /// Titles the current panel's window (and the panel); without a panel, the control itself.
        /// </summary>
        public void set_window_title(string strTitle)
        {
            var window = query_window(m_CurrentPanel);
            // Without a current panel, or with a panel that has no window of its own, the
            // control's own Text is set instead.
            if (window == null)
            {
                Text = strTitle;
                return;
            }

            window.Text = strTitle;
            // The panel keeps the title too, so a later show_panel or save gets the same text.
            m_CurrentPanel.Title = strTitle;
        }

        public bool Locked { get; set; }
        public bool is_refreshing { get; set; }
        public bool is_debug { get; set; }
        public bool is_closing { get; set; }
        public bool is_free_version { get; set; }
        public iLinkControl m_currentLinkControl { get; set; }

        public Control Owner
        {
            get { return this; }
        }

        /// <summary>
        /// While the host is minimized the panels' refresh timers stand still; app_restored starts
        /// the ones stopped here again.
        /// </summary>
        public void app_minimized()
        {
            // Goes through every registered panel (InfoCenterControlBase.Instances), not only the
            // windows of this dashboard.
            foreach (var panel in InfoCenterControlBase.Instances)
                foreach (var timer in panel.Timers.Values)
                    if (timer.Enabled)
                    {
                        timer.Stop();
                        // Only timers running at this moment are recorded, so a later restore
                        // starts nothing that was already stopped.
                        m_PausedTimers.Add(timer);
                    }
        }

        public void app_restored()
        {
            // A timer whose panel was disposed while minimized is skipped; the list is then
            // cleared, so a second app_restored does nothing.
            foreach (var timer in m_PausedTimers)
                if (!timer.DataControl.IsDisposed)
                    timer.Start();
            m_PausedTimers.Clear();
        }

        /// <summary>
        /// Marks the dashboard as closing (panels then keep their linked panels) and writes the
        /// cached panel layouts for the next load_settings.
        /// </summary>
        public void app_closing()
        {
            // Set before the panels save, so the panels can see during their saving that the
            // dashboard is closing.
            is_closing = true;
            try
            {
                // Each open panel first writes its current layout into the shared Settings cache,
                // so the file gets their latest state together with the cached layouts of panels
                // already closed.
                foreach (var panel in m_Windows.Values)
                    panel.save_local_settings();

                var xml = new XmlDocument();
                var controls = create_template_root(xml);
                foreach (var settings in InfoCenterControlBase.Settings.Values)
                    if (settings.DocumentElement != null)
                        controls.AppendChild(xml.ImportNode(settings.DocumentElement, true));

                string strFile = query_settings_file();
                // CreateDirectory does nothing for an existing folder; it is needed the first time
                // the default application-data path is used.
                Directory.CreateDirectory(Path.GetDirectoryName(strFile));
                xml.Save(strFile);
            }
            catch (Exception e)
            {
                // Any failure while saving is logged and does not stop the closing.
                SysLog(e.Message, SysLogSource, 1, 3);
            }
        }

        /// <summary>
        /// Closes every panel and forgets the action bar, so the host can build the dashboard anew.
        /// </summary>
        public void reset()
        {
            // Closing the windows first lets release_window dispose the panels and clear
            // m_CurrentPanel before the action data is dropped.
            close_all_windows();
            m_Actions.Clear();
            m_MissingActions.Clear();
            m_HelpPanels.Clear();
            foreach (var page in m_GroupPages.Values)
            {
                radPageViewActions.Pages.Remove(page);
                page.Dispose();
            }
            m_GroupPages.Clear();
            // Disposing a control removes it from its parent's Controls collection, so taking
            // index 0 each time empties the root page and the loop ends.
            while (actionPageRoot.Controls.Count > 0)
                actionPageRoot.Controls[0].Dispose();
            // The bar goes back to the root page, since every group page has just been removed.
            radPageViewActions.SelectedPage = actionPageRoot;
        }

        #endregion

        #region Host: configuration

        /// <summary>
        /// Reads the dashboard's connection and identity from the ini and caches the panel layouts
        /// saved by app_closing.
        /// </summary>
        public void load_settings()
        {
            // strValue is reset before each key because a missing key leaves it unchanged. A
            // ConnectionString key that is present but empty clears the connection, while an empty
            // User or Station keeps the defaults.
            string strValue = "";
            if (IniQueryValue("INFOCENTER", "ConnectionString", ref strValue) == 0)
                m_strConnectionString = strValue;
            strValue = "";
            if (IniQueryValue("INFOCENTER", "User", ref strValue) == 0 && strValue != "")
                m_strUser = strValue;
            strValue = "";
            if (IniQueryValue("INFOCENTER", "Station", ref strValue) == 0 && strValue != "")
                m_strStation = strValue;
            strValue = "";
            if (IniQueryValue("INFOCENTER", "DeviceType", ref strValue) == 0)
                m_strDeviceType = strValue;
            strValue = "";
            m_UserGroups.Clear();
            // Example: "Sales, ,Admin" gives the groups Sales and Admin; the blank entry is
            // dropped and the others are trimmed.
            if (IniQueryValue("INFOCENTER", "UserGroups", ref strValue) == 0)
                foreach (var group in strValue.Split(','))
                    if (group.Trim() != "")
                        m_UserGroups.Add(group.Trim());
            is_debug = IniValueIsTrue("INFOCENTER", "Debug");
            // The host's language id: "049" gives German texts, any other English.
            strValue = "";
            // The result is ignored, so a missing Language key passes "" to SetLaguage.
            IniQueryValue("INFOCENTER", "Language", ref strValue);
            Localizer.Localizer.SetLaguage(strValue);

            // The file path depends on the ini's SettingsFile and on Name (see
            // query_settings_file).
            string strFile = query_settings_file();
            if (!File.Exists(strFile))
                return;

            try
            {
                var xml = new XmlDocument();
                xml.Load(strFile);
                // Only caches the saved layouts; each panel reads its own layout later in
                // load_local_settings.
                InfoCenterControlBase.load_datacontrol_settings(xml.DocumentElement);
            }
            catch (Exception e)
            {
                SysLog(e.Message, SysLogSource, 1, 3);
            }
        }

        /// <summary>
        /// Loads the definition of every action on the bar from IC_Actions and its panels from
        /// IC_SubActions.
        /// </summary>
        public void load_from_server()
        {
            // Without a connection nothing is queried, and a single message is logged.
            if (string.IsNullOrEmpty(m_strConnectionString))
            {
                SysLog(infoCenterControlLocalizationProvider.CurrentProvider.GetLocalizedString(infoCenterControlStringId.NoConnectionInformation), SysLogSource, 1, 3);
                return;
            }

            // Stops at the first action whose load fails, so a server that cannot be reached is
            // logged once and not once per action; the list is a copy of the values taken before
            // the loop.
            foreach (var action in new List<ICAction>(m_Actions.Values))
                if (!load_action_from_server(action))
                    return;
        }

        /// <summary>
        /// Group "" puts the button on the first page; any other group gets a group button there
        /// and a page of its own with a back button.
        /// </summary>
        public void add_action_button(sbyte* pszGroup, sbyte* pszGroupImg, sbyte* pszText, sbyte* pszBtnImg, sbyte* pszActionType, sbyte* pszActionID)
        {
            string strGroup = new string(pszGroup);
            // Adding the same action ID twice replaces the map entry, but the first button stays
            // on the bar.
            string strText = new string(pszText);

            var action = new ICAction
            {
                ID = new string(pszActionID),
                Type = new string(pszActionType),
                Text = strText
            };
            // Upper-cased so that query_action, which upper-cases its argument, finds the action
            // whatever the case of the ID.
            m_Actions[action.ID.ToUpper()] = action;

            ICActionPage page = actionPageRoot;
            // An empty group skips TryGetValue and keeps the root page; for an unknown group
            // TryGetValue sets page to null, and the new page below takes its place.
            if (!string.IsNullOrEmpty(strGroup) && !m_GroupPages.TryGetValue(strGroup, out page))
            {
                page = new ICActionPage();
                page.Text = strGroup;
                page.PagePath = strGroup;
                page.MouseUp += actionBar_MouseUp;
                m_GroupPages.Add(strGroup, page);
                radPageViewActions.Pages.Add(page);

                // actionButton_Click checks IsBackButton first, so this button only returns to the
                // root page.
                var back = new ICActionButton();
                back.IsBackButton = true;
                back.Title = strGroup;
                back.Text = strGroup;
                back.Click += actionButton_Click;
                add_button(page, back);

                var groupButton = new ICActionButton();
                groupButton.IsGroupButton = true;
                groupButton.Name = strGroup;
                // actionButton_Click uses the group button's Title as the key into m_GroupPages,
                // so it must equal the group name exactly.
                groupButton.Title = strGroup;
                groupButton.Text = strGroup;
                // The group image is read only when the group's first button is added; pszGroupImg
                // of later calls for the same group is not used.
                groupButton.Image = load_image(new string(pszGroupImg));
                groupButton.Click += actionButton_Click;
                add_button(actionPageRoot, groupButton);
            }

            var button = new ICActionButton();
            // open_action receives this Name when the button is clicked, so it must be the action
            // ID.
            button.Name = action.ID;
            button.Title = strText;
            button.Text = strText;
            button.Image = load_image(new string(pszBtnImg));
            button.Click += actionButton_Click;
            add_button(page, button);
            action.Button = button;
        }

        #endregion

        #region Panels

        /// <summary>
        /// The panel class for a type string such as "CHART:" (or "CHART", as the panels save it).
        /// </summary>
        private InfoCenterControlBase create_panel(string strType)
        {
            // Only the part before the first colon counts, case-insensitively, so "chart:line"
            // gives a ChartControl.
            switch (panel_type(strType))
            {
                case "CHART": return new ChartControl(this);
                case "GRID": return new GridControl(this);
                case "PIVOT": return new PivotControl(this);
                case "GAUGE": return new GaugeControl(this);
                case "MAPS": return new MapsControl(this);
                case "PDF": return new PDFViewerControl(this);
                case "WEB": return new WebBrowserControl(this);
                case "TEXTEDITOR": return new TextEditorControl(this);
                case "PANEL": return new PanelControl(this);
                case "GANTT": return new GanttControl(this);
            }
            // An unknown type is logged and gives null; add_data_control then returns null, and
            // configure_panel skips that sub-action.
            SysLog("Unknown panel type '" + strType + "'", SysLogSource, 1, 3);
            return null;
        }

        private static string panel_type(string strType)
        {
            // Example: " chart:Line " becomes "CHART:LINE" and then "CHART"; null becomes "".
            strType = (strType ?? "").Trim().ToUpper();
            int nColon = strType.IndexOf(':');
            return nColon >= 0 ? strType.Substring(0, nColon) : strType;
        }

        /// <summary>
        /// Builds the panel of the type for the action, configures it from the action's definition
        /// when load_from_server found one, and shows it in window (a new one when null).
        /// </summary>
        public InfoCenterControlBase add_data_control(DockWindow window, string strType, string strActionID, InfoCenterControlBase LinkParent)
        {
            var panel = create_panel(strType);
            if (panel == null)
                return null;

            // The identity is set before the name, title and configuration, which all depend on
            // it.
            panel.InfoCenterActionID = strActionID;
            panel.InfoCenterActionType = panel_type(strType);
            panel.InfoCenterLinkParent = LinkParent;
            // Made unique among all registered panels, so the same action can be opened several
            // times.
            panel.Name = unique_panel_name(strActionID);
            panel.set_ConnectionString("", m_strConnectionString);

            // Only actions already known are used here; a missing definition is not fetched from
            // the server, and the panel is then shown without configuration.
            ICAction action = query_action(strActionID, false);
            // Title order: the action's button text, then the action ID; configure_panel may still
            // replace it with the definition's Title.
            panel.Title = action != null && !string.IsNullOrEmpty(action.Text) ? action.Text : strActionID;
            bool blConfigured = action != null && (action.Dto != null || action.Panels.Count > 0);

            try
            {
                // The saved filter values are loaded before the selection area is built with them.
                if (blConfigured)
                    configure_panel(panel, action);
                // Runs for unconfigured panels too, so a panel restores its saved layout even
                // without a definition.
                panel.load_local_settings();
                if (blConfigured)
                    panel.prepare_control();
            }
            catch (Exception e)
            {
                SysLog(e.Message, SysLogSource, 1, 3);
            }

            // The panel is shown even when configuration failed, because the exception above is
            // only logged.
            show_panel(window, panel.Title, panel, null, null);

            if (blConfigured)
            {
                try
                {
                    // Filling happens after show_panel, so the panel is already in its window and
                    // is the current panel while it loads its data.
                    panel.fill();
                }
                catch (Exception e)
                {
                    SysLog(e.Message, SysLogSource, 1, 3);
                }
            }
            return panel;
        }

        /// <summary>
        /// For panels built by other code: the panel is renamed when needed and, when a window with
        /// strWindowName is open, takes that window's place.
        /// </summary>
        public void add_data_control(string strType, string strTitle, InfoCenterControlBase dataControl, string strWindowName)
        {
            prepare_built_panel(strType, strTitle, dataControl);
            show_panel(null, strTitle, dataControl, null, strWindowName);
        }

        /// <summary>
        /// Opens the panel in a new floating window at the given position and size.
        /// </summary>
        public void add_data_control(string strType, string strTitle, InfoCenterControlBase dataControl, Point pos, Size size)
        {
            prepare_built_panel(strType, strTitle, dataControl);
            show_panel(null, strTitle, dataControl, new Rectangle(pos, size), null);
        }

        public void add_data_control(string strType, string strTitle, InfoCenterControlBase dataControl)
        {
            prepare_built_panel(strType, strTitle, dataControl);
            show_panel(null, strTitle, dataControl, null, null);
        }

        /// <summary>
        /// The window is empty and not in m_Windows until show_panel puts a panel into it;
        /// floating, it covers the dock's size at this control's top-left corner on screen.
        /// </summary>
        public ToolWindow add_new_document(bool blFloating)
        {
            var window = new ToolWindow();
            if (blFloating)
                radDock1.FloatWindow(window, new Rectangle(PointToScreen(Point.Empty), radDock1.Size));
            else
                radDock1.AddDocument(window);
            return window;
        }

        public bool is_window_existing(string strName)
        {
            return query_window(strName) != null;
        }

        public void remove_data_control(InfoCenterControlBase dataControl)
        {
            // A null panel or one without a window in this dashboard finds no window, and nothing
            // is removed.
            var window = query_window(dataControl);
            if (window == null)
                return;

            radDock1.RemoveWindow(window);
            // release_window returns early for a window it already released, so a close event for
            // the same window afterwards does nothing more.
            release_window(window);
        }

        public void remove_data_control_from_panel(string strPanelName)
        {
            remove_data_control(query_data_control(strPanelName));
        }

        public void remove_panel(string strName)
        {
            remove_data_control(query_data_control(strName));
        }

        /// <summary>
        /// A panel is found by its Name, which add_data_control makes unique from the action ID.
        /// </summary>
        public InfoCenterControlBase query_data_control(string strPanelName)
        {
            if (string.IsNullOrEmpty(strPanelName))
                return null;
            // Searches every registered panel, not only the ones in this dashboard's windows.
            return InfoCenterControlBase.query_datacontrol_by_name(strPanelName);
        }

        public bool is_current_control(InfoCenterControlBase dataControl)
        {
            return dataControl != null && dataControl == m_CurrentPanel;
        }

        public void refresh_current_panel()
        {
            refresh_control(m_CurrentPanel);
        }

        public void refresh_panel(string strName)
        {
            refresh_control(query_data_control(strName));
        }

        public void refresh_control(InfoCenterControlBase dataControl)
        {
            if (dataControl == null)
                return;

            // is_refreshing is true only while refresh_data runs; the finally clears it even when
            // the refresh throws.
            is_refreshing = true;
            try
            {
                dataControl.refresh_data();
            }
            catch (Exception e)
            {
                SysLog(e.Message, SysLogSource, 1, 3);
            }
            finally
            {
                is_refreshing = false;
            }
        }

        /// <summary>
        /// An action not on the bar is looked up on the server; a text means that it exists.
        /// </summary>
        public string query_hidden_action_text(string strName)
        {
            // Loads the action from the server if needed, so an unknown name costs one query and
            // is then remembered as missing.
            var action = query_action(strName, true);
            if (action == null)
                return "";
            // Text order: the server's ButtonText, its Title, the action's Text, then its ID; a
            // definition with none of them still gives a non-empty text.
            if (action.Dto != null && !string.IsNullOrEmpty(action.Dto.ButtonText))
                return action.Dto.ButtonText;
            if (action.Dto != null && !string.IsNullOrEmpty(action.Dto.Title))
                return action.Dto.Title;
            return string.IsNullOrEmpty(action.Text) ? action.ID : action.Text;
        }

        public string query_hidden_action_type(string strName)
        {
            var action = query_action(strName, true);
            return action == null ? "" : action.Type;
        }

        public InfoCenterControlBase start_hidden_action(string strName, InfoCenterControlBase LinkParent)
        {
            var action = query_action(strName, true);
            if (action == null)
                return null;
            // Opens a new window on each call, unlike open_action, which reuses an open window of
            // the same action.
            return add_data_control(null, action.Type, action.ID, LinkParent);
        }

        /// <summary>
        /// Nothing supplies named scripts here, so no script is ever found.
        /// </summary>
        public bool config_load_script(InfoCenterControlBase dataControl, string strScriptname, ref string strSQLScript, ref string strSQLConnection)
        {
            return false;
        }

        /// <summary>
        /// SQL takes the link values with their quotes doubled, then goes through the host's macro expansion before it
        /// runs.
        /// </summary>
        public string prepare_sqlscript(string strSQL)
        {
            if (string.IsNullOrEmpty(strSQL))
                return strSQL;
            // Quotes in link values are doubled for SQL literals: with NAME = O'Neil, "WHERE
            // n='%LINK:NAME%'" becomes "WHERE n='O''Neil'". do_macros then finds no placeholder
            // left, so no value is expanded twice.
            return do_macros(expand_links(strSQL, "''"));
        }

        /// <summary>
        /// %LINK:FIELD% is the field's value in the panel that the current link control is linked to.
        /// </summary>
        private string expand_links(string strText, string strQuote)
        {
            // The link control is read once per call; without one, every placeholder becomes "".
            // The field name runs to the next '%', so "%LINK:ID%" asks the parent for ID.
            iLinkControl link = m_currentLinkControl;
            return strText == null ? null : Regex.Replace(strText, "%LINK:([^%]+)%", m => link == null ? "" : link.ParentLinkValue(m.Groups[1].Value).Replace("'", strQuote));
        }

        /// <summary>
        /// One "Key=Value" per line; the value is everything after the first '='.
        /// </summary>
        public Dictionary<string, string> resolve_properties(string strProperties)
        {
            // Example: "Color=Red\nUrl=a=b\n=x\nbad" gives Color=Red and Url=a=b; "=x" has no key
            // and "bad" no '=', so both are skipped. A repeated key keeps its last value, and keys
            // keep their case, so a lookup such as "SQL" matches only that spelling.
            var properties = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(strProperties))
                return properties;

            foreach (var line in strProperties.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int nEqual = line.IndexOf('=');
                if (nEqual <= 0)
                    continue;
                properties[line.Substring(0, nEqual).Trim()] = line.Substring(nEqual + 1).Trim();
            }
            return properties;
        }

        #endregion

        #region Host: the current panel

        public void set_connection_string(sbyte* pszConnectionString)
        {
            string strConnection = new string(pszConnectionString);
            // Without a current panel this sets the dashboard's own connection, which later panels
            // and server loads use.
            if (m_CurrentPanel == null)
                m_strConnectionString = strConnection;
            else
                m_CurrentPanel.set_ConnectionString("", strConnection);
        }

        public void set_sqlcommand(sbyte* pszCommand)
        {
            if (m_CurrentPanel != null)
                m_CurrentPanel.set_SQLCommand("", new string(pszCommand));
        }

        public int fill()
        {
            // The same rule as the other current-panel calls: without a panel the host gets 0.
            if (m_CurrentPanel == null)
                return 0;
            return m_CurrentPanel.fill();
        }

        /// <summary>
        /// Chart series only; area and legend have no place in the chart panel and are not used.
        /// </summary>
        public int add_series(sbyte* pszSeries, sbyte* pszType, sbyte* pszCommand, sbyte* pszArea, sbyte* pszLegend)
        {
            // Any panel that is not a chart gets 0 back and no series.
            var chart = m_CurrentPanel as ChartControl;
            if (chart == null)
                return 0;
            // Only three of the five arguments are converted and passed on.
            return chart.add_series(new string(pszSeries), new string(pszType), new string(pszCommand));
        }

        public int set_series_property(sbyte* pszSeries, sbyte* pszKey, sbyte* pszValue)
        {
            if (m_CurrentPanel == null)
                return 0;
            return m_CurrentPanel.set_property(new string(pszSeries), new string(pszKey), new string(pszValue));
        }

        public int add_element(string strElementName, string strType)
        {
            if (m_CurrentPanel == null)
                return 0;
            return m_CurrentPanel.add_element(strElementName, strType);
        }

        public int set_property(sbyte* pszElementName, sbyte* pszKey, sbyte* pszValue)
        {
            if (m_CurrentPanel == null)
                return 0;
            return m_CurrentPanel.set_property(new string(pszElementName), new string(pszKey), new string(pszValue));
        }

        public int set_property(sbyte* pszKey, sbyte* pszValue)
        {
            if (m_CurrentPanel == null)
                return 0;
            return m_CurrentPanel.set_property(new string(pszKey), new string(pszValue));
        }

        public int bind_element(sbyte* pszElementName)
        {
            if (m_CurrentPanel == null)
                return 0;
            return m_CurrentPanel.bind_element(new string(pszElementName));
        }

        public void current_panel_print() { m_CurrentPanel?.Print(); }
        public void current_panel_export_pdf() { m_CurrentPanel?.ExportPDF(); }
        public void current_panel_export_xlsx() { m_CurrentPanel?.ExportXLSX(); }
        public void current_panel_export_xml() { m_CurrentPanel?.ExportXML(); }
        public void current_panel_export_csv() { m_CurrentPanel?.ExportCSV(); }
        public void current_panel_export_html() { m_CurrentPanel?.ExportHTML(); }
        public void current_panel_mail_doc() { m_CurrentPanel?.MailDoc(); }
        public void current_panel_create_doc() { m_CurrentPanel?.CreateDoc(); }
        public void current_panel_clipboard() { m_CurrentPanel?.Clipboard(); }
        public void current_panel_settings_save() { m_CurrentPanel?.SettingsSave(); }
        public void current_panel_settings_load() { m_CurrentPanel?.SettingsLoad(); }

        /// <summary>
        /// The current row of the current panel when it is a grid, else -1.
        /// </summary>
        public int grid_query_selected_row()
        {
            var grid = m_CurrentPanel as GridControl;
            // Also -1 when there is no current panel, since the cast of null gives null.
            return grid == null ? -1 : grid.grid_query_selected_row();
        }

        /// <summary>
        /// The current row of the grid panel named by the ID, else -1.
        /// </summary>
        public int grid_query_selected_row(sbyte* pszID)
        {
            var grid = query_data_control(new string(pszID)) as GridControl;
            return grid == null ? -1 : grid.grid_query_selected_row();
        }

        public int query_drag_source_row_index()
        {
            // CurrentDragSource is a panel name kept statically by the panels, so the source may
            // be in any dashboard; without a match the result is -1.
            var panel = query_data_control(InfoCenterControlBase.CurrentDragSource);
            return panel == null ? -1 : panel.CurrentDragRow;
        }

        public int query_drop_target_row_index()
        {
            var panel = query_data_control(InfoCenterControlBase.CurrentDropTarget);
            return panel == null ? -1 : panel.CurrentDropRow;
        }

        /// <summary>
        /// The type has no counterpart in the alert and is not used.
        /// </summary>
        public void ShowDesktopAlert(string strTitle, string strText, string strType)
        {
            var alert = new RadDesktopAlert();
            alert.CaptionText = strTitle;
            alert.ContentText = strText;
            alert.Show();
        }

        #endregion

        #region Host services (libinfrahost)

        public bool is_available(string strComponent)
        {
            // The host's int result becomes a bool: any nonzero value counts as available.
            return Host.IsAvailable(strComponent) != 0;
        }

        public bool IsFeatureLicensed(string strFeatureCode)
        {
            return Host.IsFeatureLicensed(strFeatureCode) != 0;
        }

        /// <summary>
        /// Link values are filled in here, the rest is the host's.
        /// </summary>
        public string do_macros(string strMacros)
        {
            // Links are expanded first with quotes left as they are; the host then sees only its
            // own macros.
            strMacros = expand_links(strMacros, "'");
            SCString result;
            // The SCString is a local on the stack, so its address stays fixed for the native
            // calls without pinning.
            Host.SCStringConstruct(&result);
            try
            {
                Host.DoMacros(strMacros, &result);
                // The return code of DoMacros is ignored; a result buffer the host left empty
                // gives "".
                return Host.ToString(&result);
            }
            finally
            {
                Host.SCStringDestroy(&result);
            }
        }

        public int execute_ima(string strIMA)
        {
            return Host.ExecuteIma(strIMA);
        }

        public int execute_ima_script(string strIMAScript)
        {
            return Host.ExecuteImaScript(strIMAScript);
        }

        public int execute_callback(string strCB, string strData)
        {
            return Host.ExecuteCallback(strCB, strData);
        }

        public void set_gv(string strID, string strValue, bool blKeepCodePage)
        {
            // The bool goes to the host as 1 or 0.
            Host.GlbVarSet(strID, strValue, blKeepCodePage ? 1 : 0);
        }

        public void set_gv(string strID, string strValue)
        {
            set_gv(strID, strValue, false);
        }

        public string get_gv(string strID)
        {
            SCString value;
            Host.SCStringConstruct(&value);
            try
            {
                // The return code is ignored; an unknown variable gives whatever the buffer holds,
                // "" when the host left it empty.
                Host.GlbVarGet(strID, &value);
                return Host.ToString(&value);
            }
            finally
            {
                Host.SCStringDestroy(&value);
            }
        }

        /// <summary>
        /// 0 when the key exists (strValue then holds its value); otherwise strValue stays as it is.
        /// </summary>
        public int IniQueryValue(string strSection, string strKey, ref string strValue)
        {
            SCString value;
            Host.SCStringConstruct(&value);
            try
            {
                // Example: a found key returns 0 and sets strValue; a missing key returns nonzero
                // and strValue keeps the value the caller passed in.
                int nResult = Host.IniQueryValue(strSection, strKey, &value);
                if (nResult == 0)
                    strValue = Host.ToString(&value);
                return nResult;
            }
            finally
            {
                Host.SCStringDestroy(&value);
            }
        }

        public int IniQueryEntry(string strSection, uint ulEntry, ref string strKey, ref string strValue)
        {
            SCString key, value;
            Host.SCStringConstruct(&key);
            Host.SCStringConstruct(&value);
            try
            {
                // Both strings are set together, and only on success; on failure key and value
                // keep their previous values.
                int nResult = Host.IniQueryEntry(strSection, ulEntry, &key, &value);
                if (nResult == 0)
                {
                    strKey = Host.ToString(&key);
                    strValue = Host.ToString(&value);
                }
                return nResult;
            }
            finally
            {
                Host.SCStringDestroy(&key);
                Host.SCStringDestroy(&value);
            }
        }

        public bool IniValueIsTrue(string strSection, string strKey, bool* pbFound)
        {
            int nFound = 0;
            bool blResult = Host.IniValueIsTrueChars(strSection, strKey, &nFound) != 0;
            // pbFound is optional; null skips the write, which is how the two-argument overload
            // calls it.
            if (pbFound != null)
                *pbFound = nFound != 0;
            return blResult;
        }

        public bool IniValueIsTrue(string strSection, string strKey)
        {
            return IniValueIsTrue(strSection, strKey, null);
        }

        public void SysLog(string strMsg, string strSource, int nError, int nType)
        {
            Host.SysLog(strMsg, strSource, nError, nType);
        }

        public void OpenHelp(string strActionType, string strActionName)
        {
            Host.OpenHelp(strActionType, strActionName);
        }

        #endregion

        #region Actions and their definitions

        private ICAction query_action(string strName, bool blLoad)
        {
            // Null or empty names are never looked up.
            if (string.IsNullOrEmpty(strName))
                return null;

            ICAction action;
            string strKey = strName.ToUpper();
            if (m_Actions.TryGetValue(strKey, out action))
                return action;
            // With blLoad false only known actions are returned. Known-missing names and an empty
            // connection return null without any query.
            if (!blLoad || m_MissingActions.Contains(strKey) || string.IsNullOrEmpty(m_strConnectionString))
                return null;

            // An action named only in a link is loaded once; one the server does not know is
            // remembered as missing.
            action = new ICAction { ID = strName, Type = "", Text = "" };
            // A load that fails and a load that finds no row both mark the name as missing until
            // reset clears the set.
            if (load_action_from_server(action) && action.Dto != null)
            {
                m_Actions[strKey] = action;
                return action;
            }
            m_MissingActions.Add(strKey);
            return null;
        }

        /// <summary>
        /// Reads the action's row and its panels; false when the server cannot be reached.
        /// </summary>
        private bool load_action_from_server(ICAction action)
        {
            int nTimeout;
            string strConnection = prepare_connection_string(m_strConnectionString, out nTimeout);
            // The groups as a quoted SQL list with doubled quotes: Sales and O'Brien give
            // 'Sales','O''Brien'; with no groups the result is ''. The list itself is passed as
            // well.
            string strGroupsOld = m_UserGroups.Count == 0 ? "''" : "'" + string.Join("','", m_UserGroups.ConvertAll(g => g.Replace("'", "''"))) + "'";

            try
            {
                // Each query gets its own connection.
                using (var connection = new OleDbConnection(strConnection))
                {
                    connection.Open();
                    var dto = DatabaseClasses.IC_ACTIONS.Database.GetInfocenterSelectResult(this, connection, nTimeout, action.ID, m_strStation, m_strUser, m_UserGroups, strGroupsOld, m_strDeviceType);
                    if (dto != null)
                    {
                        action.Dto = dto;
                        // Empty server values keep the host's type and text, so an action keeps
                        // what add_action_button gave it.
                        if (!string.IsNullOrEmpty(dto.ActionType))
                            action.Type = dto.ActionType;
                        if (!string.IsNullOrEmpty(dto.ButtonText))
                            action.Text = dto.ButtonText;
                        if (action.Button != null)
                        {
                            action.Button.Text = action.Text;
                            // The button title falls back to the text when the definition has no
                            // Title.
                            action.Button.Title = string.IsNullOrEmpty(dto.Title) ? action.Text : dto.Title;
                        }
                    }
                }

                using (var connection = new OleDbConnection(strConnection))
                {
                    connection.Open();
                    // The sub-action list is replaced even when no IC_Actions row was found.
                    action.Panels = DatabaseClasses.IC_SUBACTIONS.Database.GetInfocenterSelectResults(this, connection, nTimeout, action.ID, m_strStation, m_strUser, m_UserGroups, strGroupsOld, m_strDeviceType);
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception from opening a connection or from a query is logged and gives
                // false, with no retry.
                var provider = infoCenterControlLocalizationProvider.CurrentProvider;
                SysLog(provider.GetLocalizedString(infoCenterControlStringId.NoConnection_CheckConnectionInformation) + " " +
                       provider.GetLocalizedString(infoCenterControlStringId.ErrorInformation) + e.Message, SysLogSource, 1, 3);
                return false;
            }
        }

        /// <summary>
        /// The action's properties go to the panel. Its panels (IC_SubActions) become the child
        /// panels of a PanelControl, and the elements of any other panel. A child panel whose name
        /// is an action is configured from that action as well.
        /// </summary>
        private void configure_panel(InfoCenterControlBase panel, ICAction action)
        {
            if (action.Dto != null)
            {
                // The definition's Title wins over the title that add_data_control set.
                if (!string.IsNullOrEmpty(action.Dto.Title))
                    panel.Title = action.Dto.Title;
                if (!string.IsNullOrEmpty(action.Dto.HelpActionName))
                {
                    panel.set_HelpAction(action.Dto.HelpActionName, action.Dto.ActionType);
                    // Recorded so that the context menu offers Help for this panel.
                    m_HelpPanels.Add(panel);
                }
            }
            var actionProperties = resolve_properties(action.Dto?.Properties);
            // LINKCONTROL properties, matched case-insensitively on the prefix, are held back
            // until the sub-actions have been added.
            foreach (var property in actionProperties)
                if (!property.Key.ToUpper().StartsWith("LINKCONTROL"))
                    panel.set_property(property.Key, property.Value);

            var multiView = panel as PanelControl;
            foreach (var sub in action.Panels)
            {
                var properties = resolve_properties(sub.Properties);
                // A panel that is not a PanelControl takes its sub-actions as selection,
                // action-control, script or export areas, or else as its own elements.
                if (multiView == null)
                {
                    if (configure_area(panel, sub, properties))
                        continue;
                    // The sub-action's name becomes the element name, and its properties are set
                    // on that element.
                    panel.add_element(sub.Name, sub.SubActionType);
                    foreach (var property in properties)
                        panel.set_property(sub.Name, property.Key, property.Value);
                    continue;
                }

                // Inside a PanelControl each sub-action becomes a child panel of its type; an
                // unknown type is skipped.
                var child = create_panel(sub.SubActionType);
                if (child == null)
                    continue;
                child.InfoCenterActionID = sub.Name;
                child.InfoCenterActionType = panel_type(sub.SubActionType);
                child.Title = string.IsNullOrEmpty(sub.Title) ? sub.Name : sub.Title;
                // The child gets a unique name, just like a top-level panel.
                child.Name = unique_panel_name(sub.Name);
                child.set_ConnectionString("", m_strConnectionString);
                var childAction = query_action(sub.Name, true);
                // A child named after an action is configured from that action, loading it from
                // the server if needed; a sub-action naming its own action is not configured again
                // from it.
                if (childAction != null && childAction != action)
                    configure_panel(child, childAction);
                foreach (var property in properties)
                {
                    // Layout and links between the panels belong to the multi-view.
                    string strKey = property.Key.ToUpper();
                    if (strKey == "ORIENTATION" || strKey.StartsWith("LINKACTION") || strKey.StartsWith("LINKCONTROL"))
                        multiView.set_property(sub.Name, property.Key, property.Value);
                    else
                        child.set_property(property.Key, property.Value);
                }
                // The child is added only after its properties are set.
                multiView.AddDataControl(child);
            }

            // Action controls are linked once their sub-actions have added them.
            foreach (var property in actionProperties)
                if (property.Key.ToUpper().StartsWith("LINKCONTROL"))
                    panel.set_property(property.Key, property.Value);
        }

        /// <summary>
        /// A sub-action of type SELECTION is a filter of the panel's selection area (property TYPE, default
        /// STATICFILTER; the others are its selection properties); one of an action-control type is a control of its
        /// action area (properties GROUPBOX and SQL; the others are the control's own); CANDRAGSCRIPT, CANDROPSCRIPT and DROPSCRIPT give the panel's
        /// drag-and-drop scripts (property SQL); EXPORT is an export template (properties EXPORTSTRING,
        /// ROWDELIMITER, HEADER, FOOTER, FORMAT, FILENAME, SCRIPTNAME). Returns false for the panel's own elements.
        /// </summary>
        private bool configure_area(InfoCenterControlBase panel, DatabaseClasses.IC_SUBACTIONS.Dto sub, Dictionary<string, string> properties)
        {
            // The type compares case-insensitively; sub.Name is used as the name of the selection,
            // control, script or export.
            string strType = (sub.SubActionType ?? "").ToUpper();
            string strValue;
            if (strType == "SELECTION")
            {
                // Without a TYPE property the filter is a STATICFILTER.
                panel.add_selection(sub.Name, properties.TryGetValue("TYPE", out strValue) ? strValue : "STATICFILTER");
                foreach (var property in properties)
                    if (property.Key.ToUpper() != "TYPE")
                        panel.set_selection_property(sub.Name, property.Key, property.Value);
                return true;
            }
            if (strType == "INPUT" || strType == "DROPDOWN" || strType == "CHECKBOX" || strType == "RADIOBUTTON" || strType == "BUTTON")
            {
                string strGroupBox, strScript;
                properties.TryGetValue("GROUPBOX", out strGroupBox);
                properties.TryGetValue("SQL", out strScript);
                // The control's label falls back to the sub-action name; a missing GROUPBOX or SQL
                // becomes "", and the control uses the dashboard's connection.
                panel.add_Control(sub.Name, strType, string.IsNullOrEmpty(sub.Title) ? sub.Name : sub.Title, strGroupBox ?? "", m_strConnectionString, strScript ?? "");
                foreach (var property in properties)
                    if (property.Key.ToUpper() != "GROUPBOX" && property.Key.ToUpper() != "SQL")
                        panel.set_actioncontrol_property(sub.Name, property.Key, property.Value);
                return true;
            }
            // Missing keys give "", so every argument below is a string and never null.
            Func<string, string> get = strKey => properties.TryGetValue(strKey, out strValue) ? strValue : "";
            if (strType == "CANDRAGSCRIPT")
                panel.set_CanDragScript(sub.Name, m_strConnectionString, get("SQL"));
            else if (strType == "CANDROPSCRIPT")
                panel.set_CanDropScript(sub.Name, m_strConnectionString, get("SQL"));
            else if (strType == "DROPSCRIPT")
                panel.set_DropScript(sub.Name, m_strConnectionString, get("SQL"));
            else if (strType == "EXPORT")
                panel.add_export(sub.Name, string.IsNullOrEmpty(sub.Title) ? sub.Name : sub.Title, get("EXPORTSTRING"), get("ROWDELIMITER"), get("HEADER"),
                                 get("FOOTER"), get("FORMAT"), get("FILENAME"), sub.Properties, get("SCRIPTNAME"));
            else
                return false;
            // Only types not handled here fall through to the false above.
            return true;
        }

        private void open_action(string strActionID)
        {
            // An open window of the same action, with the ID compared case-insensitively, is
            // activated and made current instead of opening another one.
            foreach (var entry in m_Windows)
                if (string.Equals(entry.Value.InfoCenterActionID, strActionID, StringComparison.OrdinalIgnoreCase))
                {
                    radDock1.ActiveWindow = entry.Key;
                    m_CurrentPanel = entry.Value;
                    return;
                }

            // Only actions already known are opened; nothing is fetched from the server here.
            var action = query_action(strActionID, false);
            if (action != null)
                add_data_control(null, action.Type, action.ID, null);
        }

        #endregion

        #region Windows

        private void prepare_built_panel(string strType, string strTitle, InfoCenterControlBase dataControl)
        {
            // The title is always replaced, while a type already set is kept.
            dataControl.Title = strTitle;
            if (string.IsNullOrEmpty(dataControl.InfoCenterActionType))
                dataControl.InfoCenterActionType = panel_type(strType);
            // The panel is renamed when it has no name or when another registered panel already
            // has it: a second panel named SALES becomes, for example, SALES_3.
            if (string.IsNullOrEmpty(dataControl.Name) || query_data_control(dataControl.Name) != dataControl)
                dataControl.Name = unique_panel_name(dataControl.InfoCenterActionID);
        }

        /// <summary>
        /// Hosts the panel in window, or in a new window: a document, or floating at bounds.
        /// The panel becomes the current one. A window named strWindowName that is open already (the
        /// pivot's chart, made anew at each fill of the pivot) takes the panel in place of its old one,
        /// and the current panel stays.
        /// </summary>
        private void show_panel(DockWindow window, string strTitle, InfoCenterControlBase panel, Rectangle? bounds, string strWindowName)
        {
            // The named window is looked up only when no window was passed in.
            DockWindow named = window == null && !string.IsNullOrEmpty(strWindowName) ? query_window(strWindowName) : null;
            // The current panel is remembered before release_window can clear it.
            var current = m_CurrentPanel;
            if (named != null)
                release_window(window = named);

            bool blNew = window == null;
            if (blNew)
                window = new ToolWindow(strTitle);
            else
                window.Text = strTitle;
            // The window takes the panel's Name unless a window name is given, which is what the
            // query_window lookups by name rely on.
            window.Name = string.IsNullOrEmpty(strWindowName) ? panel.Name : strWindowName;

            panel.Dock = DockStyle.Fill;
            window.Controls.Add(panel);
            // The mapping is recorded before activation, so radDock1_ActiveWindowChanged can find
            // the panel.
            m_Windows[window] = panel;
            m_CurrentPanel = panel;
            attach_context_menue(panel);

            if (blNew)
            {
                if (bounds.HasValue)
                    radDock1.FloatWindow(window, bounds.Value);
                else
                    radDock1.AddDocument(window);
            }
            // Replacing a named window keeps the previous current panel if it is still alive, and
            // the named window is not activated.
            if (named != null && current != null && !current.IsDisposed)
            {
                m_CurrentPanel = current;
                return;
            }
            // Activation may set m_CurrentPanel through the event; the next line sets it
            // regardless.
            radDock1.ActiveWindow = window;
            m_CurrentPanel = panel;
        }

        private DockWindow query_window(string strName)
        {
            // Window names compare case-sensitively, and the first match wins.
            foreach (var window in m_Windows.Keys)
                if (window.Name == strName)
                    return window;
            return null;
        }

        private DockWindow query_window(InfoCenterControlBase panel)
        {
            if (panel == null)
                return null;
            foreach (var entry in m_Windows)
                if (entry.Value == panel)
                    return entry.Key;
            return null;
        }

        /// <summary>
        /// Forgets the window's panel and disposes it; disposing saves the panel's layout.
        /// </summary>
        private void release_window(DockWindow window)
        {
            InfoCenterControlBase panel;
            // A window that is not in m_Windows, or was already released, is ignored, so a second
            // release does nothing.
            if (!m_Windows.TryGetValue(window, out panel))
                return;

            m_Windows.Remove(window);
            m_HelpPanels.Remove(panel);
            if (m_CurrentPanel == panel)
            {
                m_CurrentPanel = null;
                // The current panel moves to the active window's panel, or stays null when the
                // active window has none.
                if (radDock1.ActiveWindow != null)
                    m_Windows.TryGetValue(radDock1.ActiveWindow, out m_CurrentPanel);
            }
            // The check keeps a panel that is already disposed from being disposed again.
            if (!panel.IsDisposed)
                panel.Dispose();
        }

        private void close_all_windows()
        {
            foreach (var window in new List<DockWindow>(m_Windows.Keys))
            {
                radDock1.RemoveWindow(window);
                release_window(window);
            }
        }

        private void radDock1_ActiveWindowChanged(object sender, DockWindowEventArgs e)
        {
            InfoCenterControlBase panel;
            // Windows without a panel of this dashboard leave the current panel as it is.
            if (e.DockWindow != null && m_Windows.TryGetValue(e.DockWindow, out panel))
                m_CurrentPanel = panel;
        }

        private void radDock1_DockWindowClosed(object sender, DockWindowEventArgs e)
        {
            // A window closed by the user is released just as remove_data_control would release
            // it.
            if (e.DockWindow != null)
                release_window(e.DockWindow);
        }

        private string unique_panel_name(string strActionID)
        {
            // Example: with SALES already taken and the counter at 2, the loop tries SALES_3 and
            // returns it when free; with no action ID the base name is Panel.
            string strBase = string.IsNullOrEmpty(strActionID) ? "Panel" : strActionID;
            string strName = strBase;
            while (query_data_control(strName) != null)
                strName = strBase + "_" + (++m_nPanelCount);
            return strName;
        }

        #endregion

        #region Action bar

        private static void add_button(ICActionPage page, ICActionButton button)
        {
            // Each new button goes to the front, so docking puts it below the earlier ones.
            page.Elements.Add(button);
            button.BringToFront();
        }

        private static Image load_image(string strImage)
        {
            if (string.IsNullOrEmpty(strImage))
                return null;
            // Relative names are resolved against the folder set by set_ui_folder.
            string strPath = Path.IsPathRooted(strImage) ? strImage : Path.Combine(c_UIFolder, strImage);
            try
            {
                // A missing or unreadable image gives null, and the button is shown without an
                // image.
                return File.Exists(strPath) ? Image.FromFile(strPath) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void actionButton_Click(object sender, EventArgs e)
        {
            var button = sender as ICActionButton;
            if (button == null)
                return;

            // Back buttons return to the root page, group buttons open their page, and all other
            // buttons open the action named by their Name.
            if (button.IsBackButton)
                radPageViewActions.SelectedPage = actionPageRoot;
            else if (button.IsGroupButton)
                radPageViewActions.SelectedPage = m_GroupPages[button.Title];
            else
                open_action(button.Name);
        }

        #endregion

        #region Context menus

        private void attach_context_menue(InfoCenterControlBase panel)
        {
            // Both the panel and its inner data control are wired because mouse events go to the
            // control under the cursor and do not reach its parent.
            panel.MouseUp += panel_MouseUp;
            // The pivot grid brings its own context menu.
            if (panel.DataControl != null && !(panel is PivotControl))
                panel.DataControl.MouseUp += panel_MouseUp;
        }

        private void panel_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;

            Control control = sender as Control;
            // Walks up from the clicked control to the panel, so one handler serves the panel and
            // all of its inner controls.
            while (control != null && !(control is InfoCenterControlBase))
                control = control.Parent;
            if (control == null)
                return;

            // The menu is built anew on every right click, so it shows the panel's current link
            // actions and exports; it opens at the click point relative to the clicked control.
            create_context_menue((InfoCenterControlBase)control).Show((Control)sender, e.Location);
        }

        /// <summary>
        /// The panel's menu: its link actions, output, settings, refresh and help, each item
        /// calling the panel's own handler; the panel then adds its part (modify_context_menue).
        /// </summary>
        private RadContextMenu create_context_menue(InfoCenterControlBase panel)
        {
            var texts = infoCenterControlLocalizationProvider.CurrentProvider;
            var menu = new RadContextMenu();

            foreach (var link in panel.LinkActions)
            {
                // A link is shown when either restriction is empty or both are equal: with
                // restriction A, a link restricted to B is hidden and one without a restriction is
                // shown.
                if (!string.IsNullOrEmpty(link.Value.Restriction) && !string.IsNullOrEmpty(panel.LinkRestriction) && link.Value.Restriction != panel.LinkRestriction)
                    continue;
                var item = menu_item(link.Value.Text, panel, "menuLinkAction");
                // The item's Name carries the link's key.
                item.Name = link.Key;
                menu.Items.Add(item);
            }
            if (menu.Items.Count > 0)
                menu.Items.Add(new RadMenuSeparatorItem());

            menu.Items.Add(menu_item(texts.GetLocalizedString(infoCenterControlStringId.Print), panel, "menuPrint"));
            menu.Items.Add(menu_item(texts.GetLocalizedString(infoCenterControlStringId.Clipboard), panel, "menuClipboard"));
            menu.Items.Add(menu_item(texts.GetLocalizedString(infoCenterControlStringId.ButtonCreateDoc), panel, "menuCreateDoc"));

            var send = new RadMenuItem(pivot_text("&Send..."));
            send.Items.Add(menu_item(pivot_text("&HTML..."), panel, "menuMailDoc"));
            send.Items.Add(menu_item(pivot_text("&PDF..."), panel, "menuMailDocAttached"));
            menu.Items.Add(send);

            var export = new RadMenuItem(pivot_text("Ex&port"));
            export.Items.Add(menu_item(pivot_text("&PDF..."), panel, "menuExportPDF"));
            export.Items.Add(menu_item(pivot_text("Excel (&xlsx)..."), panel, "menuExportXLSX"));
            export.Items.Add(menu_item(pivot_text("&Excel (x&ml)..."), panel, "menuExportXML"));
            export.Items.Add(menu_item(pivot_text("Excel (&csv)..."), panel, "menuExportCSV"));
            export.Items.Add(menu_item(pivot_text("&HTML..."), panel, "menuExportHTML"));
            export.Items.Add(menu_item("Excel", panel, "menuOpenXLSX"));
            foreach (var item in panel.Exports.Values)
            {
                var exportItem = menu_item(item.Text, panel, "menuExportInd");
                exportItem.Name = item.Name;
                export.Items.Add(exportItem);
            }
            menu.Items.Add(export);

            var settings = new RadMenuItem(pivot_text("Se&ttings"));
            settings.Items.Add(menu_item(pivot_text("&save..."), panel, "menuSettingsSave"));
            settings.Items.Add(menu_item(pivot_text("&load..."), panel, "menuSettingsLoad"));
            menu.Items.Add(settings);

            menu.Items.Add(new RadMenuSeparatorItem());
            menu.Items.Add(menu_item(pivot_text("&Refresh data"), panel, "menuRefreshData"));
            if (m_HelpPanels.Contains(panel))
                menu.Items.Add(menu_item("Help", panel, "menuLoadHelp"));

            // The panel receives the menu by reference and may add to it or replace it.
            panel.modify_context_menue(ref menu);
            return menu;
        }

        /// <summary>
        /// The menu texts of the pivot grid's table; without a translation the key itself.
        /// </summary>
        private static string pivot_text(string strKey)
        {
            // PivotGridLocalizationProvider is used as a source of translated menu texts.
            string strText = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString(strKey);
            return string.IsNullOrEmpty(strText) ? strKey : strText;
        }

        /// <summary>
        /// The handlers are the panel's own (protected in InfoCenterControlBase), bound by name.
        /// </summary>
        private static RadMenuItem menu_item(string strText, InfoCenterControlBase panel, string strHandler)
        {
            var item = new RadMenuItem(strText);
            // Binds by method name to the panel instance; CreateDelegate throws when the panel has
            // no method of that name matching EventHandler.
            item.Click += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), panel, strHandler);
            return item;
        }

        #endregion

        #region Dashboards (IC_Templates)

        private RadContextMenu create_settings_menue()
        {
            var texts = SettingsContextMenueLocalizationProvider.CurrentProvider;
            var menu = new RadContextMenu();

            var dashboard = new RadMenuItem(texts.GetLocalizedString(SettingsContextMenueStringId.Dashboard));
            // Only Load, New and Update get handlers; the Save item just holds its two sub-items.
            var load = new RadMenuItem(texts.GetLocalizedString(SettingsContextMenueStringId.LoadDashboard));
            load.Click += menuLoadDashboard;
            var save = new RadMenuItem(texts.GetLocalizedString(SettingsContextMenueStringId.SaveDashboard));
            var saveNew = new RadMenuItem(texts.GetLocalizedString(SettingsContextMenueStringId.SaveNewDashboard));
            saveNew.Click += menuSaveNewDashboard;
            var saveUpdate = new RadMenuItem(texts.GetLocalizedString(SettingsContextMenueStringId.SaveUpdateDashboard));
            saveUpdate.Click += menuSaveUpdateDashboard;

            save.Items.Add(saveNew);
            save.Items.Add(saveUpdate);
            dashboard.Items.Add(load);
            dashboard.Items.Add(save);
            menu.Items.Add(dashboard);
            return menu;
        }

        private void actionBar_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                m_SettingsMenu.Show((Control)sender, e.Location);
        }

        private void menuLoadDashboard(object sender, EventArgs e)
        {
            // Nothing is loaded when the user cancels the selection or the dashboard row is not
            // found.
            var dto = select_dashboard();
            if (dto != null)
                load_template(dto.Template);
        }

        private void menuSaveNewDashboard(object sender, EventArgs e)
        {
            // The dialog works on an open connection; it and the form are disposed when the dialog
            // closes.
            using (var connection = open_dashboard_connection())
            using (var form = new SaveDashboardForm(connection, query_template(), m_strUser, m_strStation))
                form.ShowDialog(this);
        }

        private void menuSaveUpdateDashboard(object sender, EventArgs e)
        {
            // Updating first asks which saved dashboard to replace, and a cancel stops there.
            var dto = select_dashboard();
            if (dto == null)
                return;
            using (var connection = open_dashboard_connection())
            using (var form = new SaveDashboardForm(connection, query_template(), m_strUser, m_strStation, dto))
                form.ShowDialog(this);
        }

        private OleDbConnection open_dashboard_connection()
        {
            int nTimeout;
            // The command timeout from the connection string is discarded here; the caller owns
            // and disposes the open connection.
            var connection = new OleDbConnection(prepare_connection_string(m_strConnectionString, out nTimeout));
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Lets the user choose a saved dashboard and reads its row; null when none was chosen.
        /// </summary>
        private DatabaseClasses.IC_TEMPLATES.Dto select_dashboard()
        {
            using (var connection = open_dashboard_connection())
            {
                SelectSavedDashboardForm.SelectedElement element;
                // The connection stays open while the dialog is shown and for the following row
                // query.
                using (var form = new SelectSavedDashboardForm(connection, connection.ConnectionString, m_strUser, m_strStation))
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                        return null;
                    element = form.SelectedElementValues;
                }
                // The chosen name, user or group and station identify the row.
                return query_dashboard(connection, element.Name, element.UserOrGroup, element.Station);
            }
        }

        private static DatabaseClasses.IC_TEMPLATES.Dto query_dashboard(DbConnection connection, string strName, string strUserOrGroup, string strStation)
        {
            var command = connection.CreateCommand();
            // OleDb parameters are positional, so they must be added in the order of the ? marks.
            var sql = new StringBuilder("SELECT [Name],[IsStandard],[IsDisabled],[ForceLoad],[Text],[Description],[Theme],[Template],[Station],[UserOrGroup],[DeviceType],[Version],[CreateUser],[ModifyUser],[CreateTimeStamp],[ModifyTimeStamp] FROM [dbo].[IC_Templates] WHERE [Name] = ?");
            command.Parameters.Add(new OleDbParameter("Name", strName));
            // A null user or group is matched with IS NULL, since = NULL matches no row in SQL: a
            // dashboard without user and station gives "WHERE [Name] = ? AND [UserOrGroup] IS NULL
            // AND [Station] IS NULL".
            sql.Append(strUserOrGroup == null ? " AND [UserOrGroup] IS NULL" : " AND [UserOrGroup] = ?");
            if (strUserOrGroup != null)
                command.Parameters.Add(new OleDbParameter("UserOrGroup", strUserOrGroup));
            sql.Append(strStation == null ? " AND [Station] IS NULL" : " AND [Station] = ?");
            if (strStation != null)
                command.Parameters.Add(new OleDbParameter("Station", strStation));
            command.CommandText = sql.ToString();

            using (var reader = command.ExecuteReader())
            {
                // Only the first matching row is read; no row gives null.
                if (!reader.Read())
                    return null;
                return new DatabaseClasses.IC_TEMPLATES.Dto
                {
                    Name = DatabaseBase.GetOopValue<string>(reader["Name"]),
                    IsStandard = Convert.ToBoolean(reader["IsStandard"]),
                    IsDisabled = Convert.ToBoolean(reader["IsDisabled"]),
                    ForceLoad = Convert.ToBoolean(reader["ForceLoad"]),
                    Text = DatabaseBase.GetOopValue<string>(reader["Text"]),
                    Description = DatabaseBase.GetOopValue<string>(reader["Description"]),
                    Theme = DatabaseBase.GetOopValue<string>(reader["Theme"]),
                    Template = DatabaseBase.GetOopValue<string>(reader["Template"]),
                    Station = DatabaseBase.GetOopValue<string>(reader["Station"]),
                    UserOrGroup = DatabaseBase.GetOopValue<string>(reader["UserOrGroup"]),
                    DeviceType = DatabaseBase.GetOopValue<string>(reader["DeviceType"]),
                    Version = DatabaseBase.GetOopValue<string>(reader["Version"]),
                    CreateUser = DatabaseBase.GetOopValue<string>(reader["CreateUser"]),
                    ModifyUser = DatabaseBase.GetOopValue<string>(reader["ModifyUser"]),
                    CreateTimeStamp = DatabaseBase.GetOopValue(reader["CreateTimeStamp"]) as ValueType,
                    ModifyTimeStamp = DatabaseBase.GetOopValue(reader["ModifyTimeStamp"]) as ValueType
                };
            }
        }

        private static XmlElement create_template_root(XmlDocument xml)
        {
            // Builds <InfoCenter><DataControls/></InfoCenter> and returns the inner element, which
            // both app_closing and query_template fill.
            var root = xml.CreateElement("InfoCenter");
            xml.AppendChild(root);
            var controls = xml.CreateElement("DataControls");
            root.AppendChild(controls);
            return controls;
        }

        /// <summary>
        /// The open layout: one DataControl per window, as each panel saves itself.
        /// </summary>
        private string query_template()
        {
            var xml = new XmlDocument();
            var controls = create_template_root(xml);
            // Only the panels in this dashboard's windows are saved, each into its own DataControl
            // element.
            foreach (var panel in m_Windows.Values)
            {
                var node = xml.CreateElement("DataControl");
                controls.AppendChild(node);
                panel.save_settings(node);
            }
            return xml.OuterXml;
        }

        /// <summary>
        /// Replaces the open panels by the template's: their layouts are cached first, then each
        /// panel of an action is opened. Panels made by other panels ("[...]" IDs) come back with them.
        /// </summary>
        private void load_template(string strTemplate)
        {
            if (string.IsNullOrEmpty(strTemplate))
                return;

            var xml = new XmlDocument();
            xml.LoadXml(strTemplate);
            // The windows are closed before the template's layouts are cached, because disposing a
            // panel saves its layout and would otherwise overwrite the template's.
            close_all_windows();
            InfoCenterControlBase.load_datacontrol_settings(xml.DocumentElement);

            foreach (XmlElement node in xml.DocumentElement.SelectNodes("./DataControls/DataControl"))
            {
                string strActionID = node.GetAttribute("InfoCenterActionID");
                // Entries without an action ID, or with an ID starting with "[", are skipped.
                if (string.IsNullOrEmpty(strActionID) || strActionID.StartsWith("["))
                    continue;
                // Each entry opens a new window through add_data_control with the saved type, and
                // its panel reads its cached layout there.
                add_data_control(null, node.GetAttribute("InfoCenterActionType"), strActionID, null);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Like the panels' connection: "Command Timeout=n" is cut out and returned, SQLOLEDB is the
        /// default provider.
        /// </summary>
        private static string prepare_connection_string(string strConnection, out int nTimeout)
        {
            // -1 means no timeout was given; a value that does not parse leaves 0, since TryParse
            // sets 0 on failure.
            nTimeout = -1;
            var parts = new List<string>();
            foreach (var part in (strConnection ?? "").Split(';'))
            {
                int nEqual = part.IndexOf('=');
                // The key compares case-insensitively after trimming, so " command timeout = 30"
                // also matches.
                if (nEqual > 0 && part.Substring(0, nEqual).Trim().ToUpper() == "COMMAND TIMEOUT")
                {
                    int.TryParse(part.Substring(nEqual + 1).Trim(), out nTimeout);
                    continue;
                }
                // Empty parts, such as the one after a trailing ';', are dropped.
                if (part.Trim() != "")
                    parts.Add(part);
            }

            string strResult = string.Join(";", parts);
            // Example: "Data Source=x;Command Timeout=30;" gives "Provider=SQLOLEDB;Data Source=x"
            // and a timeout of 30; the provider check is a case-insensitive substring test.
            if (!strResult.ToUpper().Contains("PROVIDER="))
                strResult = "Provider=SQLOLEDB;" + strResult;
            return strResult;
        }

        private string query_settings_file()
        {
            string strFile = "";
            // A non-empty SettingsFile in the ini overrides the default path.
            if (IniQueryValue("INFOCENTER", "SettingsFile", ref strFile) == 0 && strFile != "")
                return strFile;
            // The default is a file named after the control's Name, or InfoCenter when it has
            // none, in a fixed folder under the user's application data.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "infra.NET", "InfoCenter",
                                (string.IsNullOrEmpty(Name) ? "InfoCenter" : Name) + ".xml");
        }

        #endregion
    }
}

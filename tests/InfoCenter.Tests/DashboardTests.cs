/*
 * Tests of the dashboard control. The Dash helpers seed action rows, read private fields by
 * reflection, collect the host log lines written during one call, flatten a panel's context menu
 * and reach the settings menu. DashboardTests drives the control through its exported calls and
 * through clicks. It covers loading the action bar from the server and opening an action's panels,
 * the controls that sub-actions add, and saving and opening layouts through dialogs answered by a
 * timer. It also covers the panel class chosen for each type prefix, the routing of fill, row and
 * output calls, the panel menu, and the settings kept at closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using InfoCenter;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Xunit;

namespace InfoCenter.Tests
{
    /// <summary>The dashboard's own rows (names "Dash...") and what its tests reach inside it.</summary>
    public static class Dash
    {
        /// <summary>
        /// Deletes the action and its sub-actions first, so a rerun inserts exactly one action row
        /// and leaves no sub-actions from before. Omitted properties and help name are passed as
        /// null.
        /// </summary>
        public static void Action(string strName, string strType, string strText, string strProperties = null, string strHelp = null)
        {
            Db.Exec("DELETE FROM [IC_Actions] WHERE [Name] = ?", strName);
            Db.Exec("DELETE FROM [IC_SubActions] WHERE [ActionName] = ?", strName);
            Db.Exec("INSERT INTO [IC_Actions] ([Name],[ActionType],[ButtonText],[Properties],[HelpActionName]) VALUES (?,?,?,?,?)", strName, strType, strText, strProperties, strHelp);
        }

        /// <summary>
        /// GetField with NonPublic does not find private fields declared on a base class. A caller
        /// passes type to name the declaring class, as done for m_DropScript on
        /// InfoCenterControlBase. An unknown name throws NullReferenceException.
        /// </summary>
        public static T Field<T>(object o, string strName, Type type = null) =>
            (T)(type ?? o.GetType()).GetField(strName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        /// <summary>The lines the host stand-in logged while the action ran.</summary>
        public static string[] HostLog(Action action)
        {
            // Only infrahost.log next to the test assembly is read here. The length before the
            // action is the offset where the new lines start; it is 0 if the file does not exist
            // yet.
            string strLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "infrahost.log");
            long nStart = File.Exists(strLog) ? new FileInfo(strLog).Length : 0;
            action();
            using (var stream = new FileStream(strLog, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(nStart, SeekOrigin.Begin);
                // Splitting on '\n' keeps any '\r' and leaves an empty last entry, so callers that
                // match whole lines must match them exactly.
                return new StreamReader(stream).ReadToEnd().Split('\n');
            }
        }

        /// <summary>The panel's context menu as a right click opens it.</summary>
        public static List<RadMenuItem> Menu(Dashboard d, InfoCenterControlBase panel)
        {
            // Calls the control's private create_context_menue with the panel, the same way a
            // right click builds the menu.
            var menu = (RadContextMenu)typeof(infoCenterControl).GetMethod("create_context_menue", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(d.Control, new object[] { panel });
            var items = menu.Items.OfType<RadMenuItem>().ToList();
            // items.Count is re-read on each pass, so children appended at the end are visited
            // too. Submenus of any depth are flattened breadth first; for example, two top items,
            // one with three children, give a list of five.
            for (int i = 0; i < items.Count; i++)
                items.AddRange(items[i].Items.OfType<RadMenuItem>());
            return items;
        }

        /// <summary>
        /// '&amp;' marks a mnemonic in menu texts and is removed before comparing. First throws if
        /// no item has the text.
        /// </summary>
        public static RadMenuItem Item(this List<RadMenuItem> menu, string strText) => menu.First(m => m.Text.Replace("&", "") == strText);

        /// <summary>Item i (and sub-item j) of the action bar's settings menu "Dashboard".</summary>
        public static RadMenuItem Settings(Dashboard d, int i, int j = -1)
        {
            // Items[0] of the settings menu is the "Dashboard" entry. Callers use (0) to open a
            // saved layout, (1,0) to save a new one and (1,1) to update an existing one.
            var item = (RadMenuItem)((RadMenuItem)Field<RadContextMenu>(d.Control, "m_SettingsMenu").Items[0]).Items[i];
            return j < 0 ? item : (RadMenuItem)item.Items[j];
        }
    }

    /// <summary>
    /// Shares the "UI" collection, so it never runs in parallel with the chart and database tests.
    /// </summary>
    [Collection("UI")]
    public unsafe class DashboardTests
    {
        [Fact]
        public void LoadFromServerFillsTheActionBarAndAButtonOpensTheActionsPanels()
        {
            Db.Sales("DashSales");
            Dash.Action("DashMulti", "PANEL:", "Dash Multi");
            // The sub-action makes DashMulti's panel hold a grid on DashSales.
            Db.Exec("INSERT INTO [IC_SubActions] ([Name],[ActionName],[SubActionType],[Properties]) VALUES ('DashSubGrid','DashMulti','GRID:','SQL=SELECT * FROM [DashSales]')");
            using (var d = new Dashboard())
            {
                InfoCenterControl.load_settings(d.W);
                // The button is placed in group DashGroup, so it appears on a page behind a group
                // button rather than on the root page.
                InfoCenterControl.add_action_button(d.W, d.S("DashGroup"), d.S(""), d.S("x"), d.S(""), d.S("PANEL:"), d.S("DashMulti"));
                InfoCenterControl.load_from_server(d.W);

                // Clicking the group button selects its page, whose buttons are then read from
                // radPageViewActions.
                Dash.Field<ICActionPage>(d.Control, "actionPageRoot").Elements.OfType<ICActionButton>().Single(b => b.IsGroupButton).Button.PerformClick();
                var page = (ICActionPage)Dash.Field<RadPageView>(d.Control, "radPageViewActions").SelectedPage;
                // A group page also carries a back button, which is skipped.
                var button = page.Elements.OfType<ICActionButton>().Single(b => !b.IsBackButton);
                Assert.Equal("Dash Multi", button.Text);

                button.Button.PerformClick();
                Assert.Equal("DashMulti", Assert.IsType<PanelControl>(d.CurrentPanel).InfoCenterActionID);
                // The sub-action's grid is not the current panel; it is looked up among all panel
                // instances by its ID.
                var grid = (GridControl)InfoCenterControlBase.Instances.Single(p => p.InfoCenterActionID == "DashSubGrid");
                Assert.Equal(5, grid.GridView.Rows.Count);
            }
        }

        [Fact]
        public void AnActionsSubActionsGiveItsPanelFiltersAndActionControls()
        {
            Db.Sales("DashAreaSales");
            Dash.Action("DashArea", "GRID:", "Dash Area", "SQL=SELECT [Region], [Amount] FROM [DashAreaSales]");
            // One sub-action of each kind: a static selection preset to North, a button, an export
            // with a format string, and a drop script. The properties are passed as parameters,
            // with lines separated by '\n'.
            Db.Exec("INSERT INTO [IC_SubActions] ([Name],[ActionName],[SubActionType],[Title],[Properties]) VALUES ('Region','DashArea','SELECTION',NULL,?),('DashAreaRun','DashArea','BUTTON','Run',?)," +
                    "('DashAreaList','DashArea','EXPORT','List',?),('DashAreaDrop','DashArea','DROPSCRIPT',NULL,?)",
                "TYPE=STATICFILTER\nPRESET=North", "SQL=SELECT 1", "EXPORTSTRING={Region}", "SQL=SELECT 1");
            using (var d = new Dashboard())
            {
                InfoCenterControl.load_settings(d.W);
                InfoCenterControl.add_action_button(d.W, d.S(""), d.S(""), d.S("Dash Area"), d.S(""), d.S("GRID:"), d.S("DashArea"));
                InfoCenterControl.load_from_server(d.W);
                var grid = (GridControl)d.Panel("GRID:", "DashArea");
                // The SELECTION sub-action's PRESET gives the filter field Region its starting
                // value.
                Assert.Equal("North", grid.SelFieldValue("Region"));
                // The BUTTON sub-action becomes a child control named after the sub-action; the
                // search is recursive.
                Assert.Single(grid.Controls.Find("DashAreaRun", true));
                // EXPORT sub-actions are keyed by "::" plus the upper-cased sub-action name.
                Assert.Equal("{Region}", grid.Exports["::DASHAREALIST"].ExportString);
                Assert.NotNull(Dash.Field<object>(grid, "m_DropScript", typeof(InfoCenterControlBase)));
            }
        }

        /// <summary>Answers the dialog of type TForm as a person would, once it is open.</summary>
        private static void WhenOpen<TForm>(Action<TForm> answer) where TForm : Form
        {
            // A WinForms timer ticks on the UI thread, so it runs inside the modal dialog's
            // message loop while ShowDialog blocks. WhenOpen must therefore be called before the
            // click that opens the dialog.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Polls every 50 ms for a visible form of the type. Until one is open, the tick
                // does nothing.
                var form = Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                // Disposing the timer before answering makes the answer run only once, even if the
                // dialog stays open or opens another dialog.
                timer.Dispose();
                try
                {
                    answer(form);
                }
                catch (Exception x)
                {
                    // The failure is kept for Click, and the dialog is closed so ShowDialog
                    // returns instead of leaving the test waiting.
                    s_Failure = x;
                    form.Close();
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Shared by WhenOpen's timer and Click. It holds the failure of the last answered dialog.
        /// </summary>
        private static Exception s_Failure;

        /// <summary>Clicks the menu item; a failure while answering its dialog fails the test.</summary>
        private static void Click(RadMenuItem item)
        {
            // Reset first, so a failure left by an earlier dialog does not fail this click.
            s_Failure = null;
            item.PerformClick();
            // PerformClick returns only after the modal dialog has closed, so the failure of its
            // answer is known by then.
            if (s_Failure != null)
                throw new Exception("answering the dialog failed", s_Failure);
        }

        /// <summary>
        /// Searches all nested controls; Single throws unless exactly one control has the name.
        /// </summary>
        private static T Find<T>(Form form, string strName) where T : Control => (T)form.Controls.Find(strName, true).Single();

        [Fact]
        public void TheSettingsMenuSavesTheOpenLayoutAndOpensAChosenOne()
        {
            Db.Exec("DELETE FROM [IC_Templates] WHERE [Name] = 'DashTpl'");
            using (var d = new Dashboard())
            {
                d.Panel("GRID:", "DashTplGrid");
                d.Panel("CHART:", "DashTplChart");
                string strRefused = null;
                // Registered before the menu click, because the save dialog blocks inside Click.
                WhenOpen<SaveDashboardForm>(f =>
                {
                    // Nothing filled in: all missing fields are named and the form stays open.
                    ScriptedDialogs.Messages.Clear();
                    Find<RadButton>(f, "radButtonSave").PerformClick();
                    // Single proves that all missing fields were reported in one message.
                    strRefused = ScriptedDialogs.Messages.Single();
                    Find<RadTextBoxControl>(f, "radTextBox_Name").Text = "DashTpl";
                    Find<RadTextBoxControl>(f, "radTextBox_Text").Text = "Dash template";
                    // Saves the template for the current user, which the query below checks
                    // through Environment.UserName and a NULL station.
                    Find<RadRadioButton>(f, "radRadioButtonForUser").IsChecked = true;
                    Find<RadButton>(f, "radButtonSave").PerformClick();
                });
                Click(Dash.Settings(d, 1, 0));
                Assert.Contains("Name must contain a value", strRefused);
                Assert.Contains("Save dashboard for", strRefused);
                Assert.Contains("DashTplChart", (string)Db.Scalar("SELECT [Template] FROM [IC_Templates] WHERE [Name] = 'DashTpl' AND [UserOrGroup] = ? AND [Station] IS NULL", Environment.UserName));

                // Reset empties the dashboard, so the panels checked after loading can only come
                // from the template.
                InfoCenterControl.reset(d.W);
                // No localization provider set: Select without a row keeps the dialog open with the English hint.
                var selectTexts = CustomLocalization.SelectSavedDashboardFormLocalizationProvider.CurrentProvider;
                var columnTexts = CustomLocalization.Ic_TemplatesLocalizationProvider.CurrentProvider;
                // Both providers are set to null for this dialog and restored in the finally
                // block, even if answering fails.
                CustomLocalization.SelectSavedDashboardFormLocalizationProvider.CurrentProvider = null;
                CustomLocalization.Ic_TemplatesLocalizationProvider.CurrentProvider = null;
                string strHint = null;
                WhenOpen<SelectSavedDashboardForm>(f =>
                {
                    var list = Find<RadGridView>(f, "radGridViewDashboardList");
                    // The row selected when the dialog opens is deselected, so Select is pressed
                    // with no row chosen.
                    list.SelectedRows.Single().IsSelected = false;
                    ScriptedDialogs.Messages.Clear();
                    Find<RadButton>(f, "radButtonSelect").PerformClick();
                    strHint = ScriptedDialogs.Messages.Single();
                    list.Rows.Single(r => (string)r.Cells["Name"].Value == "DashTpl").IsSelected = true;
                    var select = Find<RadButton>(f, "radButtonSelect");
                    // The Select button must lie inside the form's client area, so it is reachable
                    // on screen.
                    Assert.True(f.ClientRectangle.Contains(f.RectangleToClient(select.RectangleToScreen(select.ClientRectangle))));
                    select.PerformClick();
                });
                try
                {
                    Click(Dash.Settings(d, 0));
                }
                finally
                {
                    CustomLocalization.SelectSavedDashboardFormLocalizationProvider.CurrentProvider = selectTexts;
                    CustomLocalization.Ic_TemplatesLocalizationProvider.CurrentProvider = columnTexts;
                }
                Assert.Equal("You must select the dashboard to load", strHint);
                // Both panels saved in the template are open again, found by their IDs.
                Assert.IsType<GridControl>(d.Control.query_data_control("DashTplGrid"));
                Assert.IsType<ChartControl>(d.Control.query_data_control("DashTplChart"));

                // "Update existing": choose it, then save it with a new text
                WhenOpen<SelectSavedDashboardForm>(f =>
                {
                    Find<RadGridView>(f, "radGridViewDashboardList").Rows.Single(r => (string)r.Cells["Name"].Value == "DashTpl").IsSelected = true;
                    // Registered while the select dialog is open, because pressing Select in the
                    // update path opens the save dialog on top of it.
                    WhenOpen<SaveDashboardForm>(g =>
                    {
                        Find<RadTextBoxControl>(g, "radTextBox_Text").Text = "Dash updated";
                        Find<RadButton>(g, "radButtonSave").PerformClick();
                    });
                    Find<RadButton>(f, "radButtonSelect").PerformClick();
                });
                Click(Dash.Settings(d, 1, 1));
                // The row keeps its name; only its text changes.
                Assert.Equal("Dash updated", Db.Scalar("SELECT [Text] FROM [IC_Templates] WHERE [Name] = 'DashTpl'"));
            }
        }

        /// <summary>
        /// Each type prefix must give its panel class. An unknown prefix gives no panel and a
        /// SYSLOG line with priority 3, which is WARN in TraceLog's priorities.
        /// </summary>
        [Theory]
        [InlineData("CHART:", typeof(ChartControl))]
        [InlineData("GRID:", typeof(GridControl))]
        [InlineData("PIVOT:", typeof(PivotControl))]
        [InlineData("GAUGE:", typeof(GaugeControl))]
        [InlineData("MAPS:", typeof(MapsControl))]
        [InlineData("PDF:", typeof(PDFViewerControl))]
        [InlineData("WEB:", typeof(WebBrowserControl))]
        [InlineData("TEXTEDITOR:", typeof(TextEditorControl))]
        [InlineData("PANEL:", typeof(PanelControl))]
        [InlineData("GANTT:", typeof(GanttControl))]
        [InlineData("NOSUCH:", null)]
        public void AddDataControlHostsThePanelClassOfTheTypeUntilItIsRemoved(string strType, Type panelType)
        {
            using (var d = new Dashboard())
            {
                string[] log = null;
                InfoCenterControlBase panel = null;
                log = Dash.HostLog(() => panel = d.Panel(strType, "DashType"));
                if (panelType == null)
                {
                    Assert.Null(panel);
                    // Contains on a string array needs an exact line, so the logged line must have
                    // no trailing characters.
                    Assert.Contains("SYSLOG INFOCENTER 1 3 Unknown panel type 'NOSUCH:'", log);
                    return;
                }
                Assert.IsType(panelType, panel);
                Assert.Same(panel, d.CurrentPanel);
                // Removing the panel also clears the current panel and frees its ID.
                d.Control.remove_data_control(panel);
                Assert.Null(d.Control.query_data_control("DashType"));
                Assert.Null(d.CurrentPanel);
            }
        }

        /// <summary>
        /// Builds an SCString in memory the caller provides, from a NUL-terminated buffer, in the
        /// native infrahost library.
        /// </summary>
        [DllImport("infrahost")]
        private static extern SCString* SCStringConstructChars(SCString* self, sbyte* psz);

        [Fact]
        public void FillRowAndOutputCallsReachTheCurrentPanel()
        {
            Db.Sales("DashSales");
            using (var d = new Dashboard())
            {
                var grid = (GridControl)d.Panel("GRID:", "DashRoute");
                // The command set here is used by the next fill of the current grid.
                InfoCenterControl.set_sqlcommand(d.W, d.S("SELECT [Region], [Amount] FROM [DashSales]"));
                Assert.Equal(0, InfoCenterControl.fill(d.W));
                Assert.Equal(5, grid.GridView.Rows.Count);
                InfoCenterControl.set_element_property(d.W, d.S("SQL"), d.S("SELECT [Region] FROM [DashSales] WHERE [Region] = 'North'"));
                // An empty element name binds the current panel with the SQL just set, which
                // leaves the two North rows.
                InfoCenterControl.bind_element(d.W, d.S(""));
                Assert.Equal(2, grid.GridView.Rows.Count);
                grid.GridView.Rows[1].IsCurrent = true;
                // The row index is zero-based, so the second row gives 1.
                Assert.Equal(1, InfoCenterControl.grid_query_selected_row(d.W));

                string strFile = TempFile.Named(".xml");
                // The queued name is where the settings file is written; the column name Region
                // must appear in it.
                ScriptedDialogs.FileNames.Enqueue(strFile);
                InfoCenterControl.current_panel_settings_save(d.W);
                Assert.Contains("Region", File.ReadAllText(strFile));

                // Another panel is current: the grid is found by its ID, a panel without the output says so.
                d.Panel("WEB:", "DashRouteWeb");
                SCString id;
                SCStringConstructChars(&id, d.S("DashRoute"));
                // With an ID, the grid is found even though the web panel is current. The stack
                // local id is passed by address, which is why the class is unsafe.
                Assert.Equal(1, InfoCenterControl.grid_query_selected_row(d.W, &id));
                // Without an ID, the call goes to the current web panel, which has no rows and
                // returns -1.
                Assert.Equal(-1, InfoCenterControl.grid_query_selected_row(d.W));
                ScriptedDialogs.Messages.Clear();
                InfoCenterControl.current_panel_export_xml(d.W);
                // The web panel has no XML export and shows exactly one message for it.
                Assert.Single(ScriptedDialogs.Messages);

                grid.CurrentDragRow = 4;
                InfoCenterControlBase.CurrentDragSource = "DashRoute";
                InfoCenterControlBase.CurrentDropTarget = "DashNoPanel";
                // The drag source is found by its ID, and its CurrentDragRow is returned.
                Assert.Equal(4, InfoCenterControl.query_drag_source_row_index(d.W));
                // No panel has the drop target's ID, so the call returns -1.
                Assert.Equal(-1, InfoCenterControl.query_drop_target_row_index(d.W));
                // Both are static and are cleared so later tests start without a drag in progress.
                InfoCenterControlBase.CurrentDragSource = InfoCenterControlBase.CurrentDropTarget = null;
            }
        }

        [Fact]
        public void ThePanelMenuRunsTheBaseHandlersLinkActionsAndThePanelsOwnItems()
        {
            Db.Sales("DashSales");
            // LINKACTION2 names an action that is never inserted. DashHelpTopic is the help name
            // that the Help item passes to the host.
            Dash.Action("DashSrc", "GRID:", "Dash Source", "SQL=SELECT [Region], [Amount] FROM [DashSales]\nLINKACTION=DashDst\nLINKACTION2=DashMissing", "DashHelpTopic");
            // %Region% in the target's SQL is filled from the source's current row.
            Dash.Action("DashDst", "GRID:", "Dash Target", "SQL=SELECT [Product] FROM [DashSales] WHERE [Region] = '%Region%'");
            using (var d = new Dashboard())
            {
                InfoCenterControl.load_settings(d.W);
                InfoCenterControl.add_action_button(d.W, d.S(""), d.S(""), d.S("Src"), d.S(""), d.S("GRID:"), d.S("DashSrc"));
                InfoCenterControl.load_from_server(d.W);
                // Only one button exists, because the settings loaded from the server add none.
                Dash.Field<ICActionPage>(d.Control, "actionPageRoot").Elements.OfType<ICActionButton>().Single().Button.PerformClick();
                var source = (GridControl)d.CurrentPanel;
                // A link to an action the server does not know is left out.
                Assert.Equal("ACTION::DASHDST", source.LinkActions.Keys.Single());

                var menu = Dash.Menu(d, source);
                // The Help item hands the panel type and the action's help name to the host, which
                // logs them.
                Assert.Contains("HELP GRID: DashHelpTopic", Dash.HostLog(() => menu.Item("Help").PerformClick()));
                Db.Exec("INSERT INTO [DashSales] VALUES ('East','C',3,60)");
                // Refresh re-runs the source's SQL, so the row inserted just before is counted.
                menu.Item("Refresh data").PerformClick();
                Assert.Equal(6, source.GridView.Rows.Count);

                // A link action appears in the menu under the target action's button text.
                menu.Item("Dash Target").PerformClick();
                var target = d.CurrentPanel;
                Assert.Same(source, target.InfoCenterLinkParent);
                // The open target follows the source's current row.
                Assert.Contains(Dash.HostLog(() => source.GridView.Rows[3].IsCurrent = true), l => l.Contains("SELECT [Product]"));
                Assert.Equal("South", target.ParentLinkValue("Region"));

                // The chart adds its palettes.
                Assert.True(Dash.Menu(d, d.Panel("CHART:", "DashMenuChart")).Count > menu.Count);
            }
        }

        [Fact]
        public void LoadSettingsReadsThePanelLayoutsKeptAtClosing()
        {
            using (var d = new Dashboard())
            {
                InfoCenterControl.set_name(d.W, d.S("DashCache"));
                d.Panel("GRID:", "DashCached");
                // Closing keeps the open panels' layouts under the dashboard's name set above.
                InfoCenterControl.app_closing(d.W);
                // The in-memory entry is removed, so the assertion below can only pass if
                // load_settings read it back.
                InfoCenterControlBase.Settings.Remove("DashCached");
                InfoCenterControl.load_settings(d.W);
                Assert.True(InfoCenterControlBase.Settings.ContainsKey("DashCached"));
            }
        }
    }
}

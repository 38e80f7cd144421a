using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using InfoCenter;
using Telerik.WinControls.UI;
using Xunit;

namespace InfoCenter.Tests
{
    /// <summary>Rows of the dashboard's own in IC_Actions/IC_SubActions/IC_Templates, names prefixed "Dash".</summary>
    public static class DashData
    {
        public static void Action(string strName, string strType, string strButtonText, string strProperties = null, string strHelp = null)
        {
            Db.Exec("DELETE FROM [IC_Actions] WHERE [Name] = ?", strName);
            Db.Exec("DELETE FROM [IC_SubActions] WHERE [ActionName] = ?", strName);
            Db.Exec("INSERT INTO [IC_Actions] ([Name],[ActionType],[ButtonText],[Title],[Properties],[HelpActionName]) VALUES (?,?,?,?,?,?)",
                    strName, strType, strButtonText, strButtonText, strProperties, strHelp);
        }

        public static void SubAction(string strAction, string strName, string strType, string strProperties, int nPrio = 0)
        {
            Db.Exec("INSERT INTO [IC_SubActions] ([Name],[ActionName],[SubActionType],[Title],[Properties],[Prio]) VALUES (?,?,?,?,?,?)",
                    strName, strAction, strType, strName, strProperties, nPrio);
        }

        /// <summary>The lines the host stand-in recorded while the action ran.</summary>
        public static string[] HostLog(Action action)
        {
            string strLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "infrahost.log");
            long nStart = File.Exists(strLog) ? new FileInfo(strLog).Length : 0;
            action();
            if (!File.Exists(strLog))
                return new string[0];
            using (var stream = new FileStream(strLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(nStart, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }

    [Collection("UI")]
    public unsafe class DashboardTests
    {
        private static T Field<T>(object o, string strName) =>
            (T)o.GetType().GetField(strName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);

        [Fact]
        public void LoadFromServerFillsTheActionBarAndAButtonOpensTheActionsPanels()
        {
            Db.Sales("DashSales");
            DashData.Action("DashMulti", "PANEL:", "Dash Multi");
            DashData.SubAction("DashMulti", "DashSubGrid", "GRID:", "SQL=SELECT [Region], [Amount] FROM [DashSales]");
            using (var d = new Dashboard())
            {
                InfoCenterControl.load_settings(d.W);
                InfoCenterControl.add_action_button(d.W, d.S("DashGroup"), d.S(""), d.S("x"), d.S(""), d.S("PANEL:"), d.S("DashMulti"));
                InfoCenterControl.load_from_server(d.W);

                var root = Field<ICActionPage>(d.Control, "actionPageRoot");
                var groupButton = root.Elements.OfType<ICActionButton>().Single(b => b.IsGroupButton);
                groupButton.Button.PerformClick();
                var pages = Field<RadPageView>(d.Control, "radPageViewActions");
                var page = (ICActionPage)pages.SelectedPage;
                Assert.Equal("DashGroup", page.Text);
                var button = page.Elements.OfType<ICActionButton>().Single(b => !b.IsBackButton);
                Assert.Equal("Dash Multi", button.Text);

                button.Button.PerformClick();
                Application.DoEvents();
                var panel = Assert.IsType<PanelControl>(d.CurrentPanel);
                Assert.Equal("DashMulti", panel.InfoCenterActionID);
                var grid = (GridControl)InfoCenterControlBase.Instances.Single(p => p.InfoCenterActionID == "DashSubGrid");
                Assert.Equal(5, grid.GridView.Rows.Count);
            }
        }

        /// <summary>Answers the dialog of type TForm as a person would, once it is open.</summary>
        private static void WhenOpen<TForm>(Action<TForm> answer) where TForm : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<TForm>().FirstOrDefault();
                if (form == null || !form.Visible)
                    return;
                timer.Stop();
                timer.Dispose();
                answer(form);
            };
            timer.Start();
        }

        private static T Find<T>(Form form, string strName) where T : Control => (T)form.Controls.Find(strName, true).Single();

        private static RadMenuItem SettingsItem(Dashboard d, int nItem, int nSubItem = -1)
        {
            var dashboard = (RadMenuItem)Field<RadContextMenu>(d.Control, "m_SettingsMenu").Items[0];
            var item = (RadMenuItem)dashboard.Items[nItem];
            return nSubItem < 0 ? item : (RadMenuItem)item.Items[nSubItem];
        }

        [Fact]
        public void TheSettingsMenuSavesTheOpenLayoutAndOpensAChosenOne()
        {
            Db.Exec("DELETE FROM [IC_Templates] WHERE [Name] = 'DashTpl'");
            using (var d = new Dashboard())
            {
                d.Panel("GRID:", "DashTplGrid");
                d.Panel("CHART:", "DashTplChart");
                WhenOpen<SaveDashboardForm>(f =>
                {
                    Find<RadTextBoxControl>(f, "radTextBox_Name").Text = "DashTpl";
                    Find<RadTextBoxControl>(f, "radTextBox_Text").Text = "Dash template";
                    Find<RadRadioButton>(f, "radRadioButtonForUser").IsChecked = true;
                    Find<RadButton>(f, "radButtonSave").PerformClick();
                });
                SettingsItem(d, 1, 0).PerformClick();
                string strTemplate = (string)Db.Scalar("SELECT [Template] FROM [IC_Templates] WHERE [Name] = 'DashTpl' AND [UserOrGroup] = ? AND [Station] IS NULL", Environment.UserName);
                Assert.Contains("DashTplChart", strTemplate);

                InfoCenterControl.reset(d.W);
                Assert.Null(d.Control.query_data_control("DashTplGrid"));
                WhenOpen<SelectSavedDashboardForm>(f =>
                {
                    var grid = Find<RadGridView>(f, "radGridViewDashboardList");
                    grid.Rows.Single(r => (string)r.Cells["Name"].Value == "DashTpl").IsSelected = true;
                    Find<RadButton>(f, "radButtonSelect").PerformClick();
                });
                SettingsItem(d, 0).PerformClick();
                Assert.IsType<GridControl>(d.Control.query_data_control("DashTplGrid"));
                Assert.IsType<ChartControl>(d.Control.query_data_control("DashTplChart"));
            }
        }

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
        public void AddDataControlHostsThePanelClassOfTheTypeUntilItIsRemoved(string strType, Type panelType)
        {
            using (var d = new Dashboard())
            {
                var panel = d.Panel(strType, "DashType");
                Assert.IsType(panelType, panel);
                Assert.Same(panel, d.CurrentPanel);
                Assert.True(d.Control.is_window_existing("DashType"));
                d.Control.remove_data_control(panel);
                Assert.Null(d.Control.query_data_control("DashType"));
                Assert.Null(d.CurrentPanel);
            }
        }

        [Fact]
        public void AnUnknownPanelTypeOpensNothingAndIsLogged()
        {
            using (var d = new Dashboard())
            {
                var log = DashData.HostLog(() => InfoCenterControl.add_data_control(d.W, d.S("NOSUCH:"), d.S("DashNone")));
                Assert.Null(d.CurrentPanel);
                Assert.Contains(log, l => l.StartsWith("SYSLOG INFOCENTER") && l.Contains("NOSUCH:"));
            }
        }

        [Fact]
        public void FillAndOutputCallsReachTheCurrentPanel()
        {
            Db.Sales("DashSales");
            using (var d = new Dashboard())
            {
                var grid = (GridControl)d.Panel("GRID:", "DashRoute");
                InfoCenterControl.set_connection_string(d.W, d.S(Db.OleDbConnectionString));
                InfoCenterControl.set_sqlcommand(d.W, d.S("SELECT [Region], [Amount] FROM [DashSales]"));
                Assert.Equal(0, InfoCenterControl.fill(d.W));
                Assert.Equal(5, grid.GridView.Rows.Count);
                Assert.Equal(0, InfoCenterControl.grid_query_selected_row(d.W));

                InfoCenterControl.set_element_property(d.W, d.S("SQL"), d.S("SELECT [Region] FROM [DashSales] WHERE [Region] = 'North'"));
                InfoCenterControl.bind_element(d.W, d.S(""));
                Assert.Equal(2, grid.GridView.Rows.Count);

                string strFile = TempFile.Named(".xml");
                Telerik.WinControls.ScriptedDialogs.FileNames.Enqueue(strFile);
                InfoCenterControl.current_panel_settings_save(d.W);
                Assert.Contains("Region", File.ReadAllText(strFile));

                // A panel without the output says so.
                d.Panel("WEB:", "DashRouteWeb");
                Telerik.WinControls.ScriptedDialogs.Messages.Clear();
                InfoCenterControl.current_panel_export_xml(d.W);
                Assert.NotEmpty(Telerik.WinControls.ScriptedDialogs.Messages);
            }
        }

        [Fact]
        public void ThePanelMenuRunsTheBaseHandlersAndThePanelsOwnItems()
        {
            Db.Sales("DashSales");
            DashData.Action("DashSrc", "GRID:", "Dash Source", "SQL=SELECT [Region], [Amount] FROM [DashSales]\nLINKACTION=DashDst\nLINKACTION2=DashMissing", "DashHelpTopic");
            DashData.Action("DashDst", "GRID:", "Dash Target", "SQL=SELECT [Product] FROM [DashSales] WHERE [Region] = '%Region%'");
            using (var d = new Dashboard())
            {
                InfoCenterControl.load_settings(d.W);
                InfoCenterControl.add_action_button(d.W, d.S(""), d.S(""), d.S("Src"), d.S(""), d.S("GRID:"), d.S("DashSrc"));
                InfoCenterControl.load_from_server(d.W);
                var root = Field<ICActionPage>(d.Control, "actionPageRoot");
                root.Elements.OfType<ICActionButton>().Single().Button.PerformClick();
                var source = (GridControl)d.CurrentPanel;
                Assert.Equal(5, source.GridView.Rows.Count);
                // A link to an action the server does not know is left out.
                Assert.Equal("ACTION::DASHDST", source.LinkActions.Keys.Single());

                var menu = Menu(d, source);
                var log = DashData.HostLog(() => Item(menu, "Help").PerformClick());
                Assert.Contains("HELP GRID: DashHelpTopic", log);

                Db.Exec("INSERT INTO [DashSales] VALUES ('East','C',3,60)");
                Item(menu, "Refresh data").PerformClick();
                Assert.Equal(6, source.GridView.Rows.Count);

                Item(menu, "Dash Target").PerformClick();
                var target = (GridControl)d.CurrentPanel;
                Assert.Equal("DASHDST", target.InfoCenterActionID);
                Assert.Same(source, target.InfoCenterLinkParent);
                // The open target follows the source's current row.
                log = DashData.HostLog(() => source.GridView.Rows[3].IsCurrent = true);
                Assert.Contains(log, l => l.Contains("SELECT [Product]"));
                Assert.Equal("South", target.ParentLinkValue("Region"));

                var chart = d.Panel("CHART:", "DashMenuChart");
                // The chart adds its palettes at the end.
                Assert.NotEmpty(((RadMenuItem)Menu(d, chart).Items.Last()).Items);
            }
        }

        private static RadContextMenu Menu(Dashboard d, InfoCenterControlBase panel) =>
            (RadContextMenu)typeof(infoCenterControl).GetMethod("create_context_menue", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(d.Control, new object[] { panel });

        /// <summary>The menu item whose text, without its access key, is the given one, at any depth.</summary>
        private static RadMenuItem Item(RadContextMenu menu, string strText) =>
            AllItems(menu).FirstOrDefault(m => m.Text.Replace("&", "") == strText);

        private static System.Collections.Generic.List<RadMenuItem> AllItems(RadContextMenu menu)
        {
            var items = new System.Collections.Generic.List<RadMenuItem>(menu.Items.OfType<RadMenuItem>());
            for (int i = 0; i < items.Count; i++)
                items.AddRange(items[i].Items.OfType<RadMenuItem>());
            return items;
        }

        [DllImport("infrahost")]
        private static extern SCString* SCStringConstructChars(SCString* self, sbyte* psz);

        [Fact]
        public void GridRowsDragDropIndexesAndAlertsAnswerTheHost()
        {
            Db.Sales("DashSales");
            using (var d = new Dashboard())
            {
                var grid = (GridControl)d.Panel("GRID:", "DashRows");
                InfoCenterControl.set_sqlcommand(d.W, d.S("SELECT [Region] FROM [DashSales]"));
                InfoCenterControl.fill(d.W);
                d.Panel("CHART:", "DashRowsChart");
                grid.GridView.Rows[2].IsCurrent = true;
                SCString id, title, text, type;
                SCStringConstructChars(&id, d.S("DashRows"));
                Assert.Equal(2, InfoCenterControl.grid_query_selected_row(d.W, &id));
                Assert.Equal(-1, InfoCenterControl.grid_query_selected_row(d.W));

                grid.CurrentDragRow = 4;
                InfoCenterControlBase.CurrentDragSource = "DashRows";
                InfoCenterControlBase.CurrentDropTarget = "DashNoPanel";
                Assert.Equal(4, InfoCenterControl.query_drag_source_row_index(d.W));
                Assert.Equal(-1, InfoCenterControl.query_drop_target_row_index(d.W));

                var output = new StringWriter();
                var stdout = Console.Out;
                Console.SetOut(output);
                try
                {
                    SCStringConstructChars(&title, d.S("Dash"));
                    SCStringConstructChars(&text, d.S("alert text"));
                    SCStringConstructChars(&type, d.S("info"));
                    InfoCenterControl.show_alert(d.W, &title, &text, &type);
                }
                finally
                {
                    Console.SetOut(stdout);
                }
                Assert.Contains("ALERT Dash: alert text", output.ToString());
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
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
    }
}

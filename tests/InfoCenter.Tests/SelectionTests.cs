using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using InfoCenter;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Xunit;

namespace InfoCenter.Tests
{
    [Collection("UI")]
    public unsafe class SelectionTests
    {
        private static T Field<T>(object o, string strName) =>
            (T)typeof(InfoCenterControlBase).GetField(strName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);

        private static GridControl SalesGrid(Dashboard d, string strID)
        {
            Db.Sales("DashSelSales");
            var grid = (GridControl)d.Panel("GRID:", strID);
            InfoCenterControl.set_sqlcommand(d.W, d.S("SELECT [Region], [Amount] FROM [DashSelSales]"));
            InfoCenterControl.fill(d.W);
            return grid;
        }

        [Fact]
        public void TheSelectionAreaShowsFiltersWithPresetsAndItsButtonsWork()
        {
            using (var d = new Dashboard())
            {
                var grid = SalesGrid(d, "DashSel");
                grid.add_selection("Region", "STATICFILTER");
                grid.set_selection_property("Region", "PRESET", "North");
                grid.add_selection("Amount", "RANGEFILTER");
                grid.set_selection_property("Amount", "PRESET_MIN", "10");
                grid.set_selection_property("Amount", "PRESET_MAX", "30");
                grid.add_selection("Secret", "STATICFILTER");
                grid.set_selection_property("Secret", "HIDE", "1");
                grid.prepare_control();
                Application.DoEvents();

                Assert.True(grid.HasSelectionArea);
                Assert.Null(grid.Selections["SECRET"].Control1);
                Assert.Equal("North", grid.SelFieldValue("Region"));
                Assert.Equal("30", grid.SelFieldMaxValue("Amount"));
                var xml = new XmlDocument();
                grid.query_selection_values(ref xml);
                Assert.Equal("North", ((XmlElement)xml.SelectSingleNode("//Filter[@Name='REGION']")).GetAttribute("Value1"));

                // reset: back to the presets
                grid.Selections["REGION"].Control1.Text = "South";
                Field<RadButton>(grid, "radButtonClearSelection").PerformClick();
                Assert.Equal("North", grid.SelFieldValue("Region"));

                // hide, show, horizontal/vertical
                Field<RadButton>(grid, "radButtonHideSelection").PerformClick();
                Assert.False(grid.IsSelectionVisible());
                Field<RadButton>(grid, "radButtonShowSelection").PerformClick();
                Assert.True(grid.IsSelectionVisible());
                var orientation = typeof(InfoCenterControlBase).GetProperty("SelectionOrientation", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                var before = orientation.GetValue(grid);
                Field<RadButton>(grid, "radButtonSelectionHV").PerformClick();
                Assert.NotEqual(before, orientation.GetValue(grid));

                // execute refreshes the panel
                Db.Exec("INSERT INTO [DashSelSales] VALUES ('East','C',3,60)");
                Field<RadButton>(grid, "radButtonProcessSelection").PerformClick();
                Assert.Equal(6, grid.GridView.Rows.Count);
            }
        }

        [Theory]
        [InlineData("D", "1.2.24", "01.02.2024", "20240201")]
        [InlineData("N2", "3.5", "3,50", "3.50")]
        [InlineData("", " x ", "x", "x")]
        public void EnteredFilterValuesAreNormalisedToTheirFormat(string strFormat, string strTyped, string strShown, string strValue)
        {
            using (var d = new Dashboard())
            {
                var grid = SalesGrid(d, "DashSelFormat");
                grid.add_selection("Value", "STATICFILTER");
                grid.set_selection_property("Value", "FORMAT", strFormat);
                grid.prepare_control();
                var input = grid.Selections["VALUE"].Control1;
                input.Text = strTyped;
                grid.CheckSelection(input);
                Assert.Equal(strShown, input.Text);
                Assert.Equal(strValue, grid.SelFieldValue("Value"));
            }
        }

        [Fact]
        public void TheActionAreaControlsSetGlobalVariablesAndAButtonRunsItsScriptWithTheSelection()
        {
            Db.Exec("DROP TABLE IF EXISTS [DashSelLog]");
            Db.Exec("CREATE TABLE [DashSelLog] ([Note] VARCHAR(50))");
            using (var d = new Dashboard())
            {
                var grid = SalesGrid(d, "DashAct");
                grid.add_selection("Region", "STATICFILTER");
                grid.set_selection_property("Region", "PRESET", "West");
                grid.add_Control("DashInput", "INPUT", "Note", "", Db.OleDbConnectionString, "");
                grid.add_Control("DashList", "DROPDOWN", "Region", "Box", Db.OleDbConnectionString, "SELECT DISTINCT [Region] AS [Description] FROM [DashSelSales] ORDER BY 1");
                grid.add_Control("DashCheck", "CHECKBOX", "Check", "Box", Db.OleDbConnectionString, "");
                grid.add_Control("DashRadio", "RADIOBUTTON", "Radio", "", Db.OleDbConnectionString, "");
                grid.add_Control("DashButton", "BUTTON", "Run", "", Db.OleDbConnectionString, "INSERT INTO [DashSelLog] VALUES ('pressed')");
                grid.prepare_control();
                Assert.True(grid.HasActionArea);

                ((RadTextBox)grid.Controls.Find("DashInput", true).Single()).Text = "hello";
                Assert.Equal("hello", d.Control.get_gv("DashInput"));
                ((RadDropDownList)grid.Controls.Find("DashList", true).Single()).SelectedIndex = 2;
                Assert.Equal("West", d.Control.get_gv("DashList_ITEM"));
                ((RadCheckBox)grid.Controls.Find("DashCheck", true).Single()).IsChecked = true;
                Assert.Equal("1", d.Control.get_gv("DashCheck"));
                ((RadRadioButton)grid.Controls.Find("DashRadio", true).Single()).IsChecked = true;
                Assert.Equal("1", d.Control.get_gv("DashRadio"));

                ((RadButton)grid.Controls.Find("DashButton", true).Single()).PerformClick();
                Assert.Equal("pressed", Db.Scalar("SELECT [Note] FROM [DashSelLog]"));
                Assert.Contains("Value1=\"West\"", d.Control.get_gv("GV_IC_selection_xml"));
            }
        }
    }
}

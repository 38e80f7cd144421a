/*
 * Tests for the filter ("selection") area and action area of InfoCenter panels, run on a
 * `Dashboard` form through the same static calls a native host makes. Most tests first seed a
 * MariaDB table with `Db.Sales`, then register actions and sub-actions as rows, open or fill a
 * panel, change its controls, and check the grid row counts, stored global values or rows written
 * to the database. The helpers share one order: build the data, configure the panel, then prepare
 * it or load it from the server, and only then interact with it.
 */
using System;
using System.Linq;
using System.Reflection;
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
        /// <summary>
        /// Looks up the button through `Dash.Field`, passing `InfoCenterControlBase` as the type,
        /// and clicks it, so button-only behaviour can be driven without a visible click.
        /// </summary>
        private static void Press(InfoCenterControlBase panel, string strButton) => Dash.Field<RadButton>(panel, strButton, typeof(InfoCenterControlBase)).PerformClick();

        /// <summary>
        /// `Single` throws when the recursive search finds no control or more than one, so every
        /// name a test looks up must be unique inside the panel.
        /// </summary>
        private static T Find<T>(InfoCenterControlBase panel, string strName) => (T)(object)panel.Controls.Find(strName, true).Single();

        /// <summary>
        /// The selection array is the filter name, then its type, then property/value pairs;
        /// ("Region", "STATICFILTER", "PRESET", "North") adds the filter and sets PRESET to North,
        /// and an odd count past the first two runs off the end of the array.
        /// </summary>
        private static GridControl SalesGrid(Dashboard d, params string[] selection)
        {
            // The table is dropped and recreated with its five seed rows on every call, so each
            // test starts from the same data.
            Db.Sales("DashSelSales");
            var grid = (GridControl)d.Panel("GRID:", "DashSel");
            InfoCenterControl.set_sqlcommand(d.W, d.S("SELECT [Region], [Amount] FROM [DashSelSales]"));
            InfoCenterControl.fill(d.W);
            // name, type, then key/value pairs
            grid.add_selection(selection[0], selection[1]);
            for (int i = 2; i < selection.Length; i += 2)
                grid.set_selection_property(selection[0], selection[i], selection[i + 1]);
            return grid;
        }

        /// <summary>
        /// Takes triples of name, type and properties; Prio is the array index (0, 3, 6, …), so the
        /// sub-actions keep the order they are passed in, and a length that is not a multiple of
        /// three runs off the end.
        /// </summary>
        private static void SubActions(string strAction, params string[] rows)
        {
            // name, type, properties for each
            for (int i = 0; i < rows.Length; i += 3)
                Db.Exec("INSERT INTO [IC_SubActions] ([Name], [ActionName], [Prio], [SubActionType], [Properties]) VALUES (?, ?, ?, ?, ?)", rows[i], strAction, i, rows[i + 1], rows[i + 2]);
        }

        /// <summary>
        /// Settings are loaded and the action button is registered before `load_from_server`, so
        /// the action and sub-action rows inserted beforehand are present when the panel is built.
        /// </summary>
        private static InfoCenterControlBase Open(Dashboard d, string strType, string strAction)
        {
            InfoCenterControl.load_settings(d.W);
            InfoCenterControl.add_action_button(d.W, d.S(""), d.S(""), d.S(strAction), d.S(""), d.S(strType), d.S(strAction));
            InfoCenterControl.load_from_server(d.W);
            return d.Panel(strType, strAction);
        }

        [Fact]
        public void TypedFilterLinkAndActionValuesReachThePanelsSql()
        {
            Db.Sales("SelSqlSales");
            Db.Exec("DROP TABLE IF EXISTS [SelSqlLog]");
            Db.Exec("CREATE TABLE [SelSqlLog] ([Note] VARCHAR(50))");
            // While %REGION% is empty, the WHERE clause `'' IN ('', [Region])` is true for every
            // row, so the unfiltered grid shows all five sales rows.
            Dash.Action("SelSql", "GRID:", "Sel", "SQL=SELECT [Region], [Product] FROM [SelSqlSales] WHERE '%REGION%' IN ('', [Region]) ORDER BY 1, 2\nLINKCONTROL=SelSqlNote");
            SubActions("SelSql", "Region", "SELECTION", "SAVEVALUE=1", "SelSqlNote", "INPUT", "PRESET=%LINK:Product%",
                       "SelSqlRun", "BUTTON", "SQL=INSERT INTO [SelSqlLog] VALUES ('%SelSqlNote%')");
            using (var d = new Dashboard())
            {
                var grid = (GridControl)Open(d, "GRID:", "SelSql");
                // All five seed rows, because no region is filtered yet.
                Assert.Equal(5, grid.GridView.Rows.Count);

                // A value typed after the last save stays when the selection runs.
                var input = grid.Selections["REGION"].Control1;
                input.Text = "South";
                grid.save_local_settings();
                // The value typed after saving, not the saved "South", is the one the filter must
                // use.
                input.Text = "North";
                grid.ProcessSelection();
                // North has two seed rows (products A and B).
                Assert.Equal(2, grid.GridView.Rows.Count);
                Assert.Equal("North", input.Text);

                // The linked input follows the chosen row; the button's script gets its value.
                grid.GridView.Rows[1].IsCurrent = true;
                Assert.Equal("B", Find<RadTextBox>(grid, "SelSqlNote").Text);
                Find<RadButton>(grid, "SelSqlRun").PerformClick();
                Assert.Equal("B", Db.Scalar("SELECT [Note] FROM [SelSqlLog]"));
            }
        }

        [Fact]
        public void ChoosingAnotherRowOfALinkedGridChangesTheLinkedPanelsRows()
        {
            Db.Sales("SelLinkSales");
            string strTarget = "SQL=SELECT [Product] FROM [SelLinkSales] WHERE [Region] = '%LINK:Region%'";
            // The distinct regions sort as North, South, West, so row 0 (North, two products) is
            // current first, and row 2 is West.
            Dash.Action("SelLinkSrc", "GRID:", "Src", "SQL=SELECT DISTINCT [Region] FROM [SelLinkSales] ORDER BY 1\nLINKACTION=SelLinkDst");
            Dash.Action("SelLinkDst", "GRID:", "Dst", strTarget);
            Dash.Action("SelLinkMulti", "PANEL:", "Multi");
            SubActions("SelLinkMulti", "SelLinkA", "GRID:", "SQL=SELECT DISTINCT [Region] FROM [SelLinkSales] ORDER BY 1\nLINKACTION=SelLinkB", "SelLinkB", "GRID:", strTarget);
            using (var d = new Dashboard())
            {
                // The target action gets its own button first so that `ShowLinkAction` can open it
                // as the current panel.
                InfoCenterControl.add_action_button(d.W, d.S(""), d.S(""), d.S("Dst"), d.S(""), d.S("GRID:"), d.S("SelLinkDst"));
                var source = (GridControl)Open(d, "GRID:", "SelLinkSrc");
                source.ShowLinkAction("ACTION::SELLINKDST");
                var target = (GridControl)d.CurrentPanel;
                Assert.Equal(2, target.GridView.Rows.Count);
                // West has one product in the seed data, so the linked grid drops from two rows to
                // one.
                source.GridView.Rows[2].IsCurrent = true;
                Assert.Equal(1, target.GridView.Rows.Count);

                // The same link, built from sub-actions of one PANEL action, must behave like the
                // two separate grids above.
                var multi = Open(d, "PANEL:", "SelLinkMulti");
                var a = (GridControl)multi.Controls.Find("SelLinkA", true).Single();
                var b = (GridControl)multi.Controls.Find("SelLinkB", true).Single();
                Assert.Equal(2, b.GridView.Rows.Count);
                a.GridView.Rows[2].IsCurrent = true;
                Assert.Equal(1, b.GridView.Rows.Count);
            }
        }

        [Fact]
        public void TheSelectionAreaShowsFiltersWithPresetsAndItsButtonsWork()
        {
            using (var d = new Dashboard())
            {
                // Region is preset to North, Amount gets an upper bound of 30, and Secret is
                // hidden; `prepare_control` then builds the selection area from these settings.
                var grid = SalesGrid(d, "Region", "STATICFILTER", "PRESET", "North");
                grid.add_selection("Amount", "RANGEFILTER");
                grid.set_selection_property("Amount", "PRESET_MAX", "30");
                grid.add_selection("Secret", "STATICFILTER");
                grid.set_selection_property("Secret", "HIDE", "1");
                grid.prepare_control();

                // A hidden filter gets no input control at all.
                Assert.Null(grid.Selections["SECRET"].Control1);
                Assert.Equal("North", grid.SelFieldValue("Region"));
                Assert.Equal("30", grid.SelFieldMaxValue("Amount"));
                var xml = new XmlDocument();
                grid.query_selection_values(ref xml);
                // The filter XML uses the upper-cased filter name and carries the preset value as
                // Value1.
                Assert.Equal("North", ((XmlElement)xml.SelectSingleNode("//Filter[@Name='REGION']")).GetAttribute("Value1"));

                grid.Selections["REGION"].Control1.Text = "South";
                // Clearing puts back the preset, not an empty value, so the typed "South" is lost.
                Press(grid, "radButtonClearSelection");
                Assert.Equal("North", grid.SelFieldValue("Region"));

                Press(grid, "radButtonHideSelection");
                Assert.False(grid.IsSelectionVisible());
                Press(grid, "radButtonShowSelection");
                Assert.True(grid.IsSelectionVisible());
                // `SelectionOrientation` is non-public, so it is read by reflection; the test only
                // checks that the HV button changes it, not which value it takes.
                var orientation = typeof(InfoCenterControlBase).GetProperty("SelectionOrientation", BindingFlags.Instance | BindingFlags.NonPublic);
                object before = orientation.GetValue(grid);
                Press(grid, "radButtonSelectionHV");
                Assert.NotEqual(before, orientation.GetValue(grid));

                // The grid's SQL has no WHERE clause, so after the insert, processing shows 5 + 1
                // = 6 rows despite the North filter.
                Db.Exec("INSERT INTO [DashSelSales] VALUES ('East','C',3,60)");
                Press(grid, "radButtonProcessSelection");
                Assert.Equal(6, grid.GridView.Rows.Count);
            }
        }

        /// <summary>
        /// Each case gives the format, the typed text, the expected shown text and the expected
        /// stored value; for example, "D" turns "1.2.24" into "01.02.2024" on screen and "20240201"
        /// as the value, N2 shows a decimal comma but stores a point, and an empty format only
        /// trims.
        /// </summary>
        [Theory]
        [InlineData("D", "1.2.24", "01.02.2024", "20240201")]
        [InlineData("N2", "3.5", "3,50", "3.50")]
        [InlineData("", " x ", "x", "x")]
        public void EnteredFilterValuesAreNormalisedToTheirFormat(string strFormat, string strTyped, string strShown, string strValue)
        {
            using (var d = new Dashboard())
            {
                var grid = SalesGrid(d, "Value", "STATICFILTER", "FORMAT", strFormat);
                grid.prepare_control();
                var input = grid.Selections["VALUE"].Control1;
                input.Text = strTyped;
                // Normalisation happens in `CheckSelection`, not when Text is assigned, so the
                // check must run before the assertions.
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
            GridControl grid;
            using (var d = new Dashboard())
            {
                grid = SalesGrid(d, "Region", "STATICFILTER", "PRESET", "West");
                string c = Db.OleDbConnectionString;
                // Each action control is added with name, type, label, a group name (or none), the
                // connection string and its SQL; the drop-down's SQL supplies the item list, and
                // the button's SQL is its script.
                grid.add_Control("DashInput", "INPUT", "Note", "", c, "");
                grid.add_Control("DashList", "DROPDOWN", "Region", "Box", c, "SELECT DISTINCT [Region] AS [Description] FROM [DashSelSales] ORDER BY 1");
                grid.add_Control("DashCheck", "CHECKBOX", "Check", "Box", c, "");
                grid.add_Control("DashRadio", "RADIOBUTTON", "Radio", "", c, "");
                grid.add_Control("DashButton", "BUTTON", "Run", "", c, "INSERT INTO [DashSelLog] VALUES ('pressed')");
                grid.prepare_control();

                Find<RadTextBox>(grid, "DashInput").Text = "hello";
                Find<RadDropDownList>(grid, "DashList").SelectedIndex = 2;
                Find<RadCheckBox>(grid, "DashCheck").IsChecked = true;
                Find<RadRadioButton>(grid, "DashRadio").IsChecked = true;
                // Items sort as North, South, West, so index 2 is West; the drop-down's value is
                // stored under its name with the _ITEM suffix, and checked boxes store "1".
                Assert.Equal(new[] { "hello", "West", "1", "1" }, new[] { "DashInput", "DashList_ITEM", "DashCheck", "DashRadio" }.Select(d.Control.get_gv));

                // drop-down presets by index, by text; one that matches nothing changes nothing
                grid.set_actioncontrol_property("DashList", "PRESET_INDEX", "0");
                // PRESET_INDEX 0 picks North; PRESET by text then picks South, and a PRESET_VALUE
                // matching no item leaves South selected.
                Assert.Equal("North", d.Control.get_gv("DashList_ITEM"));
                grid.set_actioncontrol_property("DashList", "PRESET", "South");
                grid.set_actioncontrol_property("DashList", "PRESET_VALUE", "Nowhere");
                Assert.Equal("South", d.Control.get_gv("DashList_ITEM"));

                Find<RadButton>(grid, "DashButton").PerformClick();
                Assert.Equal("pressed", Db.Scalar("SELECT [Note] FROM [DashSelLog]"));
                // Running the button also stores the selection as XML in a global variable, here
                // with Region's preset West.
                Assert.Contains("Value1=\"West\"", d.Control.get_gv("GV_IC_selection_xml"));
            }

            // The closed panel, with its selection and action areas, no longer follows theme changes.
            var themeChanged = (Delegate)typeof(ThemeResolutionService).GetField("ApplicationThemeChanged", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.DoesNotContain(grid, themeChanged?.GetInvocationList().Select(h => h.Target) ?? new object[0]);
        }
    }
}

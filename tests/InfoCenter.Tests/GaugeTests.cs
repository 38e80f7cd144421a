/*
 * Builds a radial gauge panel with one element of each type through add_element and
 * set_element_property, drives it from the GaugeMeter table and checks the resulting Telerik gauge
 * items. The SQL texts use $DropValue, which starts as INITIALDROPVALUE and changes when a grid
 * row carrying DROPDATACOLUMN is dropped on the gauge; $Description in the title is filled from
 * the Meter's query. The tests cover property mapping after a fill, a refresh timer, drag and drop
 * from a grid, and saving and reloading the layout through scripted file dialogs.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using InfoCenter;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Gauges;
using Xunit;

namespace InfoCenter.Tests
{
    [Collection("UI")]
    public unsafe class GaugeTests
    {
        /// <summary>
        /// The two customers differ in Value and MaxValue (64 and 200 against 30 and 100), so a
        /// change of drop value shows in the needle and in RangeEnd.
        /// </summary>
        private static void Meter()
        {
            Db.Exec("DROP TABLE IF EXISTS [GaugeMeter]");
            Db.Exec("CREATE TABLE [GaugeMeter] ([Customer] VARCHAR(20), [Value] DECIMAL(10,2), [MinValue] INT, [MaxValue] INT, [RangeStart] INT, [RangeEnd] INT, [Description] VARCHAR(20))");
            Db.Exec("INSERT INTO [GaugeMeter] VALUES ('Alpha',64,0,200,150,200,'Alpha Inc.'),('Beta',30,0,100,80,100,'Beta Ltd.')");
        }

        // A gauge with all element types; the needle and the scale read the customer in $DropValue.
        private static RadRadialGauge Gauge(Dashboard d, string strID)
        {
            Meter();
            d.Panel("GAUGE:", strID);
            // Pairs of element name and element type; the later Set calls address elements by
            // these names.
            string[,] elements = { { "Meter", "GAUGE" }, { "Needle", "NEEDLE" }, { "Band", "ARC" }, { "Scale", "TICKS" }, { "Caption", "SINGLELABEL" }, { "Numbers", "LABELS" } };
            for (int i = 0; i < elements.GetLength(0); i++)
                Assert.Equal(0, InfoCenterControl.add_element(d.W, d.S(elements[i, 0]), d.S(elements[i, 1])));
            Set(d, "Meter", "INITIALDROPVALUE", "Alpha");
            Set(d, "Meter", "TITLE", "Sales of $Description");
            Set(d, "Meter", "SQL", "SELECT [MinValue], [MaxValue], [Description] FROM [GaugeMeter] WHERE [Customer] = '$DropValue'");
            Set(d, "Needle", "SQL", "SELECT [Value] FROM [GaugeMeter] WHERE [Customer] = '$DropValue'");
            Set(d, "Band", "SQL", "SELECT [RangeStart], [RangeEnd] FROM [GaugeMeter] WHERE [Customer] = '$DropValue'");
            // The gauge is expected to be the only RadRadialGauge child of the current panel.
            return d.CurrentPanel.Controls.OfType<RadRadialGauge>().Single();
        }

        /// <summary>
        /// Each property set must return 0, so a failing set stops the test where it happens.
        /// </summary>
        private static void Set(Dashboard d, string strElement, string strKey, string strValue) =>
            Assert.Equal(0, InfoCenterControl.set_element_property(d.W, d.S(strElement), d.S(strKey), d.S(strValue)));

        /// <summary>
        /// Each element type is expected exactly once among the gauge items; Single throws
        /// otherwise.
        /// </summary>
        private static T Item<T>(RadRadialGauge gauge) where T : RadElement => gauge.Items.OfType<T>().Single();

        [Fact]
        public void ElementsTakeTheirPropertiesAndTheirValuesFromSql()
        {
            using (var d = new Dashboard())
            {
                var gauge = Gauge(d, "GaugeValues");
                Set(d, "Needle", "LENGTH", "80");
                Set(d, "Band", "WIDTH", "12");
                Set(d, "Scale", "TICKSCOUNT", "5");
                Set(d, "Caption", "FORMAT", "0.0");
                Set(d, "Meter", "STARTANGLE", "90");
                // For this gauge the test expects fill to return 1.
                Assert.Equal(1, InfoCenterControl.fill(d.W));

                // With $DropValue = Alpha, the Meter query gives MaxValue 200 and Description
                // "Alpha Inc.", and the Needle query gives 64.
                Assert.Equal(200, gauge.RangeEnd);
                Assert.Equal("Sales of Alpha Inc.", gauge.GaugeElement.Text);
                Assert.Equal(64f, Item<RadialGaugeNeedle>(gauge).Value);
                // LENGTH is applied to the needle's LenghtPercentage.
                Assert.Equal(80f, Item<RadialGaugeNeedle>(gauge).LenghtPercentage);
                Assert.Equal(150, Item<RadialGaugeArc>(gauge).RangeStart);
                Assert.Equal(12, Item<RadialGaugeArc>(gauge).Width);
                Assert.Equal(5, Item<RadialGaugeTicks>(gauge).TicksCount);
                Assert.Equal("0.0", Item<RadialGaugeSingleLabel>(gauge).LabelFormat);
                // A STARTANGLE set before the fill is kept by the fill.
                Assert.Equal(90, gauge.StartAngle);
            }
        }

        [Fact]
        public void RefreshTimerBindsTheNeedleAgain()
        {
            using (var d = new Dashboard())
            {
                var gauge = Gauge(d, "GaugeTimer");
                Set(d, "Needle", "REFRESH", "1");
                InfoCenterControl.fill(d.W);
                Assert.Equal(64f, Item<RadialGaugeNeedle>(gauge).Value);
                Db.Exec("UPDATE [GaugeMeter] SET [Value] = 99 WHERE [Customer] = 'Alpha'");
                // The loop pumps messages for 1.5 seconds so the REFRESH timer can tick on this
                // thread and rerun the needle's SQL after the UPDATE to 99.
                var end = DateTime.Now.AddSeconds(1.5);
                while (DateTime.Now < end)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.Equal(99f, Item<RadialGaugeNeedle>(gauge).Value);
            }
        }

        [Fact]
        public void GridRowDroppedOnTheGaugeChangesItsDropValue()
        {
            Db.Sales("GaugeDropRows");
            using (var d = new Dashboard())
            {
                // That grid shows only Region, Product and Amount, so its rows lack the Customer
                // column.
                var grid = GridTests.Grid(d, "GaugeDropGrid", "GaugeDropRows");
                var gauge = Gauge(d, "GaugeDrop");
                // DROPDATACOLUMN names the column a dropped row must carry; its value becomes the
                // new $DropValue.
                Set(d, "Meter", "DROPDATACOLUMN", "Customer");
                InfoCenterControl.fill(d.W);
                Assert.Equal(64f, Item<RadialGaugeNeedle>(gauge).Value);

                // A row without the drop column is refused; a row with it is taken.
                Assert.Equal(DragDropEffects.None, Drag(gauge, "OnDragOver", grid.GridView.Rows[0]));
                var customers = GridTests.Grid(d, "GaugeDropCustomers", "GaugeMeter", "[Customer]");
                // ORDER BY 1 puts Alpha before Beta, so Rows[1] is Beta; dropping it reruns the
                // queries for Beta, giving needle 30 and RangeEnd 100.
                Assert.Equal(DragDropEffects.Copy, Drag(gauge, "OnDragOver", customers.GridView.Rows[1]));
                Drag(gauge, "OnDragDrop", customers.GridView.Rows[1]);
                Assert.Equal(30f, Item<RadialGaugeNeedle>(gauge).Value);
                Assert.Equal(100, gauge.RangeEnd);
            }
        }

        // What WinForms raises on the gauge when the grid's row drag moves over it or ends on it.
        private static DragDropEffects Drag(RadRadialGauge gauge, string strEvent, GridViewRowInfo row)
        {
            // The DataObject wraps the row itself; Copy and Move are the allowed effects and
            // Effect starts as None, so the returned Effect is whatever the gauge's handler chose.
            var e = new DragEventArgs(new DataObject(row), 0, 0, 0, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
            typeof(Control).GetMethod(strEvent, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gauge, new object[] { e });
            return e.Effect;
        }

        [Fact]
        public void LayoutSavedToAFileIsLoadedAgain()
        {
            using (var d = new Dashboard())
            {
                var gauge = Gauge(d, "GaugeLayout");
                Set(d, "Needle", "THICKNESS", "9");
                InfoCenterControl.fill(d.W);
                string file = TempFile.Named(".xml");
                // Each queued name answers one file dialog, so another name is queued before the
                // load.
                ScriptedDialogs.FileNames.Enqueue(file);
                InfoCenterControl.current_panel_settings_save(d.W);
                Set(d, "Meter", "STARTANGLE", "90");
                Set(d, "Needle", "THICKNESS", "2");
                ScriptedDialogs.FileNames.Enqueue(file);
                InfoCenterControl.current_panel_settings_load(d.W);
                // StartAngle 180 and CenterOffsetY 0.5 are what the file holds, since STARTANGLE
                // was not set before the save; the load replaces the later 90 and thickness 2.
                Assert.Equal(180, gauge.StartAngle);
                Assert.Equal(0.5, gauge.CenterOffsetY);
                Assert.Equal(9f, Item<RadialGaugeNeedle>(gauge).Thickness);
                // The needle still shows Alpha's 64, so loading the layout leaves the bound value
                // alone.
                Assert.Equal(64f, Item<RadialGaugeNeedle>(gauge).Value);
            }
        }
    }
}

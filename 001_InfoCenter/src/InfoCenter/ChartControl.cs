/*
 * Hosts a Telerik RadChartView that fills the control and turns named series into chart series,
 * each loaded from its own OLE DB query. add_element and add_series create a series for a
 * chart-type keyword, pick the chart area type and can store an SQL command under the upper-cased
 * series name. fill runs create_sub_series, then calls update_properties and bind_element for each
 * series; bind_element opens a connection, runs the prepared command and binds the reader to the
 * series. refresh_data either clears the chart (when sub-series were found) or refills it. The
 * other members build the palette context menu and save it to XML settings, and handle printing,
 * PDF export, mailing the PDF, copying an image to the clipboard and forwarding mouse clicks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using Microsoft.Win32;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.Data;
using CustomLocalization;
using Telerik.WinControls.Localization;
using Telerik.Windows.Zip;
using System.Xml;
using Telerik.WinControls.Themes;
using Telerik.Charting;
using System.Globalization;


namespace InfoCenter
{
    public partial class ChartControl : InfoCenterControlBase
    {

        public delegate void MouseClickEventHandler(object sender, MouseEventArgs e);
        /// <summary>
        /// Raised by chartControl1_MouseClick for each click on the chart, with the position
        /// replaced by the cursor's screen position.
        /// </summary>
        public event MouseClickEventHandler MouseClick;

        /// <summary>
        /// Created in InitializeComponent, docked to fill the control and assigned to DataControl
        /// in the constructor.
        /// </summary>
        private Telerik.WinControls.UI.RadChartView chartControl1;

        /// <summary>
        /// Emptied by clear() and by release_resources when the control is disposed.
        /// </summary>
        private readonly ListDictionary m_CenterMarks;

        /// <summary>
        /// Emptied by release_resources when the control is disposed.
        /// </summary>
        private readonly ListDictionary m_Exploded;

        private readonly Dictionary<string, int> m_Transparency;

        private readonly Dictionary<string, uint> m_Flags;

        /// <summary>
        /// Set at the start of every bind_element call, before the lookup, so it holds the
        /// requested ID even when no series of that name exists.
        /// </summary>
        private string m_latestBoundSeries;

        /// <summary>
        /// Uses '.' as the decimal separator, so numbers formatted or parsed with it do not depend
        /// on the current culture.
        /// </summary>
        private NumberFormatInfo m_PropertyProvider;

        /// <summary>
        /// Read by refresh_data to choose between clearing the chart and refilling it.
        /// </summary>
        private bool m_blSubSeriesFound;

        /// <summary>
        /// Reset to false by the constructor and by clear().
        /// </summary>
        private bool m_blSubSeriesCreated;

        /// <summary>
        /// Static, so all instances share one palette catalogue keyed by palette name.
        /// modify_context_menue builds its menu from it and menuPalette looks up the clicked entry
        /// in it.
        /// </summary>
        static Dictionary<string, ChartPalette> c_ChartPalettes;


        #region construction/destruction: extensions

        /// <summary>
        /// The order matters: the tables are created first, InitializeComponent must run before
        /// DataControl is assigned and before the chart events are hooked, otherwise chartControl1
        /// would still be null.
        /// </summary>
        public ChartControl(InfoCenterBase _base) : base(_base)
        {
            m_CenterMarks = new ListDictionary();
            m_Exploded = new ListDictionary();
            m_Transparency = new Dictionary<string, int>();
            m_Flags = new Dictionary<string, uint>();

            m_latestBoundSeries = "";
            m_PropertyProvider = new NumberFormatInfo { NumberDecimalSeparator = "." };

            m_blSubSeriesCreated = false;
            m_blSubSeriesFound = false;

            InitializeComponent();

            DataControl = chartControl1;

            // Only the first constructor that finds the catalogue null or empty fills it. Each
            // entry pairs a display name with a Telerik KnownPalette and a resource image; "as
            // Image" yields null when the resource is missing or not an image, and the menu then
            // shows that entry without an icon.
            if (c_ChartPalettes == null || c_ChartPalettes.Count == 0)
            {
                c_ChartPalettes = new Dictionary<string, ChartPalette>();
                c_ChartPalettes.Add("Arctic", new ChartPalette("Arctic", Telerik.WinControls.UI.KnownPalette.Arctic, Resources.GetObject("Palette.Arctic.Image") as Image));
                c_ChartPalettes.Add("Autumn", new ChartPalette("Autumn", Telerik.WinControls.UI.KnownPalette.Autumn, Resources.GetObject("Palette.Autumn.Image") as Image));
                c_ChartPalettes.Add("Cold", new ChartPalette("Cold", Telerik.WinControls.UI.KnownPalette.Cold, Resources.GetObject("Palette.Cold.Image") as Image));
                c_ChartPalettes.Add("Flower", new ChartPalette("Flower", Telerik.WinControls.UI.KnownPalette.Flower, Resources.GetObject("Palette.Flower.Image") as Image));
                c_ChartPalettes.Add("Forest", new ChartPalette("Forest", Telerik.WinControls.UI.KnownPalette.Forest, Resources.GetObject("Palette.Forest.Image") as Image));
                c_ChartPalettes.Add("Grayscale", new ChartPalette("Grayscale", Telerik.WinControls.UI.KnownPalette.Grayscale, Resources.GetObject("Palette.Grayscale.Image") as Image));
                c_ChartPalettes.Add("Ground", new ChartPalette("Ground", Telerik.WinControls.UI.KnownPalette.Ground, Resources.GetObject("Palette.Ground.Image") as Image));
                c_ChartPalettes.Add("Lilac", new ChartPalette("Lilac", Telerik.WinControls.UI.KnownPalette.Lilac, Resources.GetObject("Palette.Lilac.Image") as Image));
                c_ChartPalettes.Add("Metro", new ChartPalette("Metro", Telerik.WinControls.UI.KnownPalette.Metro, Resources.GetObject("Palette.Metro.Image") as Image));
                c_ChartPalettes.Add("Natural", new ChartPalette("Natural", Telerik.WinControls.UI.KnownPalette.Natural, Resources.GetObject("Palette.Natural.Image") as Image));
                c_ChartPalettes.Add("Pastel", new ChartPalette("Pastel", Telerik.WinControls.UI.KnownPalette.Pastel, Resources.GetObject("Palette.Pastel.Image") as Image));
                c_ChartPalettes.Add("Rainbow", new ChartPalette("Rainbow", Telerik.WinControls.UI.KnownPalette.Rainbow, Resources.GetObject("Palette.Rainbow.Image") as Image));
                c_ChartPalettes.Add("Spring", new ChartPalette("Spring", Telerik.WinControls.UI.KnownPalette.Spring, Resources.GetObject("Palette.Spring.Image") as Image));
                c_ChartPalettes.Add("Summer", new ChartPalette("Summer", Telerik.WinControls.UI.KnownPalette.Summer, Resources.GetObject("Palette.Summer.Image") as Image));
                c_ChartPalettes.Add("Warm", new ChartPalette("Warm", Telerik.WinControls.UI.KnownPalette.Warm, Resources.GetObject("Palette.Warm.Image") as Image));
                c_ChartPalettes.Add("Windows8", new ChartPalette("Windows8", Telerik.WinControls.UI.KnownPalette.Windows8, Resources.GetObject("Palette.Windows8.Image") as Image));
                c_ChartPalettes.Add("Sun", new ChartPalette("Sun", Telerik.WinControls.UI.KnownPalette.Sun, Resources.GetObject("Palette.Sun.Image") as Image));
                c_ChartPalettes.Add("Material", new ChartPalette("Material", Telerik.WinControls.UI.KnownPalette.Material, Resources.GetObject("Palette.Material.Image") as Image));
                c_ChartPalettes.Add("Fluent", new ChartPalette("Fluent", Telerik.WinControls.UI.KnownPalette.Fluent, Resources.GetObject("Palette.Fluent.Image") as Image));
            }

            // Pan and zoom are turned on, and three chart events are hooked: legend item creation,
            // context-menu opening (cancelled) and label formatting (transparent labels).
            chartControl1.ShowPanZoom = true;
            chartControl1.ChartElement.LegendElement.VisualItemCreating += LegendElement_VisualItemCreating;
            chartControl1.ContextMenuOpening += chartControl1_ContextMenuOpening;
            chartControl1.LabelFormatting += chartControl1_LabelFormatting;

            // GC.KeepAlive(this) keeps the instance reachable up to this point; the same call ends
            // most methods of the class.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Empties the four lookup tables. It is called only from Dispose, on the disposing path.
        /// </summary>
        void release_resources()
        {
            m_CenterMarks.Clear();
            m_Exploded.Clear();
            m_Transparency.Clear();
            m_Flags.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The try/finally makes sure base.Dispose(true) runs even if clearing the tables throws.
        /// The finalizer path (disposing false) goes straight to the base without touching managed
        /// objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    release_resources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }


        #endregion


        /// <summary>
        /// Builds the chart inside BeginInit/EndInit and SuspendLayout/ResumeLayout, so its
        /// properties are applied as one batch. It also hooks the chart's MouseClick to
        /// chartControl1_MouseClick. The 777x411 size is only the starting size, because both the
        /// chart and the control dock to fill.
        /// </summary>
        void InitializeComponent()
        {
            this.chartControl1 = new Telerik.WinControls.UI.RadChartView();
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // chartControl1
            // 
            this.chartControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartControl1.Location = new System.Drawing.Point(0, 0);
            this.chartControl1.Name = "chartControl1";
            this.chartControl1.Size = new System.Drawing.Size(777, 411);
            this.chartControl1.TabIndex = 0;
            this.chartControl1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.chartControl1_MouseClick);
            // 
            // ChartControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(777, 411);
            this.Controls.Add(chartControl1);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Name = "ChartControl";
            this.Text = "ChartControl";
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Returns the first LinearAxis with AxisType.Second on the right side of the chart, or
        /// null. With fewer than three axes it returns null without scanning. The series argument
        /// is used only to reject series that are not Cartesian.
        /// </summary>
        protected LinearAxis GetYAxis2(ChartSeries series)
        {
            if (chartControl1.Axes.Count < 3)
            {
                GC.KeepAlive(this);
                return null;
            }

            if (!(series is CartesianSeries))
                return null;

            LinearAxis xAxis = null;
            LinearAxis axis;
            foreach (var registeredAxis in chartControl1.Axes)
            {

                axis = registeredAxis as LinearAxis;
                if (axis == null)
                    continue;

                if (axis.AxisType == AxisType.Second && axis.HorizontalLocation == AxisHorizontalLocation.Right)
                {
                    xAxis = axis;
                    break;
                }
            }


            GC.KeepAlive(this);
            return xAxis;
        }

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected void raise_MouseClick(object sender, MouseEventArgs e)
        {
            MouseClickEventHandler handler = MouseClick;
            if (handler != null)
                handler(sender, e);
        }


        /// <summary>
        /// Forwards to add_series with no SQL command and returns its result, which the shown
        /// add_series always sets to 0.
        /// </summary>
        public override int add_element(string strElement, string strType)
        {
            int nReturn = add_series(strElement.ToUpper(), strType, null);

            GC.KeepAlive(this);
            return nReturn;
        }

        /// <summary>
        /// Maps a chart-type keyword to a Telerik series and binds its members to fixed column
        /// names. XValue is the category or x value, YValue is the value or y value, YValue2 is the
        /// second value (bubble size, range high), and OValue/HValue/LValue/CValue are
        /// open/high/low/close. An unknown keyword falls through to a plain line series.
        /// </summary>
        public int add_series(string strSeries, string strType, string strCommand)
        {
            ChartSeries series;
            // Upper-cased like the keys bind_element, get_SQLCommand and set_property use.
            strSeries = strSeries.ToUpper();
            string strTypes = strType.ToUpper();
            // For example, add_series("sales", "bar", ...) stores "BAR" under "SALES::CHARTTYPE".
            // The type is recorded before the dispatch below, so an unknown keyword is stored as
            // given even though a line series is built for it.
            Properties[strSeries + "::CHARTTYPE"] = strTypes; // this series is of type CHARTTYPE no matter what toplevel choice was made

            // POINT and FASTPOINT both build the same ScatterSeries with the same x and y members.
            if (strTypes == "POINT")
            {
                series = new ScatterSeries(); ;
                ((ScatterSeries)series).XValueMember = "XValue";
                ((ScatterSeries)series).YValueMember = "YValue";
            }
            else if (strTypes == "FASTPOINT")
            {
                series = new ScatterSeries(); ;
                ((ScatterSeries)series).XValueMember = "XValue";
                ((ScatterSeries)series).YValueMember = "YValue";
            }
            else if (strTypes == "BUBBLE")
            {
                series = new BubbleSeries();
                ((BubbleSeries)series).XValueMember = "XValue";
                ((BubbleSeries)series).YValueMember = "YValue";
                ((BubbleSeries)series).ValueMember = "YValue2";
            }
            else if (strTypes == "LINE")
            {
                series = new LineSeries();
                ((LineSeries)series).CategoryMember = "XValue";
                ((LineSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "SPLINE")
            {
                // SPLINE differs from LINE only in the Spline flag; SPLINEAREA and SPLINERANGE
                // below follow the same pattern.
                series = new LineSeries();
                ((LineSeries)series).Spline = true;
                ((LineSeries)series).CategoryMember = "XValue";
                ((LineSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "STEPLINE")
            {
                series = new SteplineSeries();
                ((SteplineSeries)series).CategoryMember = "XValue";
                ((SteplineSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "FASTLINE")
            {
                series = new FastLineSeries();
                ((FastLineSeries)series).CategoryMember = "XValue";
                ((FastLineSeries)series).ValueMember = "YValue";
            }

            else if (strTypes == "BAR")
            {
                // BAR and COLUMN build identical BarSeries. The STACKED variants set CombineMode
                // to Stack (values piled per category) or Stack100 (each category scaled to 100
                // percent).
                series = new BarSeries();
                ((BarSeries)series).CategoryMember = "XValue";
                ((BarSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "STACKEDBAR")
            {
                series = new BarSeries();
                ((BarSeries)series).CombineMode = ChartSeriesCombineMode.Stack;
                ((BarSeries)series).CategoryMember = "XValue";
                ((BarSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "STACKEDBAR100")
            {
                series = new BarSeries();
                ((BarSeries)series).CombineMode = ChartSeriesCombineMode.Stack100;
                ((BarSeries)series).CategoryMember = "XValue";
                ((BarSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "COLUMN")
            {
                series = new BarSeries();
                ((BarSeries)series).CategoryMember = "XValue";
                ((BarSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "STACKEDCOLUMN")
            {
                series = new BarSeries();
                ((BarSeries)series).CombineMode = ChartSeriesCombineMode.Stack;
                ((BarSeries)series).CategoryMember = "XValue";
                ((BarSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "STACKEDCOLUMN100")
            {
                series = new BarSeries();
                ((BarSeries)series).CombineMode = ChartSeriesCombineMode.Stack100;
                ((BarSeries)series).CategoryMember = "XValue";
                ((BarSeries)series).ValueMember = "YValue";
            }

            else if (strTypes == "AREA")
            {
                series = new AreaSeries();
                ((AreaSeries)series).CategoryMember = "XValue";
                ((AreaSeries)series).ValueMember = "YValue";
            }

            else if (strTypes == "SPLINEAREA")
            {
                series = new AreaSeries();
                ((AreaSeries)series).Spline = true;
                ((AreaSeries)series).CategoryMember = "XValue";
                ((AreaSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "STACKEDAREA")
            {
                series = new AreaSeries();
                ((AreaSeries)series).CombineMode = ChartSeriesCombineMode.Stack;
                ((AreaSeries)series).CategoryMember = "XValue";
                ((AreaSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "STACKEDAREA100")
            {
                series = new AreaSeries();
                ((AreaSeries)series).CombineMode = ChartSeriesCombineMode.Stack100;
                ((AreaSeries)series).CategoryMember = "XValue";
                ((AreaSeries)series).ValueMember = "YValue";
            }

            else if (strTypes == "PIE")
            {
                // For pie and doughnut the XValue column supplies the legend titles instead of a
                // category axis.
                series = new PieSeries();
                ((PieSeries)series).LegendTitleMember = "XValue";
                ((PieSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "DOUGHNUT")
            {
                // Casting the DonutSeries to PieSeries relies on DonutSeries deriving from
                // PieSeries; for the same reason the pie check below also switches the area to Pie
                // for doughnuts.
                series = new DonutSeries();
                ((PieSeries)series).LegendTitleMember = "XValue";
                ((PieSeries)series).ValueMember = "YValue";
            }

            else if (strTypes == "STOCK")
            {
                // STOCK and CANDLESTICK read the four price columns under the same names; only the
                // drawn shape differs.
                series = new OhlcSeries();
                ((OhlcSeries)series).CategoryMember = "XValue";
                ((OhlcSeries)series).CloseValueMember = "CValue";
                ((OhlcSeries)series).OpenValueMember = "OValue";
                ((OhlcSeries)series).HighValueMember = "HValue";
                ((OhlcSeries)series).LowValueMember = "LValue";
            }
            else if (strTypes == "CANDLESTICK")
            {
                series = new CandlestickSeries();
                ((CandlestickSeries)series).CategoryMember = "XValue";
                ((CandlestickSeries)series).CloseValueMember = "CValue";
                ((CandlestickSeries)series).OpenValueMember = "OValue";
                ((CandlestickSeries)series).HighValueMember = "HValue";
                ((CandlestickSeries)series).LowValueMember = "LValue";
            }

            else if (strTypes == "RANGE")
            {
                // Range types take their low bound from YValue and their high bound from YValue2.
                // RANGEBAR and RANGECOLUMN build the same RangeBarSeries.
                series = new RangeSeries();
                ((RangeSeries)series).CategoryMember = "XValue";
                ((RangeSeries)series).LowMember = "YValue";
                ((RangeSeries)series).HighMember = "YValue2";
            }
            else if (strTypes == "SPLINERANGE")
            {
                series = new RangeSeries();
                ((RangeSeries)series).Spline = true;
                ((RangeSeries)series).CategoryMember = "XValue";
                ((RangeSeries)series).LowMember = "YValue";
                ((RangeSeries)series).HighMember = "YValue2";
            }
            else if (strTypes == "RANGEBAR")
            {
                series = new RangeBarSeries();
                ((RangeBarSeries)series).CategoryMember = "XValue";
                ((RangeBarSeries)series).LowMember = "YValue";
                ((RangeBarSeries)series).HighMember = "YValue2";
            }
            else if (strTypes == "RANGECOLUMN")
            {
                series = new RangeBarSeries();
                ((RangeBarSeries)series).CategoryMember = "XValue";
                ((RangeBarSeries)series).LowMember = "YValue";
                ((RangeBarSeries)series).HighMember = "YValue2";
            }

            else if (strTypes == "RADAR")
            {
                series = new RadarPointSeries();
                ((RadarPointSeries)series).CategoryMember = "XValue";
                ((RadarPointSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "POLAR")
            {
                // For polar series the radius comes from the XValue column and the angle from the
                // YValue column.
                series = new PolarPointSeries();
                ((PolarPointSeries)series).ValueMember = "XValue";
                ((PolarPointSeries)series).AngleMember = "YValue";
            }
            else if (strTypes == "ERRORBAR")
            {
                // ERRORBAR, BOXPLOT, RENKO, THREELINEBREAK, KAGI and POINTANDFIGURE all build the
                // same CandlestickSeries with the same members, so they are drawn identically as
                // candlesticks.
                series = new CandlestickSeries();
                ((CandlestickSeries)series).CategoryMember = "XValue";
                ((CandlestickSeries)series).ValueMember = "YValue";
                ((CandlestickSeries)series).CloseValueMember = "CValue";
                ((CandlestickSeries)series).OpenValueMember = "OValue";
                ((CandlestickSeries)series).HighValueMember = "HValue";
                ((CandlestickSeries)series).LowValueMember = "LValue";
            }
            else if (strTypes == "BOXPLOT")
            {
                series = new CandlestickSeries();
                ((CandlestickSeries)series).CategoryMember = "XValue";
                ((CandlestickSeries)series).ValueMember = "YValue";
                ((CandlestickSeries)series).CloseValueMember = "CValue";
                ((CandlestickSeries)series).OpenValueMember = "OValue";
                ((CandlestickSeries)series).HighValueMember = "HValue";
                ((CandlestickSeries)series).LowValueMember = "LValue";
            }
            else if (strTypes == "RENKO")
            {
                series = new CandlestickSeries();
                ((CandlestickSeries)series).CategoryMember = "XValue";
                ((CandlestickSeries)series).ValueMember = "YValue";
                ((CandlestickSeries)series).CloseValueMember = "CValue";
                ((CandlestickSeries)series).OpenValueMember = "OValue";
                ((CandlestickSeries)series).HighValueMember = "HValue";
                ((CandlestickSeries)series).LowValueMember = "LValue";
            }
            else if (strTypes == "THREELINEBREAK")
            {
                series = new CandlestickSeries();
                ((CandlestickSeries)series).CategoryMember = "XValue";
                ((CandlestickSeries)series).ValueMember = "YValue";
                ((CandlestickSeries)series).CloseValueMember = "CValue";
                ((CandlestickSeries)series).OpenValueMember = "OValue";
                ((CandlestickSeries)series).HighValueMember = "HValue";
                ((CandlestickSeries)series).LowValueMember = "LValue";
            }
            else if (strTypes == "KAGI")
            {
                series = new CandlestickSeries();
                ((CandlestickSeries)series).CategoryMember = "XValue";
                ((CandlestickSeries)series).ValueMember = "YValue";
                ((CandlestickSeries)series).CloseValueMember = "CValue";
                ((CandlestickSeries)series).OpenValueMember = "OValue";
                ((CandlestickSeries)series).HighValueMember = "HValue";
                ((CandlestickSeries)series).LowValueMember = "LValue";
            }
            else if (strTypes == "POINTANDFIGURE")
            {
                series = new CandlestickSeries();
                ((CandlestickSeries)series).CategoryMember = "XValue";
                ((CandlestickSeries)series).ValueMember = "YValue";
                ((CandlestickSeries)series).CloseValueMember = "CValue";
                ((CandlestickSeries)series).OpenValueMember = "OValue";
                ((CandlestickSeries)series).HighValueMember = "HValue";
                ((CandlestickSeries)series).LowValueMember = "LValue";
            }

            else if (strTypes == "FUNNEL")
            {
                // FUNNEL and PYRAMID build the same FunnelSeries; XValue supplies the segment
                // labels.
                series = new FunnelSeries();
                ((FunnelSeries)series).DisplayMember = "XValue";
                ((FunnelSeries)series).ValueMember = "YValue";
            }
            else if (strTypes == "PYRAMID")
            {
                series = new FunnelSeries();
                ((FunnelSeries)series).DisplayMember = "XValue";
                ((FunnelSeries)series).ValueMember = "YValue";
            }


            else
            {
                series = new LineSeries();
                ((LineSeries)series).CategoryMember = "XValue";
                ((LineSeries)series).ValueMember = "YValue";
            }

            // The IsSubclassOf-or-equal test matches exactly what "is CartesianSeries" would. The
            // area is set to Cartesian only while the chart has no axes, so the first Cartesian
            // series decides the area. Adding more series leaves it as it is.
            if (series.GetType().IsSubclassOf(typeof(CartesianSeries)) || series.GetType() == typeof(CartesianSeries))
            {
                if (chartControl1.Axes.Count == 0)
                    chartControl1.AreaType = ChartAreaType.Cartesian;

                chartControl1.ShowSmartLabels = true;
                ((CartesianSeries)series).LegendTitle = strSeries;
            }

            // Adding a pie, funnel or polar series switches the whole chart's area type, so the
            // most recently added series of these kinds decides it.
            if (series.GetType().IsSubclassOf(typeof(PieSeries)) || series.GetType() == typeof(PieSeries))
            {
                if (chartControl1.AreaType != ChartAreaType.Pie)
                    chartControl1.AreaType = ChartAreaType.Pie;
            }

            if (series.GetType().IsSubclassOf(typeof(FunnelSeries)) || series.GetType() == typeof(FunnelSeries))
            {
                if (chartControl1.AreaType != ChartAreaType.Funnel)
                    chartControl1.AreaType = ChartAreaType.Funnel;
            }

            if (series.GetType().IsSubclassOf(typeof(PolarSeries)) || series.GetType() == typeof(PolarSeries))
            {
                if (chartControl1.AreaType != ChartAreaType.Polar)
                    chartControl1.AreaType = ChartAreaType.Polar;
            }

            // The name is set before the series is added, and bind_element finds series by this
            // upper-cased name. Adding the same name twice gives two series, and bind_element only
            // ever binds the first.
            series.Name = strSeries;
            chartControl1.Series.Add(series);

            // Once the chart has axes, the first one wraps long category labels onto several lines
            // instead of overlapping them.
            if (series.GetType().IsSubclassOf(typeof(CartesianSeries)) || series.GetType() == typeof(CartesianSeries))
            {
                if (chartControl1.Axes.Count > 0)
                {
                    var axis = chartControl1.Axes[0] as CartesianAxis;
                    if (axis != null)
                        axis.LabelFitMode = AxisLabelFitMode.MultiLine;
                }
            }

            // A null or empty command leaves any command already stored for this series name
            // untouched.
            if (!String.IsNullOrEmpty(strCommand))
                SQLCommands[strSeries] = strCommand;
            
            GC.KeepAlive(this);
            return 0;
        }


        /// <summary>
        /// Returns false only when the control is destroyed or the chart is missing. Otherwise it
        /// returns true, whether or not a Palette attribute was written. The attribute holds the
        /// palette name, which LoadSettings reads back.
        /// </summary>
        public override bool SaveSettings(XmlElement xmlNode)
        {
            if (ControlDestroyed)
                return false;

            if (chartControl1 == null)
                return false;

            if (chartControl1.Area != null && chartControl1.Area.View != null && chartControl1.Area.View.Palette != null)
            {
                 string attributeName = "Palette";
                xmlNode.SetAttribute(attributeName, chartControl1.Area.View.Palette.Name);


                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Restores the palette saved by SaveSettings through KnownPalette.LoadPalette, unless the
        /// ::IGNOREUSERSETTINGS property is true. A null node or a missing Palette attribute leaves
        /// the current palette in place.
        /// </summary>
        public override void LoadSettings(XmlElement xmlNode)
        {
            if (chartControl1 != null && chartControl1.Area != null && chartControl1.Area.View != null)
            {
                if (xmlNode != null)
                {
                    if (!PropertyValueIsTrue("::IGNOREUSERSETTINGS"))
                    {
                        string paletteName = "Palette";

                        if (xmlNode.Attributes[paletteName] != null)
                        {
                            var attributeName = "Palette";
                            chartControl1.Area.View.Palette = KnownPalette.LoadPalette(xmlNode.Attributes[attributeName].Value);
                        }
                    }
                    GC.KeepAlive(this);
                }
            }
            else
                GC.KeepAlive(this);
        }

        /// <summary>
        /// Binds the whole chart to a pivot grid instead of per-series queries, and turns on the
        /// legend. If the chart has axes, the first axis shows its labels rotated to 315 degrees.
        /// Any exception is swallowed, so a failure can leave the legend set while the binding or
        /// rotation is not applied.
        /// </summary>
        public void bind_pivot(RadPivotGrid pivotGrid)
        {
            try
            {
                chartControl1.ShowLegend = true;
                chartControl1.DataSource = pivotGrid;

                if (chartControl1.Axes.Count > 0)
                {
                    chartControl1.Axes[0].LabelFitMode = AxisLabelFitMode.Rotate;
                    chartControl1.Axes[0].LabelRotationAngle = 315;
                }

            }
            catch (Exception)
            {

            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Steps are lookup, connection, SQL check, query and bind, then timer restart. Each
        /// failing step logs, shows a localized error text in the chart and returns the error code.
        /// A missing series returns 0 without an error, and success returns 0.
        /// </summary>
        public override int bind_element(string SeriesID)
        {
            // Series are matched on the upper-cased ID with an exact string compare; add_series
            // stores the names upper-cased.
            SeriesID = SeriesID.ToUpper();
            // Clearing the message first means a caller reading m_strErrorMsg after a successful
            // call sees an empty string.
            m_strErrorMsg = "";
            m_latestBoundSeries = SeriesID;

            ChartSeries series = null;
            try
            {
                // The lookup is wrapped so that an exception while enumerating leaves series null
                // and takes the "not found" path.
                foreach (var chartSeries in chartControl1.Series)
                {
                    if (chartSeries.Name == SeriesID)
                    {
                        series = chartSeries;
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }

            if (series == null)
            {
                GC.KeepAlive(this);
                return 0; // dann halt nicht
            }


            OleDbConnection objConnection = null;
           

            try
            {
                // The connection string is fetched per series, so series can read from different
                // sources. If it cannot be opened, the message has the form "<exception type>:
                // <message>" and is logged under "CHART" with this code.
                objConnection = new OleDbConnection(get_ConnectionString(SeriesID));
                objConnection.Open();
            }
            catch (Exception e)
            {
                string strMessage = e.GetType().ToString() + ": " + e.Message;
                m_strErrorMsg = strMessage;
                m_nErrorCode = 268435457;
                infoCenterBase.SysLog(strMessage, "CHART", 268435457, 3);
                chartControl1.ChartElement.Text = CommonLocalizationProvider.CurrentProvider.GetLocalizedString(("Error occured on request!"));
                
                GC.KeepAlive(this);
                return m_nErrorCode;
            }

            // The SQL check comes after the connection was opened, so the connection must be
            // closed here before returning. The logged text names InfoCenterActionID.
            if (String.IsNullOrEmpty(get_SQLCommand(SeriesID)))
            {
                objConnection.Close();
                
                string strErrorText = "Konfigurationsfehler: es wurde kein SQL Skript zum Diagramm '" + InfoCenterActionID + "' gefunden!";
                m_strErrorMsg = strErrorText;
                m_nErrorCode = 268435458;
                infoCenterBase.SysLog(strErrorText, "CHART", 268435458, 3);
                chartControl1.ChartElement.Text = CommonLocalizationProvider.CurrentProvider.GetLocalizedString(("Error occured on request!"));
              
                GC.KeepAlive(this);
                return m_nErrorCode;
            }

            try
            {
                // When a sub-series value exists for this series, it is passed as the single
                // positional "?" parameter, because OLE DB binds parameters by position.
                // CommandBehavior.CloseConnection closes the connection together with the reader,
                // so the later Close on the connection finds it already closed.
                var command = new OleDbCommand(get_SQLCommandPrepared(SeriesID), objConnection);
                command.CommandTimeout = CommandTimeout;
                if (m_SubSeriesValues.ContainsKey(SeriesID))
                    command.Parameters.Add(new OleDbParameter("?", m_SubSeriesValues[SeriesID]));
                OleDbDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);

                // The reader is assigned as the series' data source and closed right afterwards,
                // before the connection is closed.
                series.DataSource = reader;
                reader.Close();
                objConnection.Close();

                // CreateSubKey opens the current-user key, creating it if missing. The handle is
                // closed at once, and any failure is ignored, so this block never changes the
                // result.
                RegistryKey subkey = null;
                try
                {
                    var subkeyName = "Software\\infra.NET\\Client\\Settings\\UI\\ChartControl";
                    subkey = Registry.CurrentUser.CreateSubKey(subkeyName, RegistryKeyPermissionCheck.ReadWriteSubTree); 
                }
                catch (Exception)
                {
                    subkey = null;
                }
                if (subkey != null)
                    subkey.Close();

                
                // A series' timer is restarted only after its query and binding succeeded; the
                // failure paths return without starting it.
                if (Timers.ContainsKey(SeriesID))
                    Timers[SeriesID].Start();
            }
            catch (Exception e)
            {
                // A failing query or binding uses the same error code as a missing SQL command,
                // but the logged message carries the exception type and text.
                string strMessage = e.GetType().ToString() + ": " + e.Message;
                m_strErrorMsg = strMessage;
                m_nErrorCode = 268435458;
                infoCenterBase.SysLog(strMessage, "CHART", 268435458, 3);
                chartControl1.ChartElement.Text = CommonLocalizationProvider.CurrentProvider.GetLocalizedString(("Error occured on request!"));
                
                // On a failed query the series is removed from the chart and disposed. A later
                // fill no longer sees it unless it is added again. Errors during this cleanup are
                // ignored so the error code still reaches the caller; the chart's updates are
                // resumed after it either way.
                try
                {
                    chartControl1.SuspendUpdate();
                    objConnection.Close();
                    chartControl1.Series.Remove(series);
                    if (series != null)
                        series.Dispose();

                }
                catch (Exception)
                {
                }
                chartControl1.ResumeUpdate();

                
                GC.KeepAlive(this);
                return m_nErrorCode;
            }

            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// The names are copied to a list first because bind_element removes a series whose query
        /// fails, which would break enumeration over chartControl1.Series. Every bind_element
        /// resets m_strErrorMsg, so after fill it describes only the last series. The method itself
        /// always returns 0.
        /// </summary>
        public override int fill()
        {
            create_sub_series();

            var seriesNames = new List<string>();

            foreach (ChartSeries series in chartControl1.Series)
                seriesNames.Add(series.Name);

            foreach(var seriesName in seriesNames)
            {
                update_properties(seriesName);
                bind_element(seriesName);
            }
            return 0;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the condition reads (visible selection and no
        /// ::AUTOEXECUTE) or ::NOAUTOEXECUTE. In that case nothing happens unless the base is
        /// refreshing. Otherwise the sub-series branch saves local settings on manual refresh and
        /// clears the chart. Only when no sub-series were found does it refill and return true.
        /// </summary>
        public override bool refresh_data()
        {
            if (m_blSubSeriesFound)
            {
               if(has_visible_selection() && ! Properties.ContainsKey("::AUTOEXECUTE") || Properties.ContainsKey("::NOAUTOEXECUTE")) 
                {
                    if (infoCenterBase.is_refreshing == false)
                        return false;
                }

                if (ManualRefresh)
                    save_local_settings();

                clear();
                return false;
            }
            else
            {
                fill();
                return true;
            }
        }

        /// <summary>
        /// Removes all series, the title and the error state, and allows sub-series to be created
        /// again. Properties and SQLCommands are not touched, so a series added again under the
        /// same name finds its earlier command and properties.
        /// </summary>
        public void clear()
        {
            m_blSubSeriesCreated = false;

            m_strErrorMsg = "";
            m_nErrorCode = 0;
            m_CenterMarks.Clear();

            chartControl1.Title = "";
            chartControl1.Series.Clear();

            chartControl1.Update();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The pointer must point to a zero-terminated byte string; new string(sbyte*) reads up to
        /// that terminator.
        /// </summary>
        public unsafe void set_name(sbyte* pszText)
        {
            chartControl1.Name = new string(pszText);
            GC.KeepAlive(this);
        }

        public void set_focus()
        {
            chartControl1.Focus();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Identical to clear().
        /// </summary>
        public void reset()
        {
            clear();
        }


        /// <summary>
        /// Appends a separator and a "Palette" submenu with one item per catalogue palette. Item
        /// texts are localized through the pivot-grid provider, and menuPalette compares the
        /// clicked text against the same provider's output, so both places must keep using the same
        /// provider.
        /// </summary>
        public override bool modify_context_menue(ref RadContextMenu menue)
        {
            var menueitemSeparator = new RadMenuSeparatorItem();

            var paletteItem = new RadMenuItem();

            menue.Items.Add(menueitemSeparator);

            string strPalette = "&Palette";
            paletteItem.Text = LocalizationProvider<PivotGridLocalizationProvider>.CurrentProvider.GetLocalizedString((strPalette));

            menue.Items.Add(paletteItem);
            foreach (ChartPalette chartPalette in c_ChartPalettes.Values)
            {
                var paletteMenuItem = new RadMenuItem();
                paletteMenuItem.Text = LocalizationProvider<PivotGridLocalizationProvider>.CurrentProvider.GetLocalizedString((chartPalette.Name));
                if (chartPalette.Image != null)
                    paletteMenuItem.Image = chartPalette.Image;

                paletteMenuItem.Click += new EventHandler(this.menuPalette);

                paletteItem.Items.Add(paletteMenuItem);
            }
  
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Errors are shown to the user with the full exception text instead of being passed on.
        /// </summary>
        public override void Print()
        {
            try
            {
                chartControl1.PrintPreview();
            }
            catch (Exception ex)
            {
                string strMessage = "Error";
                RadMessageBox.Show(this, ex.ToString(), CommonLocalizationProvider.CurrentProvider.GetLocalizedString(strMessage), MessageBoxButtons.OK, RadMessageIcon.Error);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The success message appears only when ExportPDF(stream) returns true. The stream is
        /// closed after the try/catch whether export succeeded, returned false or threw.
        /// </summary>
        public override void ExportPDF()
        {
            var saveFileDialog = new Telerik.WinControls.RichTextEditor.UI.SaveFileDialog();
            saveFileDialog.SafeFileName = "infoCenter";
            saveFileDialog.Filter = "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*";

            if (saveFileDialog.ShowDialog())
            {
                Cursor.Current = Cursors.WaitCursor;

                Stream stream = null;
                try
                {

                    stream = saveFileDialog.OpenFile();

                    if (ExportPDF(stream))
                    {
                        Cursor.Current = Cursors.Default;

                        string strCaption;
                        string strMessage = @"Output";

                        strCaption = CommonLocalizationProvider.CurrentProvider.GetLocalizedString(@"'{0}' was saved");
                        RadMessageBox.Show(this, string.Format(strCaption, saveFileDialog.SafeFileName), CommonLocalizationProvider.CurrentProvider.GetLocalizedString(strMessage), MessageBoxButtons.OK, RadMessageIcon.Info);
                    }


                }
                catch (Exception ex)
                {
                    Cursor.Current = Cursors.Default;
                    string strMessage = "Error";
                    RadMessageBox.Show(this, ex.ToString(), CommonLocalizationProvider.CurrentProvider.GetLocalizedString(strMessage), MessageBoxButtons.OK, RadMessageIcon.Error);
                }

                if (stream != null)
                    stream.Close();

                Cursor.Current = Cursors.Default;

            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Without the mail component it only shows a notice. Otherwise it writes the chart as a
        /// PDF to a temporary file, sends it through the SendMailEx macro and deletes the file
        /// afterwards.
        /// </summary>
        public override void MailDocAttached()
        {
            string strMail = "infraMail";
            if (infoCenterBase.is_available(strMail) == false)
            {
                string strCaption = strMail;
                string strMessage = "This action requires the not installed component '" + strMail + "'.";

                RadMessageBox.Show(this, CommonLocalizationProvider.CurrentProvider.GetLocalizedString(strMessage), strCaption, MessageBoxButtons.OK, RadMessageIcon.Exclamation);

                GC.KeepAlive(this);
            }
            else
            {
                Cursor.Current = Cursors.WaitCursor;
                Stream stream = null;
                try
                {


                    // Each character not allowed in file names becomes "_", including the colons
                    // of the UTC "u" time. A Title of "Q1/Q2" yields a name starting with "Q1_Q2_"
                    // in the temporary folder.
                    string attachmentName = Path.GetTempPath() + string.Join("_", (Title + "_" + DateTime.UtcNow.ToString("u")).Split(Path.GetInvalidFileNameChars())) + ".pdf";

                    // FileMode.Create overwrites an existing file of the same name.
                    stream = File.Open(attachmentName, FileMode.Create);
                    if (ExportPDF(stream))
                    {
                        // The stream is closed and nulled before the macro runs, so the file is
                        // complete and unlocked when it is attached, and the later Close is
                        // skipped.
                        stream.Close();
                        stream = null;

                        Cursor.Current = Cursors.Default;

                        // GV_MAIL_BODY is emptied before the macro and cleared again afterwards.
                        // The macro's return text is kept as the error message.
                        infoCenterBase.set_gv("GV_MAIL_BODY", "", true);
                        m_strErrorMsg = infoCenterBase.do_macros("SendMailEx(,??,," + "\"" + Title + "\"" + ",," + attachmentName + ")");
                        infoCenterBase.set_gv("GV_MAIL_BODY", "");

                    }
                    try
                    {
                        // The temporary file is removed once the macro has returned; failures to
                        // delete it are ignored.
                        File.Delete(attachmentName);
                    }
                    catch (Exception)
                    { }




                }
                catch (Exception ex)
                {
                    Cursor.Current = Cursors.Default;
                    string strMessage = "Error";
                    RadMessageBox.Show(this, ex.ToString(), CommonLocalizationProvider.CurrentProvider.GetLocalizedString(strMessage), MessageBoxButtons.OK, RadMessageIcon.Error);
                }

                if (stream != null)
                    stream.Close();

                Cursor.Current = Cursors.Default;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Exports a 1024x1024 PNG into memory and puts it on the clipboard as a bitmap; any error
        /// is shown in a message box.
        /// </summary>
        public override void Clipboard()
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                MemoryStream stream = new MemoryStream();
                Size imageSize = new Size(1024, 1024);
                chartControl1.ExportToImage(stream, imageSize, System.Drawing.Imaging.ImageFormat.Png);

                // ExportToImage leaves the position at the end of the data, so it is rewound
                // before Bitmap reads it.
                stream.Position = 0;
                // The memory stream is not closed here; a Bitmap built from a stream needs that
                // stream for as long as the image is used.
                Bitmap image = new Bitmap(stream);

                System.Windows.Forms.Clipboard.SetData(System.Windows.Forms.DataFormats.Bitmap, image);
            }
            catch (Exception ex)
            {
                Cursor.Current = Cursors.Default;
                string strMessage = "Error";
                RadMessageBox.Show(this, ex.ToString(), CommonLocalizationProvider.CurrentProvider.GetLocalizedString(strMessage), MessageBoxButtons.OK, RadMessageIcon.Error);

            }

            Cursor.Current = Cursors.Default;

            GC.KeepAlive(this);
        }


        // C-Interface
        public void print(Int32 blPrompt)
        {

            // Only 1 shows the print dialog; any other value, including 0, prints without a
            // prompt.
            bool blPrint = blPrompt == 1 ? true : false;
            chartControl1.Print(blPrint);
            GC.KeepAlive(this);
        }

        public void printpreview()
        {
            // Unlike Print(), errors from the preview are not caught here.
            chartControl1.PrintPreview();
            GC.KeepAlive(this);
        }

        void chartControl1_MouseClick(object sender, MouseEventArgs e)
        {

            // The event's client coordinates are replaced by Cursor.Position, so MouseClick
            // subscribers receive screen coordinates. Button, click count and wheel delta are
            // kept.
            MouseEventArgs mouse = new MouseEventArgs(e.Button, e.Clicks, Cursor.Position.X, Cursor.Position.Y, e.Delta);

            raise_MouseClick(sender, mouse);

            var disp = mouse as IDisposable;
            if (disp != null)
                disp.Dispose();

            GC.KeepAlive(this);
        }


        /// <summary>
        /// Hooked in the constructor; it leaves each legend item as the chart creates it.
        /// </summary>
        void LegendElement_VisualItemCreating(object sender, LegendItemElementCreatingEventArgs e)
        {
        }

        void chartControl1_ContextMenuOpening(object sender, ChartViewContextMenuOpeningEventArgs e)
        {
            // Cancelling stops the chart's built-in context menu from opening.
            e.Cancel = true;
            GC.KeepAlive(this);
            return;
        }

        void chartControl1_LabelFormatting(object sender, ChartViewLabelFormattingEventArgs e)
        {
            // Data labels are drawn without a background fill or border.
            e.LabelElement.BackColor = Color.Transparent;
            e.LabelElement.BorderColor = Color.Transparent;
            GC.KeepAlive(this);
        }

        void menuPalette(object sender, EventArgs e)
        {
            // Nothing happens if the sender is not a menu item or the chart has no area or view.
            var menu = sender as RadMenuItem;
            if (menu != null)
            {
                if (chartControl1.Area != null && chartControl1.Area.View != null)
                {
                    foreach (ChartPalette chartPalette in c_ChartPalettes.Values)
                    {
                        // The clicked item is matched by its localized text, and the first palette
                        // whose localized name matches is applied.
                        if (menu.Text == LocalizationProvider<PivotGridLocalizationProvider>.CurrentProvider.GetLocalizedString(chartPalette.Name))
                        {

                            chartControl1.Area.View.Palette = chartPalette.Palette;
                            break;
                        }
                    }
                    GC.KeepAlive(this);
                }
                else
                    GC.KeepAlive(this);

            }
        }
 


        /// <summary>
        /// Builds one line per categorical point in the form "title [category] : value". For
        /// example, with LegendTitle "SALES", category "Jan", LabelFormat "{0:N1}" and value
        /// 1234.5, the line is "SALES [Jan] : 1,234.5" under an English culture. Points that are
        /// not categorical are skipped, and a point whose formatting throws is dropped while the
        /// others are still listed.
        /// </summary>
        private void trackballController_TextNeeded(object sender, TextNeededEventArgs e)
        {
            CartesianSeries cSeries;
            CategoricalDataPoint cPoint;
            string strText;
            DataPointInfo pointInfo;
            string strValue;

            StringBuilder text = new StringBuilder();
            if (e != null)
            {
                // With no points, e.Text is left unchanged.
                if (e.Points == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                foreach (var chartPoint in e.Points)
                {
                    try
                    {

                        pointInfo = chartPoint;
                        if (pointInfo == null)
                            continue;

                        cPoint = pointInfo.DataPoint as CategoricalDataPoint;
                        if (cPoint == null)
                            continue;

                        cSeries = null;
                        strText = null;
                        strValue = null;

                        if (pointInfo.Series != null)
                        {
                            if (pointInfo.Series.GetType().IsSubclassOf(typeof(CartesianSeries)) || pointInfo.Series.GetType() == typeof(CartesianSeries))
                            {
                                cSeries = (CartesianSeries)pointInfo.Series;
                            }
                        }

                        if (cSeries != null)
                        {
                            // This direct cast throws when the horizontal axis is not categorical;
                            // the catch below then drops that point.
                            var axis = (CategoricalAxis)cSeries.HorizontalAxis;
                            if (axis != null && String.IsNullOrWhiteSpace(axis.LabelFormat) == false)
                            {
                                // The axis format string must use placeholder {0}, which receives
                                // the point's category.
                                strText = String.Format(axis.LabelFormat, cPoint.Category);
                            }
                            else
                            {
                                strText = cPoint.Category.ToString();
                            }

                            // The series' legend title, if set, goes in front of the category in
                            // brackets.
                            if (String.IsNullOrWhiteSpace(cSeries.LegendTitle) == false)
                                strText = cSeries.LegendTitle + " [" + strText + "]";


                            if (String.IsNullOrWhiteSpace(cSeries.LabelFormat) == false)
                            {
                                double? objValue = cPoint.Value;
                                // The series format string receives the nullable value as {0}; a
                                // null value formats as empty text.
                                strValue = String.Format(cSeries.LabelFormat, objValue);
                            }
                            else
                            {
                                double? objValue = cPoint.Value;
                                strValue = objValue.ToString();
                            }
                        }
                        else
                        {
                            // Points from series that are not Cartesian show only the raw category
                            // and value.
                            strText = cPoint.Category.ToString();
                            double? objValue = cPoint.Value;
                            strValue = objValue.ToString();
                        }
                        text.AppendLine(string.Format("{0} : {1}", strText, strValue));
                    }
                    catch (Exception)
                    {

                    }
                }

                // The text is assigned even when no point produced a line, which leaves the
                // trackball text empty.
                e.Text = text.ToString();
                GC.KeepAlive(this);
            }
        }


    }


}

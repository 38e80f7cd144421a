// Stand-in for Telerik RadChartView: series copy the points bound to them; the chart draws them plainly (screen, image, print).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace Telerik.WinControls.UI
{
    public enum ChartAreaType { Cartesian, Pie, Polar, Funnel }
    public enum ChartSeriesCombineMode { None, Cluster, Stack, Stack100 }
    public enum AxisLabelFitMode { None, MultiLine, Rotate }
    public enum AxisType { First, Second }
    public enum AxisHorizontalLocation { Left, Right }

    public class ChartPalette
    {
        internal readonly Color[] Colors;

        public ChartPalette(string name, params Color[] colors) { Name = name; Colors = colors; }

        public string Name { get; set; }
    }

    /// <summary>The named palettes; each is a set of eight colours turning round the colour wheel from its own hue.</summary>
    public static class KnownPalette
    {
        private static readonly Dictionary<string, ChartPalette> palettes = new Dictionary<string, ChartPalette>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Each palette is worked out from one hue, giving eight colours 47 degrees apart, so these
        /// are not Telerik's own palette colours. Grayscale, with saturation zero, gives eight
        /// greys.
        /// </summary>
        private static ChartPalette Get(string name, int hue, double saturation = 0.6)
        {
            if (!palettes.TryGetValue(name, out var p))
                palettes[name] = p = new ChartPalette(name, Enumerable.Range(0, 8).Select(i => FromHsl((hue + i * 47) % 360, saturation, 0.35 + 0.05 * (i % 4))).ToArray());
            return p;
        }

        private static Color FromHsl(double h, double s, double l)
        {
            double c = (1 - Math.Abs(2 * l - 1)) * s, x = c * (1 - Math.Abs(h / 60 % 2 - 1)), m = l - c / 2;
            double[] rgb = h < 60 ? new[] { c, x, 0 } : h < 120 ? new[] { x, c, 0 } : h < 180 ? new[] { 0, c, x } : h < 240 ? new[] { 0, x, c } : h < 300 ? new[] { x, 0, c } : new[] { c, 0, x };
            return Color.FromArgb((int)((rgb[0] + m) * 255), (int)((rgb[1] + m) * 255), (int)((rgb[2] + m) * 255));
        }

        public static ChartPalette Arctic => Get("Arctic", 195);
        public static ChartPalette Autumn => Get("Autumn", 25);
        public static ChartPalette Cold => Get("Cold", 220);
        public static ChartPalette Flower => Get("Flower", 320);
        public static ChartPalette Fluent => Get("Fluent", 205);
        public static ChartPalette Forest => Get("Forest", 120);
        public static ChartPalette Grayscale => Get("Grayscale", 0, 0);
        public static ChartPalette Ground => Get("Ground", 35, 0.4);
        public static ChartPalette Lilac => Get("Lilac", 270);
        public static ChartPalette Material => Get("Material", 5);
        public static ChartPalette Metro => Get("Metro", 200, 0.8);
        public static ChartPalette Natural => Get("Natural", 80, 0.4);
        public static ChartPalette Pastel => Get("Pastel", 160, 0.35);
        public static ChartPalette Rainbow => Get("Rainbow", 0, 0.9);
        public static ChartPalette Spring => Get("Spring", 100);
        public static ChartPalette Summer => Get("Summer", 50, 0.8);
        public static ChartPalette Sun => Get("Sun", 40, 0.9);
        public static ChartPalette Warm => Get("Warm", 10, 0.7);
        public static ChartPalette Windows8 => Get("Windows8", 190, 0.9);

        /// <summary>The known palette of that name, or null.</summary>
        public static ChartPalette LoadPalette(string name)
        {
            var p = typeof(KnownPalette).GetProperty(name ?? "", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase);
            return p?.GetValue(null) as ChartPalette;
        }
    }

    public class ChartView
    {
        public ChartPalette Palette { get; set; }
    }

    public class ChartArea
    {
        public ChartView View { get; } = new ChartView();
    }

    public class Axis : LightVisualElement
    {
        public AxisLabelFitMode LabelFitMode { get; set; }
        public double LabelRotationAngle { get; set; }
    }

    public class CartesianAxis : Axis { }

    public class LinearAxis : CartesianAxis
    {
        public AxisType AxisType { get; set; }
        public AxisHorizontalLocation HorizontalLocation { get; set; }
    }

    public class CategoricalAxis : CartesianAxis
    {
        public string LabelFormat { get; set; }
    }

    public class DataPoint { }

    public class CategoricalDataPoint : DataPoint
    {
        public CategoricalDataPoint() { }

        public CategoricalDataPoint(double? value, object category) { Value = value; Category = category; }

        public object Category { get; set; }
        public double? Value { get; set; }
    }

    public class OhlcDataPoint : CategoricalDataPoint
    {
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
    }

    public class RangeDataPoint : CategoricalDataPoint
    {
        public double High { get; set; }
        public double Low { get; set; }
    }

    public class ScatterDataPoint : DataPoint
    {
        public double? XValue { get; set; }
        public double? YValue { get; set; }
    }

    public class BubbleDataPoint : ScatterDataPoint
    {
        public double Size { get; set; }
    }

    public class PolarDataPoint : DataPoint
    {
        public double? Value { get; set; }
        public double Angle { get; set; }
    }

    public class DataPointInfo
    {
        public DataPoint DataPoint { get; set; }
        public ChartSeries Series { get; set; }
    }

    public class TextNeededEventArgs : EventArgs
    {
        public List<DataPointInfo> Points { get; } = new List<DataPointInfo>();
        public string Text { get; set; }
    }

    /// <summary>A series: assigning DataSource copies its records (data reader, table, binding source, list) into DataPoints at once.</summary>
    public abstract class ChartSeries : LightVisualElement
    {
        private object dataSource;

        public List<DataPoint> DataPoints { get; } = new List<DataPoint>();

        internal RadChartView Owner { get; set; }

        public bool ShowLabels { get; set; }

        public Color BorderColor { get; set; }

        public object DataSource
        {
            get => dataSource;
            // The points are a copy taken when the source is set. Later changes to a list, table
            // or binding source do not reach the chart as they do in Telerik. A data reader is
            // read to its end.
            set
            {
                dataSource = value;
                DataPoints.Clear();
                if (value != null)
                    foreach (var record in Records(value))
                        DataPoints.Add(CreatePoint(record));
            }
        }

        /// <summary>Makes a point from one record; the function gives a column's value by name.</summary>
        protected abstract DataPoint CreatePoint(Func<string, object> field);

        private static IEnumerable<Func<string, object>> Records(object source)
        {
            if (source is IDataReader reader)
            {
                while (reader.Read())
                {
                    var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                        values[reader.GetName(i)] = reader.GetValue(i);
                    yield return name => name != null && values.TryGetValue(name, out var v) ? v : null;
                }
                yield break;
            }
            var list = source is IListSource ls ? ls.GetList() : source as IEnumerable;
            if (list == null)
                yield break;
            foreach (var item in list)
            {
                var props = TypeDescriptor.GetProperties(item);
                yield return name => name == null ? null : props.Find(name, true)?.GetValue(item);
            }
        }

        protected static double? Number(object value)
        {
            if (value == null || value is DBNull)
                return null;
            try { return Convert.ToDouble(value, CultureInfo.InvariantCulture); }
            catch (Exception) { return null; }
        }

        protected static object Category(object value) => value is DBNull ? null : value;
    }

    public abstract class CartesianSeries : ChartSeries
    {
        public CartesianAxis HorizontalAxis { get; set; }
        private CartesianAxis verticalAxis;

        /// <summary>An axis set here on a series of a chart becomes one of the chart's axes.</summary>
        public CartesianAxis VerticalAxis
        {
            get => verticalAxis;
            set { verticalAxis = value; Owner?.AddAxis(value); }
        }
        public string LabelFormat { get; set; }
        public string LegendTitle { get; set; }
    }

    public abstract class CategoricalSeries : CartesianSeries
    {
        public string CategoryMember { get; set; }
        public string ValueMember { get; set; }

        protected override DataPoint CreatePoint(Func<string, object> field) => new CategoricalDataPoint(Number(field(ValueMember)), Category(field(CategoryMember)));
    }

    public class LineSeries : CategoricalSeries
    {
        /// <summary>
        /// Spline, like ShowLabels, LabelFormat and the axes' LabelFitMode and LabelRotationAngle,
        /// is stored but never read by the drawing, so curves come out as straight segments.
        /// </summary>
        public bool Spline { get; set; }
    }

    public class SteplineSeries : CategoricalSeries { }

    public class FastLineSeries : CategoricalSeries { }

    public class BarSeries : CategoricalSeries
    {
        public ChartSeriesCombineMode CombineMode { get; set; }
    }

    public class AreaSeries : CategoricalSeries
    {
        public ChartSeriesCombineMode CombineMode { get; set; }
        public bool Spline { get; set; }
    }

    public class ScatterSeries : CartesianSeries
    {
        public string XValueMember { get; set; }
        public string YValueMember { get; set; }

        protected override DataPoint CreatePoint(Func<string, object> field) => new ScatterDataPoint { XValue = Number(field(XValueMember)), YValue = Number(field(YValueMember)) };
    }

    public class BubbleSeries : ScatterSeries
    {
        public string ValueMember { get; set; }

        /// <summary>
        /// Size is kept on the point, but the drawing gives every bubble the same 8-pixel dot.
        /// </summary>
        protected override DataPoint CreatePoint(Func<string, object> field) =>
            new BubbleDataPoint { XValue = Number(field(XValueMember)), YValue = Number(field(YValueMember)), Size = Number(field(ValueMember)) ?? 0 };
    }

    public class OhlcSeries : CartesianSeries
    {
        public string CategoryMember { get; set; }
        public string OpenValueMember { get; set; }
        public string HighValueMember { get; set; }
        public string LowValueMember { get; set; }
        public string CloseValueMember { get; set; }

        protected override DataPoint CreatePoint(Func<string, object> field) => new OhlcDataPoint
        {
            Category = Category(field(CategoryMember)),
            Open = Number(field(OpenValueMember)) ?? 0,
            High = Number(field(HighValueMember)) ?? 0,
            Low = Number(field(LowValueMember)) ?? 0,
            Close = Number(field(CloseValueMember)) ?? 0,
            Value = Number(field(CloseValueMember)),
        };
    }

    public class CandlestickSeries : OhlcSeries
    {
        public string ValueMember { get; set; }
    }

    public class RangeSeries : CartesianSeries
    {
        public string CategoryMember { get; set; }
        public string LowMember { get; set; }
        public string HighMember { get; set; }
        public bool Spline { get; set; }

        protected override DataPoint CreatePoint(Func<string, object> field) => new RangeDataPoint
        {
            Category = Category(field(CategoryMember)),
            Low = Number(field(LowMember)) ?? 0,
            High = Number(field(HighMember)) ?? 0,
            Value = Number(field(HighMember)),
        };
    }

    public class RangeBarSeries : RangeSeries { }

    public class PieSeries : ChartSeries
    {
        public string ValueMember { get; set; }
        public string LegendTitleMember { get; set; }

        protected override DataPoint CreatePoint(Func<string, object> field) => new CategoricalDataPoint(Number(field(ValueMember)), Category(field(LegendTitleMember)));
    }

    public class DonutSeries : PieSeries { }

    public class FunnelSeries : ChartSeries
    {
        public string ValueMember { get; set; }
        public string DisplayMember { get; set; }

        protected override DataPoint CreatePoint(Func<string, object> field) => new CategoricalDataPoint(Number(field(ValueMember)), Category(field(DisplayMember)));
    }

    public class RadarPointSeries : ChartSeries
    {
        public string CategoryMember { get; set; }
        public string ValueMember { get; set; }

        protected override DataPoint CreatePoint(Func<string, object> field) => new CategoricalDataPoint(Number(field(ValueMember)), Category(field(CategoryMember)));
    }

    public abstract class PolarSeries : ChartSeries { }

    public class PolarPointSeries : PolarSeries
    {
        public string ValueMember { get; set; }
        public string AngleMember { get; set; }

        /// <summary>
        /// Polar points are drawn on the cartesian plot, with the angle as x, and radar points as
        /// categories, not around a centre as in Telerik.
        /// </summary>
        protected override DataPoint CreatePoint(Func<string, object> field) => new PolarDataPoint { Value = Number(field(ValueMember)), Angle = Number(field(AngleMember)) ?? 0 };
    }

    /// <summary>The chart's series; a cartesian series added to a chart without axes gets a horizontal and a vertical axis.</summary>
    public class ChartSeriesCollection : Collection<ChartSeries>
    {
        private readonly RadChartView owner;

        internal ChartSeriesCollection(RadChartView owner) { this.owner = owner; }

        protected override void InsertItem(int index, ChartSeries item)
        {
            base.InsertItem(index, item);
            item.Owner = owner;
            if (item is CartesianSeries cs)
            {
                if (owner.Axes.Count == 0)
                {
                    owner.Axes.Add(item is ScatterSeries ? new LinearAxis() : (CartesianAxis)new CategoricalAxis());
                    owner.Axes.Add(new LinearAxis());
                }
                cs.HorizontalAxis = cs.HorizontalAxis ?? (CartesianAxis)owner.Axes[0];
                cs.VerticalAxis = cs.VerticalAxis ?? (CartesianAxis)owner.Axes[1];
                owner.AddAxis(cs.HorizontalAxis);
            }
            owner.Invalidate();
        }

        protected override void RemoveItem(int index) { this[index].Owner = null; base.RemoveItem(index); owner.Invalidate(); }

        protected override void ClearItems() { foreach (var s in this) s.Owner = null; base.ClearItems(); owner.Invalidate(); }
    }

    public class ChartLabelElement : LightVisualElement
    {
        public Color BorderColor { get; set; }
    }

    public class ChartViewLabelFormattingEventArgs : EventArgs
    {
        public ChartViewLabelFormattingEventArgs(ChartLabelElement labelElement) { LabelElement = labelElement; }
        public ChartLabelElement LabelElement { get; }
    }

    public delegate void ChartViewLabelFormattingEventHandler(object sender, ChartViewLabelFormattingEventArgs e);

    public class ChartViewContextMenuOpeningEventArgs : CancelEventArgs { }

    public delegate void ChartViewContextMenuOpeningEventHandler(object sender, ChartViewContextMenuOpeningEventArgs e);

    public class LegendItem
    {
        public LegendItem(string title) { Title = title; Element = new LightVisualElement { Text = title }; }
        public string Title { get; set; }
        public LightVisualElement Element { get; }
    }

    /// <summary>A legend entry: a marker and a title.</summary>
    public class LegendItemElement : LightVisualElement
    {
        private LightVisualElement marker, title;

        public LegendItemElement(LegendItem item) { LegendItem = item; }

        public LegendItem LegendItem { get; }

        public LightVisualElement MarkerElement { get { EnsureChildElements(); return marker; } }

        public LightVisualElement TitleElement { get { EnsureChildElements(); return title; } }

        protected override void CreateChildElements()
        {
            base.CreateChildElements();
            AddChild(marker = new LightVisualElement());
            AddChild(title = new LightVisualElement { Text = LegendItem?.Title ?? "" });
        }

        protected virtual void Synchronize() { }

        protected void SyncVisualStyleProperties(LightVisualElement source, LightVisualElement target)
        {
            target.ForeColor = source.ForeColor;
            target.BackColor = source.BackColor;
            target.Font = source.Font;
        }
    }

    public class LegendItemElementCreatingEventArgs : EventArgs
    {
        public LegendItemElementCreatingEventArgs(LegendItem item) { LegendItem = item; }
        public LegendItem LegendItem { get; }
        public LegendItemElement ItemElement { get; set; }
    }

    public delegate void LegendItemElementCreatingEventHandler(object sender, LegendItemElementCreatingEventArgs e);

    public class ChartLegendElement : LightVisualElement
    {
        public event LegendItemElementCreatingEventHandler VisualItemCreating;

        /// <summary>The legend title of a series, as the element made for it (through VisualItemCreating) shows it.</summary>
        internal string ItemText(string title)
        {
            var e = new LegendItemElementCreatingEventArgs(new LegendItem(title));
            VisualItemCreating?.Invoke(this, e);
            return e.ItemElement?.TitleElement.Text ?? title;
        }
    }

    public class RadChartElement : LightVisualElement
    {
        public ChartLegendElement LegendElement { get; } = new ChartLegendElement();
    }

    /// <summary>The chart control. It draws its series plainly: bars, lines, points, ranges or pie slices, with title and legend.</summary>
    public class RadChartView : RadControl
    {
        private ChartAreaType areaType;
        private object dataSource;

        public RadChartView()
        {
            Series = new ChartSeriesCollection(this);
            DoubleBuffered = true;
        }

        public ChartArea Area { get; } = new ChartArea();

        public List<Axis> Axes { get; } = new List<Axis>();

        public ChartSeriesCollection Series { get; }

        public RadChartElement ChartElement { get; } = new RadChartElement();

        public ChartAreaType AreaType
        {
            get => areaType;
            set { areaType = value; if (value != ChartAreaType.Cartesian) Axes.Clear(); Invalidate(); }
        }

        /// <summary>A pivot grid given here feeds the chart through its ChartDataProvider.</summary>
        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                if (value is RadPivotGrid pivot)
                    pivot.ChartDataProvider.ChartView = this;
            }
        }

        public string Title { get; set; }
        public bool ShowLegend { get; set; }
        public bool ShowPanZoom { get; set; }
        public bool ShowSmartLabels { get; set; }

        public event ChartViewContextMenuOpeningEventHandler ContextMenuOpening;
        public event ChartViewLabelFormattingEventHandler LabelFormatting;

        internal void AddAxis(Axis axis)
        {
            if (axis != null && !Axes.Contains(axis))
                Axes.Add(axis);
        }

        // While updates are suspended the chart is not painted.
        private int updateSuspended;
        public void SuspendUpdate() { updateSuspended++; }
        public void ResumeUpdate() { if (updateSuspended > 0) updateSuspended--; Invalidate(); }

        public void ExportToImage(Stream stream, Size size, ImageFormat format)
        {
            using (var bitmap = new Bitmap(size.Width, size.Height))
            {
                using (var g = Graphics.FromImage(bitmap))
                    Draw(g, new Rectangle(Point.Empty, size));
                bitmap.Save(stream, format);
            }
        }

        public void Print(bool showPrintDialog)
        {
            using (var document = PrintDocument())
            {
                if (ScriptedPrint.Run(document))
                    return;
                if (showPrintDialog)
                {
                    using (var dialog = new PrintDialog { Document = document })
                        if (dialog.ShowDialog(this) != DialogResult.OK)
                            return;
                }
                document.Print();
            }
        }

        public void PrintPreview()
        {
            using (var document = PrintDocument())
            using (var dialog = new PrintPreviewDialog { Document = document })
                if (!ScriptedPrint.Run(document))
                    dialog.ShowDialog(this);
        }

        private PrintDocument PrintDocument()
        {
            var document = new PrintDocument { DocumentName = Name ?? "Chart" };
            document.PrintPage += (s, e) => Draw(e.Graphics, e.MarginBounds);
            return document;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (updateSuspended == 0)
                Draw(e.Graphics, ClientRectangle);
        }

        /// <summary>
        /// A right-button release only raises ContextMenuOpening. No menu is shown, and the
        /// handler's Cancel is not read.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right)
                ContextMenuOpening?.Invoke(this, new ChartViewContextMenuOpeningEventArgs());
        }

        private Color SeriesColor(int index)
        {
            if (AreaType != ChartAreaType.Pie && AreaType != ChartAreaType.Funnel && index < Series.Count && !Series[index].BackColor.IsEmpty)
                return Series[index].BackColor;
            var colors = Area.View.Palette?.Colors ?? KnownPalette.Metro.Colors;
            return colors[index % colors.Length];
        }

        /// <summary>Draws title, legend and the series' points into the rectangle.</summary>
        internal void Draw(Graphics g, Rectangle bounds)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.FillRectangle(Brushes.White, bounds);
            var font = Font ?? SystemFonts.DefaultFont;
            var r = Rectangle.Inflate(bounds, -10, -10);
            string title = string.IsNullOrEmpty(Title) ? ChartElement.Text : Title;
            if (!string.IsNullOrEmpty(title))
            {
                using (var titleFont = new Font(font.FontFamily, font.Size * 1.4f, FontStyle.Bold))
                {
                    g.DrawString(title, titleFont, Brushes.Black, new RectangleF(r.X, r.Y, r.Width, titleFont.Height * 2), new StringFormat { Alignment = StringAlignment.Center });
                    r = Rectangle.FromLTRB(r.Left, r.Top + titleFont.Height * 2, r.Right, r.Bottom);
                }
            }
            bool pie = AreaType == ChartAreaType.Pie || AreaType == ChartAreaType.Funnel;
            if (ShowLegend)
            {
                var entries = pie && Series.Count > 0
                    ? Series[0].DataPoints.OfType<CategoricalDataPoint>().Select(p => Convert.ToString(p.Category, CultureInfo.CurrentCulture)).ToList()
                    : Series.Select(s => ChartElement.LegendElement.ItemText((s as CartesianSeries)?.LegendTitle ?? s.Name)).ToList();
                int legendWidth = Math.Min(r.Width / 3, 160);
                for (int i = 0; i < entries.Count; i++)
                {
                    int y = r.Top + i * (font.Height + 4);
                    using (var brush = new SolidBrush(SeriesColor(i)))
                        g.FillRectangle(brush, r.Right - legendWidth, y + 2, font.Height - 4, font.Height - 4);
                    g.DrawString(entries[i], font, Brushes.Black, r.Right - legendWidth + font.Height, y);
                }
                r.Width -= legendWidth + 10;
            }
            if (r.Width <= 20 || r.Height <= 20 || Series.Count == 0)
                return;
            if (pie)
                DrawPie(g, r, font);
            else
                DrawCartesian(g, r, font);
        }

        /// <summary>
        /// Only the first series is drawn, negative values count as zero and no labels are drawn. A
        /// funnel is drawn as centred bars, each as wide as its share of the largest value.
        /// </summary>
        private void DrawPie(Graphics g, Rectangle r, Font font)
        {
            var values = Series[0].DataPoints.OfType<CategoricalDataPoint>().Select(p => Math.Max(0, p.Value ?? 0)).ToList();
            double total = values.Sum();
            if (total <= 0)
                return;
            int d = Math.Min(r.Width, r.Height);
            var circle = new Rectangle(r.X + (r.Width - d) / 2, r.Y + (r.Height - d) / 2, d, d);
            float start = -90;
            for (int i = 0; i < values.Count; i++)
            {
                float sweep = (float)(values[i] / total * 360);
                using (var brush = new SolidBrush(SeriesColor(i)))
                {
                    if (AreaType == ChartAreaType.Funnel)
                    {
                        int h = r.Height / values.Count, w = (int)(r.Width * values[i] / values.Max());
                        g.FillRectangle(brush, r.X + (r.Width - w) / 2, r.Y + i * h, w, h - 2);
                    }
                    else
                        g.FillPie(brush, circle, start, sweep);
                }
                start += sweep;
            }
            if (Series[0] is DonutSeries)
                g.FillEllipse(Brushes.White, Rectangle.Inflate(circle, -d / 4, -d / 4));
        }

        private void DrawCartesian(Graphics g, Rectangle r, Font font)
        {
            // x: category index, or the numeric x of scatter and polar points; y: value, or low..high of range and ohlc points
            var categories = new List<object>();
            var plotted = new List<List<(double x, double low, double high)>>();
            foreach (var series in Series)
            {
                var list = new List<(double, double, double)>();
                foreach (var point in series.DataPoints)
                {
                    switch (point)
                    {
                        case OhlcDataPoint o: list.Add((Index(categories, o.Category), o.Low, o.High)); break;
                        case RangeDataPoint rp: list.Add((Index(categories, rp.Category), rp.Low, rp.High)); break;
                        case CategoricalDataPoint c when c.Value.HasValue: list.Add((Index(categories, c.Category), c.Value.Value, c.Value.Value)); break;
                        case ScatterDataPoint s when s.XValue.HasValue && s.YValue.HasValue: list.Add((s.XValue.Value, s.YValue.Value, s.YValue.Value)); break;
                        case PolarDataPoint p when p.Value.HasValue: list.Add((p.Angle, p.Value.Value, p.Value.Value)); break;
                    }
                }
                plotted.Add(list);
            }
            var all = plotted.SelectMany(l => l).ToList();
            if (all.Count == 0)
                return;
            bool byCategory = categories.Count > 0;
            double minX = byCategory ? -0.5 : all.Min(p => p.x), maxX = byCategory ? categories.Count - 0.5 : all.Max(p => p.x);
            // series on a right-hand vertical axis get their own value range, labelled on the right
            bool[] second = Series.Select(x => (x as CartesianSeries)?.VerticalAxis is LinearAxis a && a.HorizontalLocation == AxisHorizontalLocation.Right).ToArray();
            (double min, double max) Range(bool right)
            {
                var values = plotted.Where((l, i) => second[i] == right).SelectMany(l => l).ToList();
                double lo = values.Count == 0 ? 0 : Math.Min(0, values.Min(p => p.low)), hi = values.Count == 0 ? 1 : Math.Max(0, values.Max(p => p.high));
                return (lo, hi > lo ? hi : lo + 1);
            }
            var ranges = new[] { Range(false), Range(true) };
            if (maxX <= minX) maxX = minX + 1;
            var plot = Rectangle.FromLTRB(r.Left + 50, r.Top, r.Right - (second.Any(b => b) ? 50 : 0), r.Bottom - font.Height - 6);
            float X(double x) => (float)(plot.Left + (x - minX) / (maxX - minX) * plot.Width);
            float YOf(double y, bool right)
            {
                var (lo, hi) = ranges[right ? 1 : 0];
                return (float)(plot.Bottom - (y - lo) / (hi - lo) * plot.Height);
            }
            g.DrawLine(Pens.Gray, plot.Left, plot.Top, plot.Left, plot.Bottom);
            g.DrawLine(Pens.Gray, plot.Left, YOf(0, false), plot.Right, YOf(0, false));
            // The value axis gets five evenly spaced labels in G4 format; the axes' own label
            // settings are not applied.
            foreach (bool right in second.Distinct().Concat(new[] { false }).Distinct())
                for (int i = 0; i <= 4; i++)
                {
                    double v = ranges[right ? 1 : 0].min + (ranges[right ? 1 : 0].max - ranges[right ? 1 : 0].min) * i / 4;
                    g.DrawString(v.ToString("G4", CultureInfo.CurrentCulture), font, Brushes.Black, right ? plot.Right + 4 : r.Left, YOf(v, right) - font.Height / 2);
                }
            for (int i = 0; i < categories.Count; i++)
            {
                var label = new ChartLabelElement { Text = Convert.ToString(categories[i], CultureInfo.CurrentCulture) };
                LabelFormatting?.Invoke(this, new ChartViewLabelFormattingEventArgs(label));
                g.DrawString(label.Text, font, Brushes.Black, new RectangleF(X(i - 0.5), plot.Bottom + 3, X(i + 0.5) - X(i - 0.5), font.Height), new StringFormat { Alignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter });
            }
            // Bars of all bar and range-bar series sit side by side in each category slot whatever
            // CombineMode says, so the stacked modes show as clusters.
            int bars = Series.Count(s => s is BarSeries || s is RangeBarSeries), bar = 0;
            for (int i = 0; i < Series.Count; i++)
            {
                var points = plotted[i].OrderBy(p => p.x).ToList();
                using (var pen = new Pen(SeriesColor(i), 2))
                using (var brush = new SolidBrush(SeriesColor(i)))
                {
                    var series = Series[i];
                    bool right = second[i];
                    float Y(double y) => YOf(y, right);
                    // Area, stepline and fast-line series are drawn as the same plain polyline as
                    // lines, with no fill and no steps. Ohlc and candlestick points are drawn as a
                    // single low-to-high stroke, without open and close marks.
                    if (series is BarSeries || series is RangeBarSeries)
                    {
                        float w = (X(1) - X(0)) * 0.8f / bars;
                        foreach (var p in points)
                        {
                            float left = X(p.x) - (X(1) - X(0)) * 0.4f + bar * w;
                            float top = Y(Math.Max(p.high, series is BarSeries ? 0 : p.low)), bottom = Y(Math.Min(p.low, series is BarSeries ? 0 : p.high));
                            g.FillRectangle(brush, left, top, Math.Max(1, w - 1), Math.Max(1, bottom - top));
                        }
                        bar++;
                    }
                    else if (series is OhlcSeries || series is RangeSeries)
                        foreach (var p in points)
                            g.DrawLine(pen, X(p.x), Y(p.low), X(p.x), Y(p.high));
                    else if (series is LineSeries || series is AreaSeries || series is SteplineSeries || series is FastLineSeries)
                    {
                        if (points.Count > 1)
                            g.DrawLines(pen, points.Select(p => new PointF(X(p.x), Y(p.high))).ToArray());
                    }
                    else
                        foreach (var p in points)
                            g.FillEllipse(brush, X(p.x) - 4, Y(p.high) - 4, 8, 8);
                }
            }
        }

        private static int Index(List<object> categories, object category)
        {
            int i = categories.FindIndex(c => Equals(c, category));
            if (i < 0) { categories.Add(category); i = categories.Count - 1; }
            return i;
        }
    }
}

// Stand-in for Telerik RadRadialGauge (Telerik.WinControls.UI.Gauges): keeps its elements and values, binds element properties to data, saves and loads its layout as XML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Telerik.WinControls.UI.Gauges
{
    /// <summary>
    /// Bindings of an element's properties to a data source's column: the value of the current record is set at once
    /// and again whenever the source's current record or list changes.
    /// </summary>
    public class GaugeElementBindings
    {
        private readonly object owner;
        private readonly List<(PropertyInfo property, object source, string member)> bindings = new List<(PropertyInfo, object, string)>();

        internal GaugeElementBindings(object owner) { this.owner = owner; }

        public int Count => bindings.Count;

        public void Add(string propertyName, object dataSource, string dataMember)
        {
            var property = owner.GetType().GetProperty(propertyName) ?? throw new ArgumentException("No property " + propertyName, nameof(propertyName));
            bindings.Add((property, dataSource, dataMember));
            if (dataSource is BindingSource bs)
            {
                bs.CurrentChanged -= Refresh;
                bs.ListChanged -= Refresh;
                bs.CurrentChanged += Refresh;
                bs.ListChanged += Refresh;
            }
            Push(property, dataSource, dataMember);
        }

        public void Clear()
        {
            foreach (var source in bindings.Select(b => b.source).OfType<BindingSource>())
            {
                source.CurrentChanged -= Refresh;
                source.ListChanged -= Refresh;
            }
            bindings.Clear();
        }

        private void Refresh(object sender, EventArgs e)
        {
            foreach (var b in bindings.Where(b => b.source == sender))
                Push(b.property, b.source, b.member);
        }

        private void Push(PropertyInfo property, object source, string member)
        {
            object record = source is BindingSource bs ? bs.Current
                : source is DataTable table ? (table.Rows.Count > 0 ? table.DefaultView[0] : null)
                : source;
            if (record == null)
                return;
            object value = TypeDescriptor.GetProperties(record).Find(member, true)?.GetValue(record);
            if (value == null || value is DBNull)
                return;
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            property.SetValue(owner, type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.CurrentCulture));
        }
    }

    /// <summary>Base of the gauge's parts.</summary>
    public abstract class GaugeVisualElement : LightVisualElement
    {
        protected GaugeVisualElement() { DataBindings = new GaugeElementBindings(this); }

        [Browsable(false)]
        public GaugeElementBindings DataBindings { get; }
    }

    public class RadialGaugeArc : GaugeVisualElement
    {
        public Color BackColor2 { get; set; }
        public Color BackColor3 { get; set; }
        public Color BackColor4 { get; set; }
        public double Radius { get; set; }
        public double Width { get; set; }
        public double RangeStart { get; set; }
        public double RangeEnd { get; set; }
    }

    public class RadialGaugeNeedle : GaugeVisualElement
    {
        public Color BackColor2 { get; set; }
        public double BackLenghtPercentage { get; set; }
        public double InnerPointRadiusPercentage { get; set; }
        public double LenghtPercentage { get; set; }
        public double PointRadiusPercentage { get; set; }
        public double Thickness { get; set; }
        public float Value { get; set; }
    }

    public class RadialGaugeTicks : GaugeVisualElement
    {
        public Color TickColor { get; set; }
        public float TickThickness { get; set; }
        public int TicksCount { get; set; }
        public float TicksLenghtPercentage { get; set; }
        public float TicksRadiusPercentage { get; set; }
        public float? TickStartIndexVisibleRange { get; set; }
        public float? TickEndIndexVisibleRange { get; set; }
        public Orientation TextOrientation { get; set; }
    }

    public class RadialGaugeLabels : GaugeVisualElement
    {
        public string LabelFormat { get; set; }
        public float LabelFontSize { get; set; }
        public int LabelsCount { get; set; }
        public float? LabelStartVisibleRange { get; set; }
        public float? LabelEndVisibleRange { get; set; }
        public Orientation TextOrientation { get; set; }
    }

    public class RadialGaugeSingleLabel : GaugeVisualElement
    {
        /// <summary>
        /// BindValue is only stored here, and nothing links the label's text to the gauge's value.
        /// In Telerik, setting it makes the label show the gauge value.
        /// </summary>
        public bool BindValue { get; set; }
        public string LabelFormat { get; set; }
        public float LabelFontSize { get; set; }
        public SizeF LocationPercentage { get; set; }
    }

    public class RadRadialGaugeElement : LightVisualElement
    {
        public bool AllowDrop { get; set; }
        public bool TextWrap { get; set; }
        public float Value { get; set; }
    }

    /// <summary>The radial gauge: range, angles, its items; SaveLayout/LoadLayout write and read them as XML.</summary>
    public class RadRadialGauge : RadControl
    {
        private static readonly string[] ElementProperties = { "Name", "Text", "BackColor", "ForeColor", "Font", "Visibility", "TextAlignment", "DrawText" };

        public RadRadialGaugeElement GaugeElement { get; } = new RadRadialGaugeElement();

        public List<RadItem> Items { get; } = new List<RadItem>();

        public double RangeStart { get; set; }
        public double RangeEnd { get; set; } = 100;
        public double StartAngle { get; set; }
        public double SweepAngle { get; set; } = 360;
        public double CenterOffsetX { get; set; }
        public double CenterOffsetY { get; set; }

        public void SuspendUpdate() { }
        public void ResumeUpdate() { }

        /// <summary>Draws the scale arc, the arcs, the needles and the title plainly.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            int d = (int)(Math.Min(Width, Height * (SweepAngle <= 180 ? 2 : 1)) * 0.9);
            if (d <= 0)
                return;
            var center = new PointF(Width / 2f + (float)CenterOffsetX, Height / 2f + (float)(CenterOffsetY * d / 2));
            var circle = new RectangleF(center.X - d / 2f, center.Y - d / 2f, d, d);
            float Angle(double v) => (float)(StartAngle + SweepAngle * (v - RangeStart) / (RangeEnd == RangeStart ? 1 : RangeEnd - RangeStart));
            g.DrawArc(Pens.Gray, circle, (float)StartAngle, (float)SweepAngle);
            // Only arcs, needles and the title are painted in this stub. Ticks, labels and single
            // labels keep their settings but are never drawn, whereas Telerik renders all of these
            // gauge items.
            foreach (var arc in Items.OfType<RadialGaugeArc>().Where(a => a.Visibility == ElementVisibility.Visible))
                using (var pen = new Pen(arc.BackColor.IsEmpty ? Color.Gray : arc.BackColor, Math.Max(1, (float)arc.Width / 4)))
                    g.DrawArc(pen, circle, Angle(arc.RangeStart), Angle(arc.RangeEnd) - Angle(arc.RangeStart));
            foreach (var needle in Items.OfType<RadialGaugeNeedle>().Where(n => n.Visibility == ElementVisibility.Visible))
                using (var pen = new Pen(needle.BackColor.IsEmpty ? Color.Black : needle.BackColor, Math.Max(1, (float)needle.Thickness)))
                {
                    double a = Angle(needle.Value) * Math.PI / 180, length = d / 2.0 * (needle.LenghtPercentage > 0 ? needle.LenghtPercentage / 100 : 0.9);
                    g.DrawLine(pen, center, new PointF(center.X + (float)(Math.Cos(a) * length), center.Y + (float)(Math.Sin(a) * length)));
                }
            using (var brush = new SolidBrush(ForeColor))
                g.DrawString(GaugeElement.Text, GaugeElement.Font ?? Font, brush, ClientRectangle, new StringFormat { Alignment = StringAlignment.Center });
        }

        public void SaveLayout(string fileName)
        {
            using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
                SaveLayout(writer);
        }

        public void SaveLayout(XmlWriter writer)
        {
            writer.WriteStartElement("RadRadialGauge");
            foreach (var p in typeof(RadRadialGauge).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                WriteProperty(writer, p, this);
            writer.WriteStartElement("GaugeElement");
            WriteProperties(writer, GaugeElement);
            writer.WriteEndElement();
            writer.WriteStartElement("Items");
            foreach (var item in Items)
            {
                writer.WriteStartElement(item.GetType().Name);
                WriteProperties(writer, item);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        public void LoadLayout(string fileName)
        {
            var doc = new XmlDocument();
            doc.Load(fileName);
            var root = doc.DocumentElement;
            ReadProperties(root, this);
            if (root["GaugeElement"] != null)
                ReadProperties(root["GaugeElement"], GaugeElement);
            Items.Clear();
            foreach (XmlElement node in root["Items"]?.ChildNodes.OfType<XmlElement>() ?? Enumerable.Empty<XmlElement>())
            {
                var type = typeof(RadRadialGauge).Assembly.GetType(typeof(RadRadialGauge).Namespace + "." + node.Name);
                if (type == null || !typeof(RadItem).IsAssignableFrom(type))
                    continue;
                var item = (RadItem)Activator.CreateInstance(type);
                ReadProperties(node, item);
                Items.Add(item);
            }
            Invalidate();
        }

        private static void WriteProperties(XmlWriter writer, object element)
        {
            foreach (var p in element.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.DeclaringType.Namespace == typeof(RadRadialGauge).Namespace || ElementProperties.Contains(p.Name))
                    WriteProperty(writer, p, element);
        }

        private static void WriteProperty(XmlWriter writer, PropertyInfo p, object owner)
        {
            if (!p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0)
                return;
            var converter = TypeDescriptor.GetConverter(p.PropertyType);
            object value = p.GetValue(owner);
            if (value != null && converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string)))
                writer.WriteAttributeString(p.Name, converter.ConvertToInvariantString(value));
        }

        private static void ReadProperties(XmlElement node, object owner)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                var p = owner.GetType().GetProperty(attribute.Name);
                if (p != null && p.CanWrite)
                    p.SetValue(owner, TypeDescriptor.GetConverter(p.PropertyType).ConvertFromInvariantString(attribute.Value));
            }
        }
    }
}

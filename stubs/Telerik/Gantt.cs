// Stand-in for Telerik RadGanttView: its element tree, timeline range and scale, timeline behaviour (cells and texts per range); the chart is drawn through its elements.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.Paint;

namespace Telerik.WinControls.UI
{
    public enum TimeRange { Week, Month, Year, Day, DayHalfHours, DayQuarterHours, Hour, Custom }

    public class RadScrollBarElement : LightVisualElement
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 100;
        public int Value { get; set; }
    }

    public class GanttTimelineCellsInfo
    {
        public GanttTimelineCellsInfo(int numberOfCells) { NumberOfcells = numberOfCells; }

        public int NumberOfcells { get; set; }
    }

    public class GanttViewTimelineDataItem
    {
        public GanttViewTimelineDataItem(DateTime start, DateTime end) { Start = start; End = end; }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    public class GanttViewTimelineCellElement : LightVisualElement
    {
        public GanttViewTimelineCellElement(GanttViewGraphicalViewElement graphicalViewElement) { GraphicalViewElement = graphicalViewElement; }

        public GanttViewGraphicalViewElement GraphicalViewElement { get; }
    }

    /// <summary>The upper band of a timeline item: the behaviour's text for the item.</summary>
    public class GanttViewTimelineItemTopElement : LightVisualElement
    {
        protected override void PaintElement(IGraphics graphics, float angle, SizeF scale)
        {
            var item = (GanttViewTimelineItemElement)Parent;
            var band = item.BoundingRectangle;
            band.Height /= 2;
            var g = (Graphics)graphics.UnderlayGraphics;
            g.DrawRectangle(Pens.Gray, band);
            g.DrawString(item.GraphicalViewElement.TimelineBehavior.GetTimelineTopElementText(item.Data), Font ?? Control.DefaultFont, Brushes.Black, band.X + 2, band.Y + 2);
        }
    }

    /// <summary>The lower band of a timeline item: its cells, as many as the behaviour gives, with the behaviour's texts.</summary>
    public class GanttViewTimelineItemBottomStackElement : LightVisualElement
    {
        protected override void PaintElement(IGraphics graphics, float angle, SizeF scale)
        {
            var item = (GanttViewTimelineItemElement)Parent;
            var behavior = item.GraphicalViewElement.TimelineBehavior;
            var r = item.BoundingRectangle;
            int half = r.Height / 2;
            int cells = Math.Max(1, behavior.GetTimelineCellInfoForItem(item.Data, item.GraphicalViewElement.TimelineRange).NumberOfcells);
            var g = (Graphics)graphics.UnderlayGraphics;
            for (int i = 0; i < cells; i++)
            {
                var cell = new RectangleF(r.X + r.Width * i / (float)cells, r.Y + half, r.Width / (float)cells, r.Height - half);
                g.DrawRectangle(Pens.LightGray, cell.X, cell.Y, cell.Width, cell.Height);
                g.DrawString(behavior.GetTimelineBottomElementText(item.Data, i), Font ?? Control.DefaultFont, Brushes.Black, cell);
            }
        }
    }

    /// <summary>One timeline item: a top band and a stack of cells below it.</summary>
    public class GanttViewTimelineItemElement : LightVisualElement
    {
        public GanttViewTimelineItemElement(GanttViewTimelineDataItem data, GanttViewGraphicalViewElement graphicalViewElement)
        {
            Data = data;
            GraphicalViewElement = graphicalViewElement;
        }

        public GanttViewTimelineDataItem Data { get; }
        public GanttViewGraphicalViewElement GraphicalViewElement { get; }
        public SizeF PositionOffset { get; set; }
        public Rectangle BoundingRectangle => new Rectangle(Bounds.X + (int)PositionOffset.Width, Bounds.Y + (int)PositionOffset.Height, Bounds.Width, Bounds.Height);

        protected override void CreateChildElements()
        {
            base.CreateChildElements();
            AddChild(CreateTimelineItemTopElement());
            AddChild(CreateTimelineItemBottomStackElement());
        }

        public virtual GanttViewTimelineItemTopElement CreateTimelineItemTopElement() => new GanttViewTimelineItemTopElement();

        public virtual GanttViewTimelineItemBottomStackElement CreateTimelineItemBottomStackElement() => new GanttViewTimelineItemBottomStackElement();
    }

    /// <summary>What the timeline shows for a range: where it starts and ends, how many cells an item has and their texts.</summary>
    public class BaseGanttViewTimelineBehavior
    {
        public GanttViewGraphicalViewElement GraphicalViewElement { get; internal set; }

        /// <summary>The timeline start moved back to the beginning of its day, week (Monday), month or year.</summary>
        public DateTime AdjustedTimelineStart
        {
            get
            {
                var start = (GraphicalViewElement?.TimelineStart ?? DateTime.Today).Date;
                switch (GraphicalViewElement?.TimelineRange ?? TimeRange.Week)
                {
                    case TimeRange.Week: return start.AddDays(-(((int)start.DayOfWeek + 6) % 7));
                    case TimeRange.Month: return new DateTime(start.Year, start.Month, 1);
                    case TimeRange.Year: return new DateTime(start.Year, 1, 1);
                    default: return start;
                }
            }
        }

        /// <summary>The timeline end moved on to the end of its day.</summary>
        public DateTime AdjustedTimelineEnd => (GraphicalViewElement?.TimelineEnd ?? DateTime.Today).Date.AddDays(1);

        public virtual GanttViewTimelineCellElement CreateElement() => new GanttViewTimelineCellElement(GraphicalViewElement);

        public virtual GanttTimelineCellsInfo GetTimelineCellInfoForItem(GanttViewTimelineDataItem item, TimeRange timeRange)
        {
            switch (timeRange)
            {
                case TimeRange.Week: return new GanttTimelineCellsInfo(7);
                case TimeRange.Month: return new GanttTimelineCellsInfo(DateTime.DaysInMonth(item.Start.Year, item.Start.Month));
                case TimeRange.Year: return new GanttTimelineCellsInfo(12);
                case TimeRange.Day: return new GanttTimelineCellsInfo(24);
                case TimeRange.DayHalfHours: return new GanttTimelineCellsInfo(48);
                case TimeRange.DayQuarterHours: return new GanttTimelineCellsInfo(96);
                default: return new GanttTimelineCellsInfo(1);
            }
        }

        public virtual string GetTimelineTopElementText(GanttViewTimelineDataItem item)
        {
            switch (GraphicalViewElement?.TimelineRange ?? TimeRange.Week)
            {
                case TimeRange.Year: return item.Start.ToString("yyyy", CultureInfo.CurrentCulture);
                case TimeRange.Month: return item.Start.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
                case TimeRange.Week: return item.Start.ToString("d", CultureInfo.CurrentCulture) + " - " + item.End.ToString("d", CultureInfo.CurrentCulture);
                default: return item.Start.ToString("D", CultureInfo.CurrentCulture);
            }
        }

        public virtual string GetTimelineBottomElementText(GanttViewTimelineDataItem item, int index)
        {
            switch (GraphicalViewElement?.TimelineRange ?? TimeRange.Week)
            {
                case TimeRange.Year: return item.Start.AddMonths(index).ToString("MMM", CultureInfo.CurrentCulture);
                case TimeRange.Month:
                case TimeRange.Week: return item.Start.AddDays(index).ToString("dd", CultureInfo.CurrentCulture);
                case TimeRange.DayHalfHours: return item.Start.AddMinutes(30 * index).ToString("t", CultureInfo.CurrentCulture);
                case TimeRange.DayQuarterHours: return item.Start.AddMinutes(15 * index).ToString("t", CultureInfo.CurrentCulture);
                default: return item.Start.AddHours(index).ToString("t", CultureInfo.CurrentCulture);
            }
        }
    }

    /// <summary>Keeps the scroll range of the timeline: the timeline's length in pixels at the current scale.</summary>
    public class GanttTimelineScroller
    {
        private readonly GanttViewGraphicalViewElement owner;

        internal GanttTimelineScroller(GanttViewGraphicalViewElement owner) { this.owner = owner; }

        public void UpdateScrollRange()
        {
            var b = owner.TimelineBehavior;
            owner.HorizontalScrollBarElement.Maximum = Math.Max(0, (int)((b.AdjustedTimelineEnd - b.AdjustedTimelineStart).TotalSeconds / Math.Max(1, owner.OnePixelTime.TotalSeconds)));
        }
    }

    /// <summary>
    /// The chart side of the Gantt view: timeline range, scale (time per pixel), behaviour and scroll bar. It sits at
    /// the origin of its own pane, right of the text view; a change of range or scale repaints the view.
    /// </summary>
    public class GanttViewGraphicalViewElement : LightVisualElement
    {
        private BaseGanttViewTimelineBehavior behavior;
        private TimeRange range = TimeRange.Week;
        private DateTime start = DateTime.Today, end = DateTime.Today.AddDays(14);
        private TimeSpan onePixelTime = TimeSpan.FromHours(1);

        public GanttViewGraphicalViewElement(RadGanttViewElement ganttView)
        {
            GanttViewElement = ganttView;
            TimelineBehavior = new BaseGanttViewTimelineBehavior();
            TimelineScroller = new GanttTimelineScroller(this);
        }

        public RadGanttViewElement GanttViewElement { get; }
        public TimeRange TimelineRange { get => range; set => Set(ref range, value); }
        public DateTime TimelineStart { get => start; set => Set(ref start, value); }
        public DateTime TimelineEnd { get => end; set => Set(ref end, value); }
        public TimeSpan OnePixelTime { get => onePixelTime; set => Set(ref onePixelTime, value); }
        public RadScrollBarElement HorizontalScrollBarElement { get; } = new RadScrollBarElement();
        public GanttTimelineScroller TimelineScroller { get; }

        public BaseGanttViewTimelineBehavior TimelineBehavior
        {
            get => behavior;
            set { behavior = value; behavior.GraphicalViewElement = this; }
        }

        private void Set<T>(ref T field, T value)
        {
            field = value;
            GanttViewElement.Owner?.Invalidate();
        }

        /// <summary>A point of the Gantt control in this element's coordinates.</summary>
        public Point PointFromScreen(Point point) => new Point(point.X - GanttViewElement.TextViewElement.Size.Width, point.Y);

        /// <summary>The background; items and the timeline are painted over it.</summary>
        protected override void PaintElement(IGraphics graphics, float angle, SizeF scale) => graphics.FillRectangle(new Rectangle(Point.Empty, Size), Color.White);
    }

    public class GanttViewTextViewElement : LightVisualElement { }

    public class GanttViewDataItem
    {
        public string Title { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public decimal Progress { get; set; }
        public object Tag { get; set; }
        public GanttViewDataItemCollection Items { get; } = new GanttViewDataItemCollection();
    }

    /// <summary>Items; a change repaints the view that holds them.</summary>
    public class GanttViewDataItemCollection : Collection<GanttViewDataItem>
    {
        internal Action Changed;

        /// <summary>
        /// Only inserting and clearing call Changed and so repaint the view. Removing or replacing
        /// an item goes through Collection's RemoveItem and SetItem, which are not overridden, so
        /// the chart keeps showing the old rows until something else invalidates it. Telerik's
        /// RadGanttView refreshes on any change to its items.
        /// </summary>
        protected override void InsertItem(int index, GanttViewDataItem item) { base.InsertItem(index, item); Changed?.Invoke(); }

        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(); }
    }

    public class GanttViewTextViewColumn
    {
        public GanttViewTextViewColumn(string name) : this(name, name) { }

        public GanttViewTextViewColumn(string name, string headerText) { Name = name; HeaderText = headerText; FieldName = name; }

        public string Name { get; set; }
        public string HeaderText { get; set; }
        public string FieldName { get; set; }
        public int Width { get; set; } = 100;
    }

    public class GanttViewTimelineItemElementCreatingEventArgs : EventArgs
    {
        public GanttViewTimelineItemElementCreatingEventArgs(GanttViewTimelineDataItem item) { Item = item; }

        public GanttViewTimelineDataItem Item { get; }
        public GanttViewTimelineItemElement ItemElement { get; set; }
    }

    /// <summary>The element of one item's row, as hit testing gives it.</summary>
    public class GanttViewBaseItemElement : LightVisualElement
    {
        public GanttViewBaseItemElement(GanttViewDataItem data) { Data = data; }

        public GanttViewDataItem Data { get; }
    }

    public class RadGanttViewElement : LightVisualElement
    {
        private GanttViewGraphicalViewElement graphical;

        internal RadGanttView Owner { get; set; }

        public GanttViewGraphicalViewElement GraphicalViewElement => graphical ?? (graphical = CreateGraphicalViewElement(this));
        public GanttViewTextViewElement TextViewElement { get; } = new GanttViewTextViewElement();
        public List<GanttViewTextViewColumn> Columns { get; } = new List<GanttViewTextViewColumn>();
        public int HeaderHeight { get; set; } = 50;
        public int ItemHeight { get; set; } = 25;

        protected virtual GanttViewGraphicalViewElement CreateGraphicalViewElement(RadGanttViewElement ganttView) => new GanttViewGraphicalViewElement(ganttView);
    }

    /// <summary>
    /// The Gantt view: items as rows, text columns on the left; on the right the graphical view element paints the
    /// chart's background, then each item's bar, then the timeline items (their top and bottom elements).
    /// </summary>
    public class RadGanttView : RadControl
    {
        private RadGanttViewElement element;
        private readonly Dictionary<GanttViewDataItem, GanttViewBaseItemElement> itemElements = new Dictionary<GanttViewDataItem, GanttViewBaseItemElement>();

        public RadGanttView()
        {
            DoubleBuffered = true;
            Items.Changed = Invalidate;
        }

        public RadGanttViewElement GanttViewElement
        {
            get
            {
                if (element == null)
                {
                    element = CreateGanttViewElement();
                    element.Owner = this;
                }
                return element;
            }
        }

        public GanttViewDataItemCollection Items { get; } = new GanttViewDataItemCollection();

        public event EventHandler<GanttViewTimelineItemElementCreatingEventArgs> TimelineItemElementCreating;

        protected virtual RadGanttViewElement CreateGanttViewElement() => new RadGanttViewElement();

        /// <summary>Items and their children, in row order.</summary>
        private IEnumerable<GanttViewDataItem> Rows(IEnumerable<GanttViewDataItem> items) => items.SelectMany(i => new[] { i }.Concat(Rows(i.Items)));

        private int TextViewWidth => GanttViewElement.Columns.Sum(c => c.Width);

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            GanttViewElement.TextViewElement.Size = new Size(TextViewWidth, Height);
            GanttViewElement.GraphicalViewElement.Bounds = new Rectangle(0, 0, Math.Max(0, Width - TextViewWidth), Height);
        }

        protected internal override RadElement GetElementAtPoint(Point point)
        {
            var view = GanttViewElement;
            if (point.Y < view.HeaderHeight)
                return null;
            var item = Rows(Items).ElementAtOrDefault((point.Y - view.HeaderHeight) / view.ItemHeight);
            if (item == null)
                return null;
            if (!itemElements.TryGetValue(item, out var itemElement))
                itemElements[item] = itemElement = new GanttViewBaseItemElement(item);
            return itemElement;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var view = GanttViewElement;
            var graphical = view.GraphicalViewElement;
            var g = e.Graphics;
            int x = 0, y = view.HeaderHeight;
            foreach (var column in view.Columns)
            {
                g.DrawString(column.HeaderText, Font, Brushes.Black, x + 2, view.HeaderHeight - Font.Height - 2);
                x += column.Width;
            }
            foreach (var item in Rows(Items))
            {
                x = 0;
                foreach (var column in view.Columns)
                {
                    object value = column.FieldName == "Start" ? item.Start : column.FieldName == "End" ? item.End : (object)item.Title;
                    g.DrawString(Convert.ToString(value, CultureInfo.CurrentCulture), Font, Brushes.Black, new RectangleF(x + 2, y + 4, column.Width - 4, view.ItemHeight - 4));
                    x += column.Width;
                }
                y += view.ItemHeight;
            }

            // The graphical view paints in its own coordinates, right of the text view.
            var graphics = new RadGdiGraphics(g);
            var area = new Rectangle(Point.Empty, graphical.Size);
            g.TranslateTransform(TextViewWidth, 0);
            g.SetClip(area);
            graphical.Paint(graphics);
            g.SetClip(area);
            double secondsPerPixel = Math.Max(1, graphical.OnePixelTime.TotalSeconds);
            int Pixel(DateTime t) => (int)((t - graphical.TimelineBehavior.AdjustedTimelineStart).TotalSeconds / secondsPerPixel) - graphical.HorizontalScrollBarElement.Value;
            y = view.HeaderHeight;
            foreach (var item in Rows(Items))
            {
                int left = Math.Max(0, Pixel(item.Start)), right = Pixel(item.End);
                if (right > left)
                    g.FillRectangle(Brushes.SteelBlue, left, y + 5, right - left, view.ItemHeight - 10);
                y += view.ItemHeight;
            }
            PaintTimeline(graphics, graphical, Pixel);
            g.ResetTransform();
            g.ResetClip();
        }

        /// <summary>
        /// The header: one timeline item per week, month, year or day of the range, laid out side by side, each the
        /// element TimelineItemElementCreating gives (or a plain one) with its top and bottom elements.
        /// </summary>
        private void PaintTimeline(IGraphics graphics, GanttViewGraphicalViewElement graphical, Func<DateTime, int> pixel)
        {
            var behavior = graphical.TimelineBehavior;
            var range = graphical.TimelineRange;
            int left = pixel(behavior.AdjustedTimelineStart);
            for (var start = behavior.AdjustedTimelineStart; start < behavior.AdjustedTimelineEnd;)
            {
                var end = range == TimeRange.Week ? start.AddDays(7) : range == TimeRange.Month ? start.AddMonths(1) : range == TimeRange.Year ? start.AddYears(1) : start.AddDays(1);
                int width = pixel(end) - pixel(start);
                if (left + width > 0 && left < graphical.Size.Width)
                {
                    var data = new GanttViewTimelineDataItem(start, end);
                    var e = new GanttViewTimelineItemElementCreatingEventArgs(data);
                    TimelineItemElementCreating?.Invoke(this, e);
                    var itemElement = e.ItemElement ?? new GanttViewTimelineItemElement(data, graphical);
                    itemElement.Bounds = new Rectangle(left, 0, width, GanttViewElement.HeaderHeight);
                    foreach (var child in itemElement.Children)
                        child.Paint(graphics);
                }
                left += width;
                start = end;
            }
        }
    }
}

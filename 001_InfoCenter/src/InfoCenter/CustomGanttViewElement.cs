/*
 * Customizes a Telerik Gantt view so that its Day and Month timelines step by a chosen number of
 * hours or days, and so that its chart can paint day bands. CustomGanttViewElement holds both
 * steps and creates CustomGanttViewGraphicalViewElement. GanttViewTimelineBehavior reads the steps
 * by casting GraphicalViewElement.GanttViewElement back to CustomGanttViewElement, so it works
 * only under that element. Changing a step flips TimelineRange to Custom and back, which makes the
 * timeline rebuild. The graphical element maps dates to scrolled x pixels, and both its own day
 * painting and the timeline top element use that mapping for alignment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Telerik.WinControls.UI;
using Telerik.WinControls;

using Telerik.WinControls.Primitives;
using Telerik.WinControls.TextPrimitiveUtils;

using Telerik.WinControls.Layouts;

using Telerik.WinControls.Paint;
using System.Windows.Forms;
using System.Drawing;

namespace InfoCenter
{
internal class CustomGanttViewElement : RadGanttViewElement
{
  /// <summary>
  /// Ignores the ganttView argument and passes this element. The object returned here is what the
  /// timeline top element later casts to CustomGanttViewGraphicalViewElement.
  /// </summary>
  protected override GanttViewGraphicalViewElement CreateGraphicalViewElement(RadGanttViewElement ganttView)
  {
    return new CustomGanttViewGraphicalViewElement(this);
  }

  /// <summary>
  /// Reports the base type so that themes apply the styling defined for RadGanttViewElement to this
  /// subclass.
  /// </summary>
  protected override Type ThemeEffectiveType
  {
    get
    {
      return typeof(RadGanttViewElement);
    }
  }

    /// <summary>
    /// Both steps start at 1: one hour per Day cell and one day per Month cell. If anything fails,
    /// the element is disposed before the exception is rethrown.
    /// </summary>
    public CustomGanttViewElement()
    {
        try
        {
            m_nTimeLineHourOffset = 1;
            m_nTimeLineDayOffset = 1;
        }
        catch
        {
            base.Dispose();
            throw;
        }
    }
    public int TimeLineHourOffset
    {
        get
        {
            return m_nTimeLineHourOffset;
        }
        set
        {
            // Clamps to 1..24 before comparing, so 0 or a negative value becomes 1 and 30 becomes
            // 24. Setting a value that clamps to the current one does nothing.
            if (value > 24)
            {
                value = 24;
            }
            else
            {
                value = ((value >= 1) ? value : 1);
            }
            if (m_nTimeLineHourOffset != value)
            {
                m_nTimeLineHourOffset = value;
                // Switching to Custom and then back to the saved range makes the graphical view
                // rebuild its cells with the new step. Any exception from that is swallowed, and
                // the new step stays stored either way.
                TimeRange timelineRange = base.GraphicalViewElement.TimelineRange;
                try
                {
                    base.GraphicalViewElement.TimelineRange = TimeRange.Custom;
                    base.GraphicalViewElement.TimelineRange = timelineRange;
                }
                catch (Exception)
                {
                }
            }
        }
    }

    public int TimeLineDayOffset
    {
        get
        {
            return m_nTimeLineDayOffset;
        }
        set
        {
            // Follows the same pattern as TimeLineHourOffset but clamps to 1..31: for example, 0
            // becomes 1 and 40 becomes 31.
            if (value > 31)
            {
                value = 31;
            }
            else
            {
                value = ((value >= 1) ? value : 1);
            }
            if (m_nTimeLineDayOffset != value)
            {
                m_nTimeLineDayOffset = value;
                TimeRange timelineRange = base.GraphicalViewElement.TimelineRange;
                try
                {
                    base.GraphicalViewElement.TimelineRange = TimeRange.Custom;
                    base.GraphicalViewElement.TimelineRange = timelineRange;
                }
                catch (Exception)
                {
                }
            }
        }
    }

    // eigene Felder
    protected int m_nTimeLineHourOffset;
    protected int m_nTimeLineDayOffset;

}


/// <summary>
/// Only assigns the theme role of the stock timeline cell, so the themed look still applies to this
/// subclass.
/// </summary>
internal class CustomGanttViewTimelineCellElement : GanttViewTimelineCellElement
{
  public CustomGanttViewTimelineCellElement(GanttViewGraphicalViewElement element)
    : base((GanttViewGraphicalViewElement) element)
  {
        try
        {
            this.ThemeRole = "GanttViewTimelineCellElement";
        }
        catch
        {
            base.Dispose();
            throw;
        }
    }
}

internal class GanttViewTimelineBehavior : BaseGanttViewTimelineBehavior
{
    public override GanttViewTimelineCellElement CreateElement()
    {
        return new CustomGanttViewTimelineCellElement(base.GraphicalViewElement);
    }

    public override GanttTimelineCellsInfo GetTimelineCellInfoForItem(GanttViewTimelineDataItem item, TimeRange timeRange)
    {
        // The base result is computed for every range but is returned only for ranges other than
        // Day and Month.
        GanttTimelineCellsInfo result = base.GetTimelineCellInfoForItem(item, timeRange);
        if (timeRange == TimeRange.Day)
        {
            // Divides 24 hours by the step using integer division: a step of 6 gives 4 cells, and
            // a step of 5 also gives 4 because 24 / 5 truncates to 4.
            return new GanttTimelineCellsInfo(24 / ((CustomGanttViewElement)base.GraphicalViewElement.GanttViewElement).TimeLineHourOffset);
        }
        if (timeRange == TimeRange.Month)
        {
            // Cells per month is the month's length divided by the day step, rounded; a step of 7
            // gives 4 cells, a step of 31 still one.
            return new GanttTimelineCellsInfo((int)Math.Round((double)DateTime.DaysInMonth(item.Start.Year, item.Start.Month) / ((CustomGanttViewElement)base.GraphicalViewElement.GanttViewElement).TimeLineDayOffset));
        }
        return result;
    }

    public override string GetTimelineTopElementText(GanttViewTimelineDataItem item)
    {
        if (base.GraphicalViewElement.TimelineRange == TimeRange.Week)
        {
            // ISO 8601 week number, shown as for example "KW 03 2024". The year is that of the
            // week's Thursday, which near the turn of the year can differ from item.Start's year.
            int weekOfYear = Helpers.GetIso8601WeekOfYear(item.Start);

            // ((int)DayOfWeek + 6) % 7 numbers Monday as 0 through Sunday as 6, so 3 minus that
            // value lands on the Thursday of the Monday-based week. A Monday start adds 3 days,
            // and a Sunday start subtracts 3.
            return string.Format(CultureInfo.CurrentUICulture, "KW {0:00} {1:yyyy}", weekOfYear, item.Start.AddDays(3 - ((int)item.Start.DayOfWeek + 6) % 7));
        }
        else if (base.GraphicalViewElement.TimelineRange == TimeRange.Day)
        {
            // The Day header shows the abbreviated day name followed by the short date pattern of
            // the current culture.
            return string.Format(CultureInfo.CurrentUICulture, "{0:ddd} {1}", item.Start, item.Start.ToString("d"));
        }
        return base.GetTimelineTopElementText(item);
    }

    public override string GetTimelineBottomElementText(GanttViewTimelineDataItem item, int index)
    {
        if (base.GraphicalViewElement.TimelineRange == TimeRange.Month)
        {
            // Month cell labels advance the start date by index times the day step and show the
            // day of the month. With a start on the 1st and a step of 7, index 2 shows 15.
            return item.Start.AddDays((int)((CustomGanttViewElement)(object)base.GraphicalViewElement.GanttViewElement).TimeLineDayOffset * index).Day.ToString();
        }
        else if (base.GraphicalViewElement.TimelineRange == TimeRange.Week)
        {
            // Week cells are one day each. The label is the first letter of the abbreviated day
            // name in the current culture plus the two-digit day of the month, for Start plus
            // index days.
            CultureInfo cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
            double index2 = (double)index;
            DateTime dateTime = item.Start.AddDays(index2);
            string text = dateTime.ToString("ddd", cultureInfo).Substring(0, 1);
            string format = "{0} {1:dd}";
            DateTime start = item.Start;
            dateTime = start.AddDays(index2);
            return string.Format(CultureInfo.CurrentUICulture, format, text, dateTime);
        }
        else if (base.GraphicalViewElement.TimelineRange == TimeRange.Day)
        {
            DateTime dateTime = item.Start;
            // Each Day cell starts at Start plus step times index hours and is shown in the short
            // time pattern; with a step of 6, index 3 is Start plus 18 hours. The product is
            // checked, so an int overflow throws OverflowException.
            return dateTime.AddHours(checked((double)((int)((CustomGanttViewElement)(object)base.GraphicalViewElement.GanttViewElement).TimeLineHourOffset * index))).ToString("t", CultureInfo.CurrentCulture);
        }
        return base.GetTimelineBottomElementText(item, index);
    }
}

internal class CustomGanttViewGraphicalViewElement : GanttViewGraphicalViewElement
{
    /// <summary>
    /// PaintElement tests this list with Contains against midnight values, so only entries whose
    /// time part is zero ever match.
    /// </summary>
    private List<DateTime> _SpecialDates;
    private bool _DrawElements;

    public bool DrawElements
    {
        get
        {
            return _DrawElements;
        }
        set
        {
            _DrawElements = value;
        }
    }
    public int SpecialDatesCount
    {
        get
        {
        return _SpecialDates.Count;
        }
    }
    public List<DateTime> SpecialDates
    {
        get
        {
            // Returns a copy, so changing the returned list does not change the dates used for
            // painting.
            List<DateTime> get_Addin = new List<DateTime>();
            get_Addin.AddRange(_SpecialDates);
            return get_Addin;
        }
        set
        {
            // Replaces the contents of the existing list rather than the list object. A null value
            // throws from AddRange after the list has already been cleared.
            _SpecialDates.Clear();
            _SpecialDates.AddRange(value);
        }
    }

    // Umrechnung des Datums in x-Koordinate
    public double PointFromDate(DateTime date) {
        double num;
        checked
        {
            DateTime dateTime = this.TimelineBehavior.AdjustedTimelineStart;
            TimeSpan timeSpan = date - dateTime;
            TimeSpan timeSpan2 = this.OnePixelTime;
            // Computes pixels from the adjusted timeline start as elapsed seconds divided by the
            // seconds one pixel stands for. At one pixel per hour, a date two days after the start
            // gives 48, and a scroll value of 10 turns that into 38.
            num = timeSpan.TotalSeconds / timeSpan2.TotalSeconds;
        }
        num -= this.HorizontalScrollBarElement.Value;
        return num;
    }

    public CustomGanttViewGraphicalViewElement(RadGanttViewElement ganttView) : base(ganttView)
    {
        try
        {
            this._SpecialDates = new List<DateTime>();
            this.DrawElements = false;
        }
        catch
        {
            base.Dispose();
            throw;
        }
    } // End of New constructor

    protected override Type ThemeEffectiveType
    {
      get
      {
        return typeof (GanttViewGraphicalViewElement);
      }
    }

  /// <summary>
  /// Paints the element normally first. Then, if DrawElements is set, it fills one band per day
  /// from the header bottom to the element bottom and draws a light blue line at the start of each
  /// day.
  /// </summary>
  protected override void PaintElement(IGraphics graphics, float angle, SizeF scale)
  {
    base.PaintElement(graphics, angle, scale);
    if (DrawElements == true ) {
        checked
        {
            Rectangle bounds = this.Bounds;
            Graphics graphics2 = (Graphics)graphics.UnderlayGraphics;
            // UnderlayGraphics must be a System.Drawing.Graphics, or this cast throws. The clip
            // cuts off bands that stick out past the element bounds and is reset after the loop.
            graphics2.SetClip(bounds);
            // Datum für 0 Uhr für den Start des Timelines holen
            DateTime dateTime = this.TimelineBehavior.AdjustedTimelineStart;
            double value = this.HorizontalScrollBarElement.Value;
            // The first visible moment is the timeline start plus the scroll value times the
            // seconds per pixel. Truncating it to midnight lets the first, partly scrolled-off day
            // be drawn from its own start.
            DateTime dateTime2 = dateTime.AddSeconds(this.OnePixelTime.TotalSeconds * value);
            DateTime dateTime3 = new DateTime(dateTime2.Year, dateTime2.Month, dateTime2.Day);
            // Gives the day width in pixels, rounded: at 30 minutes per pixel, 86400 / 1800 gives
            // 48.
            int num = (int)global::System.Math.Round(86400.0 / this.OnePixelTime.TotalSeconds);
            DateTime adjustedTimelineEnd = this.TimelineBehavior.AdjustedTimelineEnd;
            int value2;
            int value3;
            // Tag-Schleife
            while (dateTime3 <= adjustedTimelineEnd)
            {
                int height;
                value2 = (int)this.PointFromDate(dateTime3);
                // Bands begin below the header, so each rectangle's height is the element height
                // minus the header height.
                value3 = this.GanttViewElement.HeaderHeight;
                height = this.Bounds.Height;
                // Wochenende nur grau ausmalen
                if (dateTime3.DayOfWeek != DayOfWeek.Saturday && dateTime3.DayOfWeek != DayOfWeek.Sunday)
                {
                    // Only weekdays are checked against the special dates, so a special date that
                    // falls on a Saturday or Sunday is still painted gray.
                    if (_SpecialDates.Contains(dateTime3.Date))
                    {
                        Color color = Color.LightCoral;
                        Rectangle rectTag = new Rectangle((int)value2, (int)value3, (int)num, (int)(height - value3));
                        graphics.FillRectangle(rectTag, color);
                    } else
                    {
                        Color color = Color.White;
                        Rectangle rectTag = new Rectangle((int)value2, (int)value3, (int)num, (int)(height - value3));
                        graphics.FillRectangle(rectTag, color);
                    }
                } else
                {
                    Color color = Color.LightGray;
                    Rectangle rectTag = new Rectangle((int)value2, (int)value3, (int)num, (int)(height - value3));
                    graphics.FillRectangle(rectTag, color);
                }
                Color colVline = Color.LightBlue;
                graphics.DrawLine(colVline, value2, value3, value2, height);

                // Linien zeichnen

                dateTime3 = dateTime3.AddDays(1);
                // The end is read again on each pass, so the loop stops at the timeline's current
                // end.
                adjustedTimelineEnd = this.TimelineBehavior.AdjustedTimelineEnd;
            }
            graphics2.ResetClip();
        }
    }
  }

}

internal class CustomGanttViewTimelineItemTopElement : GanttViewTimelineItemTopElement
{
  public CustomGanttViewTimelineItemTopElement()
   : base()
  {
        try
        {
            this.ThemeRole = "GanttViewTimelineItemTopElement";
        }
        catch
        {
            base.Dispose();
            throw;
        }
  }

  protected override void PaintOverride(IGraphics screenRadGraphics, Rectangle clipRectangle, float angle, SizeF scale, bool useRelativeTransformation)
  {
    // The parent must be a GanttViewTimelineItemElement whose graphical view is a
    // CustomGanttViewGraphicalViewElement; otherwise these casts throw InvalidCastException.
    GanttViewTimelineItemElement pParent = (GanttViewTimelineItemElement) this.Parent;
    int num = 0;

    CustomGanttViewGraphicalViewElement graphicalViewElement = (CustomGanttViewGraphicalViewElement) pParent.GraphicalViewElement;
    SizeF positionOffset;
    SizeF sizeF;
    double num2;
    double num3;
    num = (int) Math.Round(graphicalViewElement.PointFromDate(pParent.Data.Start));
    double num5 = graphicalViewElement.PointFromDate(pParent.Data.End);
    // If the parent sits somewhere other than the rounded x of Data.Start, the gap is added to
    // PositionOffset.Width before the base paint runs. For a bounding X of 100 and a computed x of
    // 96, the width offset drops by 4.
    if (pParent.BoundingRectangle.X != num)
    {
      positionOffset = pParent.PositionOffset;
      SizeF size = pParent.PositionOffset;
      Rectangle boundingRectangle = pParent.BoundingRectangle;
      num2 = (float) (num - boundingRectangle.X);
      num3 = (float) (size.Width + num2);
      sizeF = new SizeF((float) num3, positionOffset.Height);
      pParent.PositionOffset = sizeF;
    }
    base.PaintOverride(screenRadGraphics, clipRectangle, angle, scale, useRelativeTransformation);
  }
}

/// <summary>
/// Sets only the theme role of the stock bottom stack element; its painting is the unchanged base
/// painting.
/// </summary>
internal class CustomGanttViewTimelineItemBottomStackElement : GanttViewTimelineItemBottomStackElement
{
  public CustomGanttViewTimelineItemBottomStackElement()
  {
        try
        {
            this.ThemeRole = "GanttViewTimelineItemBottomStackElement";
        }
        catch
        {
            base.Dispose();
            throw;
        }
    }

  protected override void PaintOverride(IGraphics screenRadGraphics, Rectangle clipRectangle, float angle, SizeF scale, bool useRelativeTransformation)
  {
    base.PaintOverride(screenRadGraphics, clipRectangle, angle, scale, useRelativeTransformation);
  }

}

}

/*
 * Provides a Gantt chart control whose zoom is a single integer level that sets the timeline
 * range, the time each pixel spans and the header hour and day offsets. Ctrl plus the mouse wheel
 * changes that level and then scrolls the chart so the moment under the pointer stays under it.
 * The element factory override installs a custom element that the zoom setter depends on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace InfoCenter
{
  class CustomGanttView : RadGanttView
  {
    protected int m_nZoomValue;

    /// <summary>
    /// The ZoomValue setter casts GanttViewElement to CustomGanttViewElement, so that cast holds
    /// only because this override supplies that element.
    /// </summary>
    protected override RadGanttViewElement CreateGanttViewElement()
    {
      return new CustomGanttViewElement();
    }

    public CustomGanttView()
    {
      bool f_bCreated = false;
      try
      {
        // Starting level 110 gives 110³·0.005 = 6655 seconds per pixel, which selects the Week
        // range with hour and day offsets of 1.
        this.ZoomValue = 110;

        f_bCreated = true;
      }
      finally
      {
        // Only reached when setting the zoom threw, so a half-built control is disposed before the
        // exception leaves the constructor.
        if (!f_bCreated)
          this.Dispose(true);
      }
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      // handle wheel events
      if ((ModifierKeys & Keys.Control) != 0)
      {
        // zoom in/out
        int f_nOffset = e.Delta * SystemInformation.MouseWheelScrollLines / 120;

        Point f_ptMouseLocation = e.Location;
        f_ptMouseLocation = GanttViewElement.GraphicalViewElement.PointFromScreen(f_ptMouseLocation);

        Size f_szTextView = this.GanttViewElement.TextViewElement.Size;
        Point f_ptRelativeMouse = e.Location;
        int f_nLeftScroll = GanttViewElement.GraphicalViewElement.HorizontalScrollBarElement.Value - f_szTextView.Width;
        // Chart pixel under the pointer, measured from the timeline start: pointer X plus
        // horizontal scroll, minus the text view's width.
        int f_nMouseX = f_ptRelativeMouse.X + f_nLeftScroll;

        TimeSpan f_tsPointValue = GanttViewElement.GraphicalViewElement.OnePixelTime;
        DateTime f_dtTimeLineStart = GanttViewElement.GraphicalViewElement.TimelineBehavior.AdjustedTimelineStart;
        // The time under the pointer must be captured before the zoom changes OnePixelTime and the
        // adjusted start.
        DateTime f_dtMouseTime = f_dtTimeLineStart.AddSeconds(f_tsPointValue.TotalSeconds * f_nMouseX);

        ZoomValue -= f_nOffset;


        DateTime f_dtLeftTimeStampAfter = GanttViewElement.GraphicalViewElement.TimelineBehavior.AdjustedTimelineStart;
        TimeSpan f_tsDifference = f_dtMouseTime - f_dtLeftTimeStampAfter;
        TimeSpan f_tsChartSpan = GanttViewElement.GraphicalViewElement.OnePixelTime;
        // Pixel distance of the same time from the new timeline start, using the new seconds per
        // pixel.
        double f_dblOffset = f_tsDifference.TotalSeconds / f_tsChartSpan.TotalSeconds;


        Point f_ptRelativeMouseAfter = e.Location;
        Size f_szTextViewAfter = this.GanttViewElement.TextViewElement.Size;
        int f_nMouseOffsetX = (int)Math.Round(f_dblOffset) - f_ptRelativeMouseAfter.X;

        // Scroll that puts that pixel back under the pointer; out-of-range values leave the scroll
        // unchanged.
        int f_nScrollValueAfter = f_szTextViewAfter.Width + f_nMouseOffsetX;

        if (f_nScrollValueAfter <= GanttViewElement.GraphicalViewElement.HorizontalScrollBarElement.Maximum &&
            f_nScrollValueAfter >= 0)
          GanttViewElement.GraphicalViewElement.HorizontalScrollBarElement.Value = f_nScrollValueAfter;

        GC.KeepAlive(this);
      }
      else
      {
        base.OnMouseWheel(e);
      }
    }



    public int ZoomValue
    {
      get { return m_nZoomValue; }
      set
      {
        // Levels are clamped to 6..255 before being stored, so the getter returns the clamped
        // value.
        if (value > 255)
          value = 255;
        else if (value < 6)
          value = 6;

        m_nZoomValue = value;

        // Cubic mapping makes low levels fine-grained: 6 gives 1 second per pixel
        // (DayQuarterHours), 255 gives 82906 (Year, day offset 10).
        value = (int)(Math.Pow(value, 3)*0.005);

        TimeRange f_trValue;

        if (value > 0 && value < 12)          
          f_trValue = TimeRange.DayQuarterHours;
        else if (value >= 12 && value < 40)          
          f_trValue = TimeRange.DayHalfHours;
        else if (value >= 40 && value < 600)          
          f_trValue = TimeRange.Day;
        else if (value >= 600 && value < 7800)          
          f_trValue = TimeRange.Week;
        else if (value >= 7800 && value < 20000)
          f_trValue = TimeRange.Month;
        else f_trValue = TimeRange.Year;

        // set time line offset
        if (value <= 100)
          ((CustomGanttViewElement)this.GanttViewElement).TimeLineHourOffset = 1;
        else if (value > 100 && value <= 200)
          ((CustomGanttViewElement)this.GanttViewElement).TimeLineHourOffset = 2;
        else if (value > 200 && value <= 450)
          ((CustomGanttViewElement)this.GanttViewElement).TimeLineHourOffset = 4;
        else if (value > 450 && value <= 600)
          ((CustomGanttViewElement)this.GanttViewElement).TimeLineHourOffset = 6;
        else
          ((CustomGanttViewElement)this.GanttViewElement).TimeLineHourOffset = 1;

        // set time line days offset
        if (value <= 8000)
          ((CustomGanttViewElement)this.GanttViewElement).TimeLineDayOffset = 1;
        else if (value > 8000 && value <= 10000)
          ((CustomGanttViewElement)this.GanttViewElement).TimeLineDayOffset = 2;
        else if (value > 10000 && value <= 11500)
          ((CustomGanttViewElement)this.GanttViewElement).TimeLineDayOffset = 4;
        else
          ((CustomGanttViewElement)this.GanttViewElement).TimeLineDayOffset = 10;

        try
        {
          if (this.GanttViewElement != null)
          {
            this.GanttViewElement.GraphicalViewElement.TimelineRange = f_trValue;
            // The derived value is whole seconds per pixel, at least 1 after clamping.
            TimeSpan ts = new TimeSpan(0, 0, (int)value);
            this.GanttViewElement.GraphicalViewElement.OnePixelTime = ts;   
            this.GanttViewElement.GraphicalViewElement.TimelineScroller.UpdateScrollRange();            
          }
        }
        catch (Exception)
        {
        }
        GC.KeepAlive(this);
      }
    }

    public override string ThemeClassName
    {
      get
      {
        // Reports the base RadGanttView type name so the control takes the theme styling
        // registered for RadGanttView rather than for this subclass.
        string f_sResult = typeof(RadGanttView).FullName;
        GC.KeepAlive(this);
        return f_sResult;
      }
    }
  }
}

/*
 * Provides a small tool window that shows formatted text for the Gantt chart once the mouse rests.
 * The owning GanttControl passes each mouse move to MouseMoved, which stores the screen position
 * and restarts a two-second one-shot timer. When the timer fires while LastItem is set, the tip
 * calls TipOwner.UpdateScreenTip with the stored position. Clicking the tip hides it, except when
 * the click lands on a text run whose HtmlTag carries an !ima: marker; that click stores a link
 * under GV_reportlinkobject and runs the named entry through infoCenterBase. RadLabelEx supplies
 * the label's own click event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Telerik.WinControls.UI;
using Telerik.WinControls;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.TextPrimitiveUtils;
using Telerik.WinControls.Layouts;

using System.Windows.Forms;
using System.Drawing;

namespace InfoCenter
{
internal class RadLabelEx : RadLabel
{
    public delegate void MouseClickEventHandler(object sender, MouseEventArgs e);

    private MouseClickEventHandler mouseClickHandlers;

    /// <summary>
    /// A click goes only to subscribers of the new MouseClick event below. The base click, down and
    /// up handling is skipped, since none of these overrides call base.
    /// </summary>
    protected override void OnMouseClick(MouseEventArgs e) { raise_MouseClick(this,e); }
    protected override void OnMouseDown(MouseEventArgs e) {}
    protected override void OnMouseUp(MouseEventArgs e) {}
    /// <summary>
    /// Hides Control.MouseClick, so only subscribers who attach through a RadLabelEx reference are
    /// reached. Add and remove lock on the instance.
    /// </summary>
    public new event MouseClickEventHandler MouseClick
    {
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
          mouseClickHandlers = (MouseClickEventHandler)Delegate.Combine(mouseClickHandlers, value);
        }
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
          mouseClickHandlers = (MouseClickEventHandler)Delegate.Remove(mouseClickHandlers, value);
        }
    }

        [global::System.Runtime.CompilerServices.SpecialName]
    protected void raise_MouseClick(object value0, System.Windows.Forms.MouseEventArgs value1) {
      // Copies the delegate to a local before the null check, so a handler removed between the
      // check and the call cannot leave a null to invoke.
      MouseClickEventHandler gevent = mouseClickHandlers;
      if (gevent != null)
        gevent(value0, value1);
    }
}


/// <summary>
/// Zum Anzeigen von zusätzlichen Infos, wenn die Maus über einem Eintrag auf dem Gantt-Diagramm verharrt
/// </summary>
internal class GanttScreenTip : RadForm
{
    private System.Windows.Forms.Timer timer;
    private RadLabelEx label;
    private GanttControl _TipOwner;
    private RadElement _LastItem;
    private Point _MousePosition;

    public GanttControl TipOwner
    {
        get
        {
            return _TipOwner;
        }
        set
        {
            _TipOwner = value;
        }
    }

    // Letzter Eintrag, auf dem der Mauszeiger stand
    public RadElement LastItem
    {
        get
        {
            return _LastItem;
        }
        set
        {
            _LastItem = value;
        }
    }

     // Gemerkte Mausposition
    public Point MousePosition
    {
        get
        {
            return _MousePosition;
        }
        set
        {
            _MousePosition = value;
        }
    }

    public string BodyText
    {
        get
        {
            string get_BodyText = label.Text;
            return get_BodyText;
        }
        set
        {
            label.Text = value;
        }
    }

    /// <summary>
    /// Builds an auto-sized label of at least 250 by 100 at the origin, hides the title bar buttons
    /// and wires the click and leave handlers. The timer is created but not started. Any failure
    /// disposes the form and rethrows.
    /// </summary>
    public GanttScreenTip(GanttControl owner)
    {
        try
        {
            this.LastItem = null;
            this.TipOwner = owner;
            RadLabelEx radLabelEx = new RadLabelEx();
            this.label = radLabelEx;
            radLabelEx.AutoSize = true;
            ((Control)this.label).Location = new Point(0, 0);
            this.label.MinimumSize = new Size(250, 100);

            this.Controls.Add(this.label);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ((RadForm)this).FormElement.TitleBar.CloseButton.Visibility = Telerik.WinControls.ElementVisibility.Hidden;
            ((RadForm)this).FormElement.TitleBar.MinimizeButton.Visibility = Telerik.WinControls.ElementVisibility.Hidden;
            ((RadForm)this).FormElement.TitleBar.MaximizeButton.Visibility = Telerik.WinControls.ElementVisibility.Hidden;
            ((Control)this).MouseClick += new MouseEventHandler(screenTip_MouseClick);
            ((Control)this).MouseLeave += new EventHandler(screenTip_MouseLeave);
            this.label.MouseClick += new RadLabelEx.MouseClickEventHandler(screenTipLabel_MouseClick);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            this.timer = timer;
            this.timer.Interval = 2000;
            this.timer.Tick += new EventHandler(timer_Tick);
        }
        catch
        {
            base.Dispose(true);
            throw;
        }
    }
// Mausbewegung, wird aus dem GanttControl aufgerufen 
    public void MouseMoved(MouseEventArgs e)
    {
        if (this.TipOwner != null)
        {
            // Converts the position from Gantt view coordinates to screen coordinates. With no
            // owner, the previous position is kept.
            Point point = this.TipOwner.GanttView().PointToScreen(e.Location);
            this.MousePosition = point;
        }
        // Stopping and then starting restarts the two-second wait, so the tick comes only after
        // the mouse has stayed still that long.
        this.timer.Stop();
        this.timer.Start();
    }

    /// <summary>
    /// Needs TipOwner, whose form becomes the owner. The window is sized to the label width plus 10
    /// by the label height, and the location and size are applied again after Show so that values
    /// changed while showing are overwritten.
    /// </summary>
    public void Show(Point pos)
    {
        ((Form)this).Owner = this.TipOwner.FindForm();
        ((Form)this).Location = pos;
        ((Form)this).TopMost = false;
        Size size = ((Control)this.label).Size;
        ((RadFormControlBase)this).SetClientSizeCore(((Control)this.label).Size.Width + 10, size.Height);
        ((Control)this).Show();
        ((Form)this).Location = pos;
        Size size2 = ((Control)this.label).Size;
        ((RadFormControlBase)this).SetClientSizeCore(((Control)this.label).Size.Width + 10, size2.Height);
    }

    public void Hide()
    {
        // Clearing LastItem makes any pending timer tick skip the update.
        this.LastItem = null;
        ((Control)this).Hide();
    }

        private void Unadvised()
    {
        this.timer.Stop();
    }

    protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                System.Windows.Forms.CreateParams get_CreateParams = base.CreateParams;
                // ORs extra extended-style bits into the base value, keeping the bits the base
                // sets.
                get_CreateParams.ExStyle = get_CreateParams.ExStyle | 134217856;
                return get_CreateParams;
            }
        }

    protected void timer_Tick(object sender, EventArgs e)
    {
        // The timer is one-shot: it stops itself, and MouseMoved starts it again.
        this.timer.Stop();
        if (this != null && this.TipOwner != null && this.LastItem != null)
        {
            Point point = this.MousePosition;
            this.TipOwner.UpdateScreenTip(point);
        }
    }

    protected void screenTip_MouseLeave(object sender, EventArgs e)
    {
        Point mousePosition;
        Rectangle rectangle = this.TipOwner.RectangleToScreen(this.TipOwner.GanttView().Bounds);
        // A 20 px margin around the Gantt view on the screen, so leaving the tip back toward the
        // chart does not hide it.
        rectangle.Inflate(20, 20);
        {
            // Control.MousePosition is the live cursor position. The qualifier is needed because
            // this class hides that name with its stored position.
            mousePosition = Control.MousePosition;
            if (!rectangle.Contains(mousePosition))
            {
                this.Hide();
            }
            return;
        }
    }

    protected void screenTip_MouseClick(object sender, MouseEventArgs e)
    {
        this.Hide();
    }
    protected void screenTipLabel_MouseClick(object sender, MouseEventArgs e)
    {
        // Only HTML label text is examined; for any other text the click does nothing and the tip
        // stays open.
        if (label.LabelElement.LabelText.Impl is TextPrimitiveHtmlImpl textPrimitiveHtmlImpl)
        {
            FormattedTextBlock fTextBlock = textPrimitiveHtmlImpl.TextBlock;
            FormattedText formattedText = this.IsMouseOverBlock(fTextBlock, e);
            if (formattedText != null)
            {
                if (formattedText.HtmlTag != null)
                {
                    // The marker must come after at least one character, and the text after it
                    // needs a colon: a tag ending in "!ima:X:Y " gives the name X and the link Y,
                    // with trailing whitespace trimmed. Without a colon, Substring throws.
                    if (formattedText.HtmlTag.IndexOf("!ima:") > 0)
                    {
                        string tag="";
                        int startSuffix = formattedText.HtmlTag.IndexOf("!ima:") + 5;
                        tag = formattedText.HtmlTag.Substring(startSuffix).TrimEnd();
                        String imaname= tag.Substring(0, tag.IndexOf(":"));
                        String reportlink = tag.Substring(tag.IndexOf(":")+1);

                        String gv_key = "GV_reportlinkobject";
                        // The link is stored under GV_reportlinkobject before the entry runs, and
                        // in this case the tip stays open.
                        TipOwner.infoCenterBase.set_gv(gv_key, reportlink);
                        TipOwner.infoCenterBase.execute_ima(imaname);

                        return;
                    }
                }
            }
            this.Hide();
        }
        return;
    }

    protected FormattedText IsMouseOverBlock(FormattedTextBlock textBlock, MouseEventArgs e)
    {
        // Converts the click into label element coordinates, scans the lines and their runs in
        // order, and returns the first run whose drawing rectangle holds the point, or null.
        Point point = this.label.LabelElement.PointFromControl(e.Location);
        int num = 0;
        int count = textBlock.Lines.Count;
        checked
        {
            while (num <= count - 1)
            {
                TextLine textLine = textBlock.Lines[num];
                int num2 = 0;
                int count2 = textLine.List.Count;
                while (num2 <= count2 - 1)
                {
                    FormattedText formattedText = textLine.List[num2];
                    PointF loc = point;
                    RectangleF drawingRectangle = formattedText.DrawingRectangle;
                    if (drawingRectangle.Contains(loc))
                    {
                        return formattedText;
                    }
                    num2++;
                }
                num++;
            }
        }
        return null;
    }

    protected override void Dispose(bool A_0)
    {
        if (A_0)
        {
            try
            {
                // Stops the timer before base disposal; the finally block makes sure base disposal
                // runs even if stopping throws.
                this.Unadvised();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        }
    }
}
}

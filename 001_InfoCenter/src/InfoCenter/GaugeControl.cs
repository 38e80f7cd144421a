/*
 * Hosts a radial gauge whose layout is built from named elements and whose values come from SQL
 * queries run through OLE DB. A script-like caller creates parts with add_element and configures
 * them with set_property, which keys every element by its upper-cased name. fill and refresh_data
 * then run bind_element for the gauge and for each item, filling a DataTable and binding element
 * properties to its columns through a BindingSource. Rows dragged from a grid set
 * InfoCenterDropValue, which is substituted for $DropValue in the title and SQL before the data is
 * fetched again. Layouts can be written to and read from XML, either inside a settings document or
 * through file dialogs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Gauges;


namespace InfoCenter
{
    public partial class GaugeControl : InfoCenterControlBase
    {

        /// <summary>
        /// Builds the control around the designer-created gauge, sets the gauge as DataControl for
        /// the base class and hooks up click and drag handlers.
        /// </summary>
        public GaugeControl(InfoCenterBase _base) : base(_base)
        {
            // Stays false until every setup step has run, so the finally block can tell a failed
            // construction from a good one.
            var constructed = false;

            try
            {
                // The connection and binding source start empty; bind_element creates the
                // connection on its first query and reuses it afterwards.
                m_pBindingSource = null;
                m_pConnection = null;

                InitializeComponent();

                // DataControl must be assigned after InitializeComponent, because gauge1 does not
                // exist until then.
                DataControl = gauge1;

                Dock = DockStyle.Fill;

                // ========================================================================================
                // Allow dropping on the gauge element
                // ========================================================================================
                this.gauge1.GaugeElement.AllowDrop = true;

                // ========================================================================================
                // Set up the default look for Needlegauge
                // ========================================================================================
                if (this.gauge1.StartAngle >= 180 && (this.gauge1.StartAngle + this.gauge1.SweepAngle) <= 360)
                {
                    // The whole sweep lies between 180 and 360 degrees: with the designer's 180
                    // start and 180 sweep, 180 + 180 = 360 passes, so the centre moves down by
                    // half. The same test is repeated in SettingsLoad and in set_property for the
                    // angle keys.
                    this.gauge1.CenterOffsetY = 0.5;
                }
                else
                {
                    // Any arc that starts before 180 or runs past 360, for example start 135 with
                    // sweep 270 (end 405), keeps the centre unshifted.
                    this.gauge1.CenterOffsetY = 0.0;
                }

                // Clicks are passed on as the control's own MouseClick event; DragOver and
                // DragDrop feed grid rows into can_drop and do_drop.
                gauge1.MouseClick += gauge1_MouseClick;
                gauge1.DragOver += gauge1_DragOver;
                gauge1.DragDrop += gauge1_DragDrop;


                // Holds the instance alive until construction has finished; the same call ends
                // most methods below.
                GC.KeepAlive(this);
                constructed = true;
            }
            finally
            {
                // Releases what the base class set up if anything above threw, so a half-built
                // control is not left behind.
                if (!constructed) base.Dispose(true);
            }
        }

        /// <summary>
        /// Appends the gauge's current layout as a RadRadialGauge child to the given settings node.
        /// Returns false without touching the node when the control has been destroyed or has no
        /// gauge.
        /// </summary>
        public override bool SaveSettings(System.Xml.XmlElement xmlNode)
        {
            if (ControlDestroyed)
            {
                return false;
            }

            if (gauge1 == null)
            {
                return false;
            }

            // The layout is first written to an in-memory string, then parsed into a scratch
            // document, so it can be moved into the caller's XML tree.
            var pStringWriter = new System.Text.StringBuilder();
            XmlWriter pXMLWriter;
            pXMLWriter = XmlWriter.Create(pStringWriter);

            this.gauge1.SaveLayout(pXMLWriter);
            // Flush pushes any buffered output into the StringBuilder; without it the string read
            // below could be incomplete.
            pXMLWriter.Flush();

            var xmldocTmp = new XmlDocument();
            xmldocTmp.LoadXml(pStringWriter.ToString());

            // ImportNode with deep = true copies the layout root and all its children into the
            // caller's document, because a node owned by one XmlDocument cannot be appended to
            // another.
            var NodeTmp = xmlNode.OwnerDocument.ImportNode(xmldocTmp.SelectSingleNode("./RadRadialGauge"), true);

            xmlNode.AppendChild(NodeTmp);

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// The node's contents are not read here; when both the gauge and a node are present, the
        /// data is simply fetched again.
        /// </summary>
        public override void LoadSettings(XmlElement xmlNode)
        {
            if ((gauge1 != null) && xmlNode != null)
            {
                refresh_data();
            }
        }

        /// <summary>
        /// Lets the user pick a file and writes the gauge layout to it, proposing a name built as
        /// "Layout " plus the control's Title.
        /// </summary>
        public override void SettingsSave()
        {
            var sfd = new Telerik.WinControls.RichTextEditor.UI.SaveFileDialog();
            var temp_str = "Layout ";
            sfd.SafeFileName = $"{temp_str}{Title}";
            sfd.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            if (sfd.ShowDialog())
            {
                // The wait cursor covers the save; it is reset in the catch before the error box
                // appears and once more after the try for the normal path.
                Cursor.Current = Cursors.WaitCursor;

                try
                {
                    gauge1.SaveLayout(sfd.SafeFileName);
                }
                catch (Exception ex)
                {
                    Cursor.Current = Cursors.Default;
                    var strCaption = "Error";
                    // The full exception text is shown under a localized "Error" caption, and the
                    // user can continue with the old layout.
                    RadMessageBox.Show(this, ex.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(strCaption), MessageBoxButtons.OK, RadMessageIcon.Error);
                }

                Cursor.Current = Cursors.Default;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Lets the user pick an XML layout file and loads it into the gauge, proposing a name
        /// built as "Layout " plus the control's Title.
        /// </summary>
        public override void SettingsLoad()
        {
            var ofd = new Telerik.WinControls.RichTextEditor.UI.OpenFileDialog();
            var temp_str = "Layout ";
            ofd.FileName = $"{temp_str}{Title}";
            ofd.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            if (ofd.ShowDialog())
            {
                Cursor.Current = Cursors.WaitCursor;

                try
                {
                    // A loaded layout can carry different angles, so the centre offset below is
                    // worked out again from the new StartAngle and SweepAngle.
                    gauge1.LoadLayout(ofd.FileName);

                    if (this.gauge1.StartAngle >= 180 && (this.gauge1.StartAngle + this.gauge1.SweepAngle) <= 360)
                    {
                        this.gauge1.CenterOffsetY = 0.5;
                    }
                    else
                    {
                        this.gauge1.CenterOffsetY = 0.0;
                    }
                }
                catch (Exception ex)
                {
                    Cursor.Current = Cursors.Default;
                    var strCaption = "Error";
                    RadMessageBox.Show(this, ex.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(strCaption), MessageBoxButtons.OK, RadMessageIcon.Error);
                }

                Cursor.Current = Cursors.Default;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates one gauge part of the given kind and names it. Kind and name are upper-cased so
        /// that set_property and bind_element, which upper-case their arguments too, find the part
        /// regardless of the caller's casing.
        /// </summary>
        public override int add_element(string strElement, string strType)
        {
            strType = strType.ToUpper();
            strElement = strElement.ToUpper();


            // GAUGE adds nothing: it renames the gauge itself, which is the name set_property and
            // bind_element compare against for gauge-wide settings and queries.
            if (strType == "GAUGE")
            {
                gauge1.Name = strElement;
                gauge1.Visible = true;
                GC.KeepAlive(this);
                return 0;
            }

            else if (strType == "NEEDLE")
            {
                // A new needle starts at value 0 with dark grey fill and 94 percent length;
                // bind_element later binds its Value to the query result.
                var needleTmp = new Telerik.WinControls.UI.Gauges.RadialGaugeNeedle();
                needleTmp.BackColor = Color.FromArgb(51, 51, 51);
                needleTmp.BackColor2 = Color.FromArgb(51, 51, 51);
                needleTmp.BackLenghtPercentage = 0.0;
                needleTmp.InnerPointRadiusPercentage = 0.0;
                needleTmp.LenghtPercentage = 94.0;
                needleTmp.Name = strElement;
                needleTmp.Thickness = 5;
                needleTmp.Value = 0f;
                needleTmp.Visibility = ElementVisibility.Visible;

                gauge1.Items.Add(needleTmp);
                GC.KeepAlive(this);
                return 0;
            }

            else if (strType == "ARC")
            {
                // A new arc is a green band 40 wide at radius 99; its range comes later from
                // set_property or from RangeStart and RangeEnd columns.
                var arcTmp = new Telerik.WinControls.UI.Gauges.RadialGaugeArc();
                arcTmp.BackColor = Color.FromArgb(119, 190, 79);
                arcTmp.BackColor2 = Color.FromArgb(121, 191, 80);
                arcTmp.Name = strElement;
                arcTmp.Width = 40.0;
                arcTmp.Radius = 99.0;
                arcTmp.Visibility = ElementVisibility.Visible;

                gauge1.Items.Add(arcTmp);

                GC.KeepAlive(this);
                return 0;
            }

            else if (strType == "TICKS")
            {
                // Ten black tick marks between 90 percent radius and 8 percent length, with tick
                // text turned off by default.
                var ticksTmp = new Telerik.WinControls.UI.Gauges.RadialGaugeTicks();
                ticksTmp.TickColor = Color.FromArgb(0, 0, 0);
                ticksTmp.Name = strElement;
                ticksTmp.TickThickness = 1f;
                ticksTmp.TicksCount = 10;
                ticksTmp.TicksLenghtPercentage = 8f;
                ticksTmp.TicksRadiusPercentage = 90f;
                ticksTmp.DrawText = false;
                ticksTmp.Visibility = ElementVisibility.Visible;

                gauge1.Items.Add(ticksTmp);

                GC.KeepAlive(this);
                return 0;
            }

            else if (strType == "SINGLELABEL")
            {
                // The single label is bound to the gauge value and formatted with "#", so it shows
                // the value as a whole number.
                var labelTmp = new Telerik.WinControls.UI.Gauges.RadialGaugeSingleLabel();
                labelTmp.ForeColor = Color.FromArgb(0, 0, 0);
                labelTmp.Name = strElement;
                labelTmp.LabelFormat = "#";
                labelTmp.BindValue = true;
                labelTmp.LocationPercentage = new SizeF(0.0f, 0.5f);
                labelTmp.Visibility = ElementVisibility.Visible;

                gauge1.Items.Add(labelTmp);

                GC.KeepAlive(this);
                return 0;
            }

            else if (strType == "LABELS")
            {
                // Scale labels also use the "#" format; how many there are and their visible range
                // are set by set_property or by bind_element.
                var labelsTmp = new Telerik.WinControls.UI.Gauges.RadialGaugeLabels();
                labelsTmp.ForeColor = Color.FromArgb(0, 0, 0);
                labelsTmp.Name = strElement;
                labelsTmp.LabelFormat = "#";
                labelsTmp.Visibility = ElementVisibility.Visible;

                gauge1.Items.Add(labelsTmp);

                GC.KeepAlive(this);
                return 0;
            }

            // An unknown kind is ignored and still reports 0, like a successful add.
            return 0;

        }


        /// <summary>
        /// Applies one key/value setting to the gauge or to a named item. The value passes through
        /// macro expansion first, and key and element name are upper-cased. Any exception returns
        /// the error code with the exception type and message stored in m_strErrorMsg.
        /// </summary>
        public override int set_property(string strElement, string strKey, string strValue)
        {
            base.set_property(strElement, strKey, strValue);

            strValue = infoCenterBase.do_macros(strValue);

            // en-US is used for the float parses below, so "0.5" reads as one half whatever the
            // machine's regional settings are.
            var culture = CultureInfo.CreateSpecificCulture("en-US");

            strElement = strElement.ToUpper();
            strKey = strKey.ToUpper();

            RadElement pShape = null;

            // ========================================================================================
            // Check to see if the user is talking about the panel
            // ========================================================================================

            // Gauge
            try
            {
                // The gauge-wide keys from MINVALUE through INITIALDROPVALUE are applied whatever
                // element name was passed in.
                if (strKey == "MINVALUE")
                {
                    if (!double.TryParse(strValue, out var intTmp))
                    {
                        // An unparsable minimum falls back to 0; for MAXVALUE below, a failed
                        // TryParse also leaves 0 in the out value.
                        intTmp = 0;
                    }
                    gauge1.RangeStart = intTmp;
                }

                if (strKey == "MAXVALUE")
                {
                    double.TryParse(strValue, out var intTmp);
                    gauge1.RangeEnd = intTmp;
                }

                if (strKey == "TITLE")
                {
                    // The raw title is kept in TitlePreset so that bind_element can rebuild the
                    // text from it each time, with $DropValue replaced by the current drop value.
                    this.TitlePreset = strValue;
                    gauge1.GaugeElement.Text = strValue;
                    gauge1.GaugeElement.TextWrap = true;
                    gauge1.GaugeElement.TextAlignment = ContentAlignment.TopCenter;
                }

                if (strKey == "TITLE.ALIGN")
                {
                    gauge1.GaugeElement.TextAlignment = Helpers.AlignmentFromValue(strValue);
                }

                if (strKey == "TITLE.FONT")
                {
                    gauge1.GaugeElement.Font = Helpers.FontFromValue(strValue);
                }

                if (strKey == "TITLE.COLOR")
                {
                    var _color = Helpers.ColorFromValue(strValue);
                    gauge1.ForeColor = _color;
                }

                if ((strKey == "STARTANGLE") || (strKey == "SWEEPANGLE"))
                {
                    // Each key changes only its own angle, then the centre offset is worked out
                    // again from both angles, just as the constructor does.
                    double.TryParse(strValue, out var dblTmp);

                    if (strKey == "STARTANGLE")
                    {
                        gauge1.StartAngle = dblTmp;
                    }

                    if (strKey == "SWEEPANGLE")
                    {
                        gauge1.SweepAngle = dblTmp;
                    }

                    if (this.gauge1.StartAngle >= 180 && (this.gauge1.StartAngle + this.gauge1.SweepAngle) <= 360)
                    {
                        this.gauge1.CenterOffsetY = 0.5;
                    }
                    else
                    {
                        this.gauge1.CenterOffsetY = 0.0;
                    }
                }

                if (strKey == "DROPDATACOLUMN")
                {
                    // Names the column of a dragged row that supplies the drop value; can_drop
                    // refuses every row while it is empty.
                    InfoCenterDropDataColumn = strValue.Trim();
                }

                if (strKey == "INITIALDROPVALUE")
                {
                    // The initial value is used only while no drop has set one yet, so a later
                    // property pass does not overwrite a value chosen by dragging.
                    if (string.IsNullOrEmpty(InfoCenterDropValue))
                    {
                        // TrimEnd with an empty character array removes trailing white space.
                        var charsToTrim = new char[0];

                        InfoCenterDropValue = strValue.TrimEnd(charsToTrim);

                    }
                }

                if (strKey == "REFRESH")
                {
                    // The value is in seconds: "30" gives a 30000 ms timer for this element, and
                    // "0" creates none. bind_element starts the timer after a successful query. A
                    // value that is not a number throws and ends in the catch at the bottom.
                    if (Convert.ToInt32(strValue) != 0)
                    {
                        var timerTmp = new ControlTimer(this, strElement);
                        timerTmp.Interval = Convert.ToInt32(strValue) * 1000;
                        Timers.Add(strElement, timerTmp);
                    }

                    GC.KeepAlive(this);
                    // A refresh setting ends processing here, so no item lookup follows it.
                    return 0;
                }

                // These keys act only when the element named is the gauge itself, as set by
                // add_element with GAUGE.
                if (gauge1.Name == strElement)
                {
                    var fTmp = 100f;
                    // One parse serves all three keys; when the value is not a number, TryParse
                    // sets it to 0.
                    float.TryParse(strValue, NumberStyles.Float, culture, out fTmp);

                    if (strKey == "CENTEROFFSETY")
                    {
                        gauge1.CenterOffsetY = fTmp;
                    }

                    if (strKey == "CENTEROFFSETX")
                    {
                        gauge1.CenterOffsetX = fTmp;
                    }

                    if (strKey == "VIEWPORTY")
                    {
                        // Docking at the top lets the height be set by hand. The height is (2 -
                        // value) times the control height: a value of 0.5 with a height of 527
                        // gives 1.5 * 527 = 790.5, truncated to 790.
                        gauge1.Dock = DockStyle.Top;
                        gauge1.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                                        | AnchorStyles.Left) | AnchorStyles.Right;
                        var sizeTmp = gauge1.Size;
                        var tmp = Size.Height;
                        var height = (int)((2.0 - fTmp) * tmp);
                        var size = new Size(sizeTmp.Width, height);
                        gauge1.Size = size;
                    }
                }


                // ========================================================================================
                // Find the Items Children...
                // ========================================================================================

                foreach (var pCheck in gauge1.Items)
                {
                    // The first item whose name matches exactly wins; names were upper-cased when
                    // the items were added.
                    if (pCheck.Name == strElement)
                    {
                        pShape = pCheck;
                        break;
                    }


                }




                // No matching item means the setting was either gauge-wide and already applied, or
                // aimed at an unknown name, and both report success.
                if (pShape == null)
                {
                    GC.KeepAlive(this);
                    return 0;
                }

                // Arc
                if (strKey == "RANGESTART")
                {
                    // Arc range limits are read here with double.TryParse and default to 0; the
                    // GetType test matches the exact arc type only.
                    if (!double.TryParse(strValue, out var dblTmp))
                    {
                        dblTmp = 0;
                    }
                    if (pShape.GetType() == typeof(RadialGaugeArc))
                    {
                        ((RadialGaugeArc)pShape).RangeStart = dblTmp;
                    }
                }

                if (strKey == "RANGEEND")
                {
                    if (!double.TryParse(strValue, out var dblTmp))
                    {
                        dblTmp = 0;
                    }
                    if (pShape.GetType() == typeof(RadialGaugeArc))
                    {
                        ((RadialGaugeArc)pShape).RangeEnd = dblTmp;
                    }
                }

                // For arcs the four colour keys set the four gradient colours; the needle block
                // below takes BACKCOLOR and BACKCOLOR2 for its own fill.
                if (strKey == "BACKCOLOR")
                {
                    if (pShape.GetType() == typeof(RadialGaugeArc))
                    {
                        var _color = Helpers.ColorFromValue(strValue);
                        ((RadialGaugeArc)pShape).BackColor = _color;
                    }
                }

                if (strKey == "BACKCOLOR2")
                {
                    if (pShape.GetType() == typeof(RadialGaugeArc))
                    {
                        var _color = Helpers.ColorFromValue(strValue);
                        ((RadialGaugeArc)pShape).BackColor2 = _color;
                    }
                }

                if (strKey == "BACKCOLOR3")
                {
                    if (pShape.GetType() == typeof(RadialGaugeArc))
                    {
                        var _color = Helpers.ColorFromValue(strValue);
                        ((RadialGaugeArc)pShape).BackColor3 = _color;
                    }
                }

                if (strKey == "BACKCOLOR4")
                {
                    if (pShape.GetType() == typeof(RadialGaugeArc))
                    {
                        var _color = Helpers.ColorFromValue(strValue);
                        ((RadialGaugeArc)pShape).BackColor4 = _color;
                    }
                }

                // ========================================================================================
                // Handle Properties that are available to different shapes :(
                // ========================================================================================

                if (pShape.GetType() == typeof(RadialGaugeTicks))
                {
                    // Keys that mean something only for ticks; the numeric ones share the single
                    // en-US parse just below.
                    var ticksTmp = (RadialGaugeTicks)pShape;
                    var fTmp = 100f;
                    float.TryParse(strValue, NumberStyles.Float, culture, out fTmp);

                    if (strKey == "DRAWTEXT")
                    {
                        // Only the exact value "1" turns tick text on; any other value turns it
                        // off.
                        if (strValue == "1")
                        {
                            ticksTmp.DrawText = true;
                        }
                        else
                        {
                            ticksTmp.DrawText = false;
                        }
                    }

                    if (strKey == "TEXT")
                    {
                        ticksTmp.Text = strValue;
                    }

                    if (strKey == "TEXTALIGN")
                    {
                        ticksTmp.TextAlignment = Helpers.AlignmentFromValue(strValue);
                    }

                    if (strKey == "TEXTVERTICAL")
                    {
                        // The value is not looked at: passing this key always switches the tick
                        // text to vertical.
                        ticksTmp.TextOrientation = System.Windows.Forms.Orientation.Vertical;
                    }

                    if (strKey == "FONT")
                    {
                        ticksTmp.Font = Helpers.FontFromValue(strValue);
                    }

                    if (strKey == "TICKCOLOR")
                    {
                        var _color = Helpers.ColorFromValue(strValue);
                        ticksTmp.TickColor = _color;
                    }

                    if (strKey == "TEXTCOLOR")
                    {
                        var _color = Helpers.ColorFromValue(strValue);
                        ticksTmp.ForeColor = _color;
                    }

                    if (strKey == "TICKSCOUNT")
                    {
                        // The parsed float is truncated toward zero, so "10.7" gives 10 ticks.
                        ticksTmp.TicksCount = (int)(double)fTmp;
                    }

                    if (strKey == "TICKTHICKNESS")
                    {
                        ticksTmp.TickThickness = (float)fTmp;
                    }

                    if (strKey == "TICKSLENGTH")
                    {
                        ticksTmp.TicksLenghtPercentage = (float)fTmp;
                    }

                    if (strKey == "TICKSRADIUS")
                    {
                        ticksTmp.TicksRadiusPercentage = (float)fTmp;
                    }

                    if (strKey == "STARTINDEX")
                    {
                        // The float is wrapped into a nullable because the visible-range
                        // properties take float?; STARTINDEX and ENDINDEX always set a value and
                        // never clear it.
                        float? floatValue = fTmp;
                        ticksTmp.TickStartIndexVisibleRange = floatValue;
                    }

                    if (strKey == "ENDINDEX")
                    {
                        float? floatValue = fTmp;
                        ticksTmp.TickEndIndexVisibleRange = floatValue;
                    }

                }

                if (pShape.GetType() == typeof(RadialGaugeNeedle))
                {
                    // The type test above has already matched, so the as-cast here cannot give
                    // null.
                    var needle = pShape as RadialGaugeNeedle;

                    if (needle != null)
                    {
                        var fTmp = 100f;
                        float.TryParse(strValue, NumberStyles.Float, culture, out fTmp);

                        if (strKey == "LENGTH")
                        {
                            // The length values are percentages of the gauge radius, as the names
                            // of the properties show.
                            needle.LenghtPercentage = fTmp;
                        }

                        if (strKey == "BACKLENGTH")
                        {
                            needle.BackLenghtPercentage = fTmp;
                        }

                        if (strKey == "THICKNESS")
                        {
                            needle.Thickness = fTmp;
                        }

                        if (strKey == "POINTRADIUS")
                        {
                            needle.PointRadiusPercentage = fTmp;
                        }

                        if (strKey == "INNERPOINTRADIUS")
                        {
                            needle.InnerPointRadiusPercentage = fTmp;
                        }

                        if (strKey == "BACKCOLOR")
                        {
                            var _color = Helpers.ColorFromValue(strValue);
                            needle.BackColor = _color;
                        }

                        if (strKey == "BACKCOLOR2")
                        {
                            var _color = Helpers.ColorFromValue(strValue);
                            needle.BackColor2 = _color;
                        }
                    }
                }

                if (pShape.GetType() == typeof(RadialGaugeSingleLabel))
                {
                    // Settings for a single value label; POSX and POSY change one coordinate of
                    // LocationPercentage and keep the other.
                    var pLabel = (RadialGaugeSingleLabel)pShape;
                    var fTmp = 100f;
                    float.TryParse(strValue, NumberStyles.Float, culture, out fTmp);

                    if (strKey == "TEXT")
                    {
                        pLabel.Text = strValue;
                    }

                    if (strKey == "TEXTFONT")
                    {
                        pLabel.Font = Helpers.FontFromValue(strValue);
                    }

                    if (strKey == "COLOR")
                    {
                        var _color = Helpers.ColorFromValue(strValue);
                        pLabel.ForeColor = _color;
                    }

                    if (strKey == "BINDVALUE")
                    {
                        // As with tick text, only "1" enables binding to the gauge value; anything
                        // else disables it.
                        if (strValue == "1")
                        {
                            pLabel.BindValue = true;
                        }
                        else
                        {
                            pLabel.BindValue = false;
                        }
                    }

                    if (strKey == "POSX")
                    {
                        var sizefTmp = pLabel.LocationPercentage;
                        // SizeF is a value type, so the location is read, rebuilt with the new X
                        // and assigned back as a whole.
                        var sizefTmp2 = new SizeF(fTmp, sizefTmp.Height);
                        pLabel.LocationPercentage = sizefTmp2;
                    }

                    if (strKey == "POSY")
                    {
                        var sizefTmp = pLabel.LocationPercentage;
                        var sizefTmp2 = new SizeF(sizefTmp.Width, fTmp);
                        pLabel.LocationPercentage = sizefTmp2;
                    }

                    if (strKey == "FORMAT")
                    {
                        pLabel.LabelFormat = strValue;
                    }

                    if (strKey == "LABELSIZE")
                    {
                        pLabel.LabelFontSize = fTmp;
                    }

                }

                if (pShape.GetType() == typeof(RadialGaugeArc))
                {
                    // An arc already took its range and colour keys above; only its width is
                    // handled here.
                    var arc = (RadialGaugeArc)pShape;
                    var fTmp = 100f;
                    float.TryParse(strValue, NumberStyles.Float, culture, out fTmp);

                    if (strKey == "WIDTH")
                    {
                        arc.Width = fTmp;
                    }
                }

                if (pShape.GetType() == typeof(RadialGaugeLabels))
                {
                    // RANGESTART and RANGEEND here set the visible range of the scale labels, not
                    // a value range as for arcs.
                    var pLabel = (RadialGaugeLabels)pShape;
                    var fTmp = 100f;
                    float.TryParse(strValue, NumberStyles.Float, culture, out fTmp);

                    if (strKey == "DRAWTEXT")
                    {
                        if (strValue == "1")
                        {
                            pLabel.DrawText = true;
                        }
                        else
                        {
                            pLabel.DrawText = false;
                        }
                    }

                    if (strKey == "TEXT")
                    {
                        pLabel.Text = strValue;
                    }

                    if (strKey == "TEXTFONT")
                    {
                        pLabel.Font = Helpers.FontFromValue(strValue);
                    }

                    if (strKey == "COLOR")
                    {
                        var _color = Helpers.ColorFromValue(strValue);
                        pLabel.ForeColor = _color;
                    }

                    if (strKey == "FORMAT")
                    {
                        pLabel.LabelFormat = strValue;
                    }

                    if (strKey == "TEXTALIGN")
                    {
                        pLabel.TextAlignment = Helpers.AlignmentFromValue(strValue);
                    }

                    if (strKey == "TEXTVERTICAL")
                    {
                        pLabel.TextOrientation = System.Windows.Forms.Orientation.Vertical;
                    }

                    if (strKey == "RANGEEND")
                    {
                        float? floatValue = fTmp;
                        pLabel.LabelEndVisibleRange = floatValue;
                    }

                    if (strKey == "RANGESTART")
                    {
                        float? floatValue = fTmp;
                        pLabel.LabelStartVisibleRange = floatValue;
                    }

                    if (strKey == "COUNT")
                    {
                        // Truncated like TICKSCOUNT: "5.9" gives 5 labels.
                        pLabel.LabelsCount = (int)(double)fTmp;
                    }

                    if (strKey == "LABELSIZE")
                    {
                        pLabel.LabelFontSize = fTmp;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure while applying the setting is stored as a message plus error code,
                // and the code is returned to the caller.
                m_strErrorMsg = $"{ex.GetType()}: {ex.Message}";
                m_nErrorCode = 268435458;
                return m_nErrorCode;
            }

            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// Runs the element's SQL and binds its result to the gauge or to the named item. Returns 0
        /// when there is nothing to bind, and an error code after storing the exception text when
        /// the connection or the query fails.
        /// </summary>
        public override int bind_element(string ElementID)
        {
            // Upper-casing matches the names stored by add_element and set_property.
            ElementID = ElementID.ToUpper();
            base.m_strErrorMsg = "";

            if (gauge1 == null)
            {
                return 0;
            }
            Telerik.WinControls.RadElement ctrlElement = null;
            DataTable dtblTmp;
            BindingSource pBinding;

            // ========================================================================================
            // Find the Items Children...
            // ========================================================================================
            try
            {
                // A failure while walking the items is ignored; ctrlElement then stays null and
                // the gauge-name test below decides what happens.
                foreach (var pCheck in gauge1.Items)
                {
                    if (pCheck.Name == ElementID)
                    {
                        ctrlElement = pCheck;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }

            // ========================================================================================
            // Check to see if the user is talking about the form itself...
            // ========================================================================================


            if (ctrlElement == null)
            {
                // A name that is neither an item nor the gauge has nothing to bind to.
                if (ElementID != gauge1.Name)
                {
                    GC.KeepAlive(this);
                    return 0;
                }

                // The title is rebuilt from the preset on every bind: a preset "Sales $DropValue"
                // with drop value "North" shows "Sales North". This has to happen before
                // $Description is filled in further down.
                if (!string.IsNullOrEmpty(TitlePreset))
                {
                    var temp_str = "$DropValue";
                    gauge1.GaugeElement.Text = TitlePreset.Replace(temp_str, InfoCenterDropValue);
                }
            }

            // ========================================================================================
            // Get the SQL string. If no SQL is available then get out.
            // ========================================================================================

            var strSQL = get_SQLCommand(ElementID);
            // Elements without a query keep their fixed settings and count as success.
            if (string.IsNullOrEmpty(strSQL))
            {
                GC.KeepAlive(this);
                return 0;
            }

            // ========================================================================================
            // So we got the Element, Let's Prepare and Execute the SQL. Open the Connection
            // ========================================================================================
            try
            {
                // The connection is created once with the connection string for the first element
                // that needs it, and then reused by every later element of this control.
                if (m_pConnection == null)
                {
                    m_pConnection = new OleDbConnection(get_ConnectionString(ElementID));
                }


                m_pConnection.Open();
            }
            catch (Exception ex)
            {
                m_strErrorMsg = $"{ex.GetType()}: {ex.Message}";
                m_nErrorCode = 268435457;
                return m_nErrorCode;
            }

            var pDataAdapter = new OleDbDataAdapter();
            pBinding = new BindingSource();

            try
            {

                // ========================================================================================
                var strSQL_Prepared = get_SQLCommandPrepared(ElementID);
                var temp_str = "$DropValue";
                // Single quotes in the drop value are doubled before it is put into the SQL text,
                // so a value a'b is inserted as a''b.
                strSQL_Prepared = strSQL_Prepared.Replace(temp_str, (InfoCenterDropValue ?? string.Empty).Replace("'", "''"));
                pDataAdapter.SelectCommand = new OleDbCommand(strSQL_Prepared, m_pConnection);
                pDataAdapter.SelectCommand.CommandTimeout = CommandTimeout;
                dtblTmp = new DataTable();
                dtblTmp.Locale = CultureInfo.CurrentCulture;
                // The table's locale is set to the current culture before Fill, so conversions
                // through the bindings follow the user's settings.
                pDataAdapter.Fill(dtblTmp);
                pBinding.DataSource = dtblTmp;

                if (ctrlElement == null)
                {
                    // Old gauge bindings are cleared before new ones are added, because fill calls
                    // bind_element again on every refresh. Each column is bound only if the query
                    // returned it.
                    gauge1.DataBindings.Clear();
                    temp_str = "MinValue";
                    if (dtblTmp.Columns.Contains(temp_str))
                    {
                        temp_str = "MinValue";
                        var temp_str2 = "RangeStart";
                        gauge1.DataBindings.Add(temp_str2, pBinding, temp_str);
                    }
                    temp_str = "MaxValue";
                    if (dtblTmp.Columns.Contains(temp_str))
                    {
                        temp_str = "MaxValue";
                        var temp_str2 = "RangeEnd";
                        gauge1.DataBindings.Add(temp_str2, pBinding, temp_str);
                    }

                    // Title
                    if (!string.IsNullOrEmpty(gauge1.GaugeElement.Text))
                    {
                        temp_str = "$Description";
                        // $Description is taken from the first row only, and only when that column
                        // exists and there is at least one row; otherwise the token stays in the
                        // title.
                        if (gauge1.GaugeElement.Text.Contains(temp_str))
                        {
                            temp_str = "Description";
                            if (dtblTmp.Columns.Contains(temp_str) && (dtblTmp.Rows.Count > 0))
                            {
                                temp_str = "Description";
                                var temp_str2 = "$Description";
                                gauge1.GaugeElement.Text = gauge1.GaugeElement.Text.Replace(temp_str2, dtblTmp.Rows[0][temp_str].ToString());
                            }
                        }
                    }
                }
                else
                {
                    // ========================================================================================
                    // Prepare Data
                    // ========================================================================================

                    if (ctrlElement.GetType() == typeof(RadialGaugeNeedle))
                    {
                        if (ctrlElement is RadialGaugeNeedle needleTmp)
                        {
                            // Unlike the other parts, the needle binds its Value without first
                            // checking for a Value column, and the gauge value is then copied from
                            // the needle.
                            needleTmp.DataBindings.Clear();
                            temp_str = "Value";
                            needleTmp.DataBindings.Add(temp_str, pBinding, temp_str);
                            gauge1.GaugeElement.Value = needleTmp.Value;
                        }
                    }

                    if (ctrlElement.GetType() == typeof(RadialGaugeArc))
                    {
                        if (ctrlElement is RadialGaugeArc arcTmp)
                        {
                            arcTmp.DataBindings.Clear();

                            temp_str = "RangeStart";
                            // Arc limits are bound only to columns named RangeStart and RangeEnd
                            // that exist in the result.
                            if (dtblTmp.Columns.Contains(temp_str))
                            {
                                temp_str = "RangeStart";
                                arcTmp.DataBindings.Add(temp_str, pBinding, temp_str);
                            }
                            temp_str = "RangeEnd";
                            if (dtblTmp.Columns.Contains(temp_str))
                            {
                                temp_str = "RangeEnd";
                                arcTmp.DataBindings.Add(temp_str, pBinding, temp_str);
                            }

                        }
                    }

                    if (ctrlElement.GetType() == typeof(RadialGaugeTicks))
                    {
                        if (ctrlElement is RadialGaugeTicks ticksTmp)
                        {
                            ticksTmp.DataBindings.Clear();

                            // The StartIndex and EndIndex columns drive the tick visible range,
                            // which set_property sets with STARTINDEX and ENDINDEX.
                            var temp_str2 = "StartIndex";
                            if (dtblTmp.Columns.Contains(temp_str2))
                            {
                                temp_str2 = "StartIndex";
                                temp_str = "TickStartIndexVisibleRange";
                                ticksTmp.DataBindings.Add(temp_str, pBinding, temp_str2);
                            }
                            temp_str2 = "EndIndex";
                            if (dtblTmp.Columns.Contains(temp_str2))
                            {
                                temp_str2 = "EndIndex";
                                temp_str = "TickEndIndexVisibleRange";
                                ticksTmp.DataBindings.Add(temp_str, pBinding, temp_str2);
                            }
                        }
                    }

                    if (ctrlElement.GetType() == typeof(RadialGaugeLabels))
                    {
                        if (ctrlElement is RadialGaugeLabels labelsTmp)
                        {
                            labelsTmp.DataBindings.Clear();

                            // Scale labels take their visible range from the MinValue and MaxValue
                            // columns, the same columns that set the gauge range.
                            temp_str = "MinValue";
                            if (dtblTmp.Columns.Contains(temp_str))
                            {
                                temp_str = "MinValue";
                                var temp_str2 = "LabelStartVisibleRange";
                                labelsTmp.DataBindings.Add(temp_str2, pBinding, temp_str);
                            }
                            temp_str = "MaxValue";
                            if (dtblTmp.Columns.Contains(temp_str))
                            {
                                temp_str = "MaxValue";
                                var temp_str2 = "LabelEndVisibleRange";
                                labelsTmp.DataBindings.Add(temp_str2, pBinding, temp_str);
                            }
                        }
                    }
                }
                // The connection is closed after each query while the object is kept for the next
                // call.
                m_pConnection.Close();

                if (Timers.ContainsKey(ElementID))
                {
                    // A refresh timer made for this element by set_property starts only after its
                    // first successful bind.
                    Timers[ElementID].Start();
                }
            }
            catch (Exception ex)
            {
                m_strErrorMsg = $"{ex.GetType()}: {ex.Message}";
                m_nErrorCode = 268435458;

                // Errors while closing after a failure are swallowed so that the original error
                // code is what the caller gets back.
                try
                {
                    gauge1.SuspendUpdate();
                    m_pConnection.Close();
                }
                catch (Exception)
                {
                }
                gauge1.ResumeUpdate();

                return m_nErrorCode;
            }




            return 0;
        }

        /// <summary>
        /// A dragged row is accepted only when a drop column has been configured and the row's
        /// table contains that column.
        /// </summary>
        public override bool can_drop(DataRowView dataRowView)
        {
            if (dataRowView == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(InfoCenterDropDataColumn))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (dataRowView.Row != null && dataRowView.Row.Table != null && dataRowView.Row.Table.Columns != null)
            {
                if (dataRowView.Row.Table.Columns.Contains(InfoCenterDropDataColumn) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                return true;
            }

            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// Same checks as can_drop; when they pass, the row's value in the drop column becomes the
        /// drop value and all data is fetched again.
        /// </summary>
        public override void do_drop(DataRowView dataRowView)
        {
            if (dataRowView != null)
            {
                if (string.IsNullOrEmpty(InfoCenterDropDataColumn))
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    if (dataRowView.Row != null && dataRowView.Row.Table != null && dataRowView.Row.Table.Columns != null)
                    {
                        if (dataRowView.Row.Table.Columns.Contains(InfoCenterDropDataColumn) == false)
                        {
                            GC.KeepAlive(this);
                        }
                        else
                        {
                            try
                            {
                                var charsToTrim = new char[0];

                                // Trailing white space is cut off, and refresh_data reruns every
                                // query with the new $DropValue. An exception here is swallowed,
                                // so the drop simply has no effect.
                                InfoCenterDropValue = dataRowView[InfoCenterDropDataColumn].ToString().TrimEnd(charsToTrim);
                                refresh_data();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        GC.KeepAlive(this);
                    }
                }
            }
        }


        /// <summary>
        /// Fetches data for the gauge and then for each item. The names are copied first so the
        /// loop does not walk gauge1.Items while bind_element works on its items.
        /// </summary>
        public override int fill()
        {

            // ========================================================================================
            // An awful lot of work to just refresh the data members then the Elements
            // ========================================================================================
            var listOfElements = new List<string>();

            foreach (var pCheck in gauge1.Items)
            {
                listOfElements.Add(pCheck.Name);
            }

            // Gauge first!!
            bind_element(gauge1.Name);

            // The error code from each bind_element call is not checked, so one failing element
            // does not stop the others.
            foreach (var obj in listOfElements)
            {
                bind_element(obj);
            }

            // Hiding and showing the control again forces a full repaint with the newly bound
            // values.
            Hide();
            Show();

            return 1;
        }

        /// <summary>
        /// Always reports true; errors from the single binds are left in m_strErrorMsg and
        /// m_nErrorCode.
        /// </summary>
        public override bool refresh_data()
        {
            fill();
            Refresh();
            return true;
        }

        public void clear()
        {
        }


        /// <summary>
        /// The pointer has to point to a null-terminated run of bytes; the string(sbyte*)
        /// constructor decodes it with the system default ANSI code page.
        /// </summary>
        public unsafe void set_name(sbyte* pszText)
        {
            gauge1.Name = new string(pszText);
            GC.KeepAlive(this);
        }

        public void set_focus()
        {
            gauge1.Focus();
            GC.KeepAlive(this);
        }

        public unsafe void set_font(sbyte* pszFontName, float fPoints, bool blBold, bool blItalic)
        {
            // Bold is set only when asked; italic is added on top, so bold and italic together
            // give Bold | Italic.
            var style = System.Drawing.FontStyle.Regular;
            if (!blBold)
            {
                style = FontStyle.Regular;
            }

            else
            {
                style = FontStyle.Bold;
            }

            if (blItalic)
            {
                style |= FontStyle.Italic;
            }

            // The font is set on the control itself, not on the gauge's title element that
            // TITLE.FONT changes.
            Font = new Font(new string(pszFontName), fPoints, style, System.Drawing.GraphicsUnit.Point, 0);
        }

        /// <summary>
        /// Resetting does the same as clear.
        /// </summary>
        public void reset()
        {
            clear();
        }

        #region Events

        private void gauge1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var pp = Cursor.Position;

            // The event carries the screen position of the cursor at the time of the click instead
            // of the gauge-relative coordinates in e.
            var ee = new System.Windows.Forms.MouseEventArgs(e.Button, e.Clicks, Cursor.Position.X, pp.Y, e.Delta);
            raise_MouseClick(sender, ee);

            GC.KeepAlive(this);

        }

        // A grid row dragged onto the gauge: can_drop and do_drop decide on its DataRowView.
        private static DataRowView DraggedRow(DragEventArgs e)
        {
            // Only data stored under the GridViewDataRowInfo format is used; any other dragged
            // data gives null, and can_drop and do_drop turn that down.
            var row = e.Data?.GetData(typeof(GridViewDataRowInfo)) as GridViewRowInfo;
            return row?.DataBoundItem as DataRowView;
        }

        private void gauge1_DragOver(object sender, DragEventArgs e)
        {
            // The Copy effect shows the user that a drop will be taken; rows that can_drop turns
            // down show the no-drop cursor.
            e.Effect = can_drop(DraggedRow(e)) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void gauge1_DragDrop(object sender, DragEventArgs e)
        {
            do_drop(DraggedRow(e));
        }

        #endregion

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // On an explicit dispose, the managed clean-up runs first, and the finally makes sure
            // the base class is disposed even if that clean-up throws.
            if (disposing)
            {
                try
                {
                    ReleaseManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // From a finalizer only the base class gets the chance to release its resources.
                base.Dispose(false);
            }

        }

        private void ReleaseManagedResources()
        {
        }
    }

}

// Stand-in for Telerik UI for WinForms common controls (buttons, labels, check/radio, text boxes, drop-down lists, panels, menus, split containers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI.Data;

namespace Telerik.WinControls.UI
{
    public enum RadDropDownStyle { DropDown, DropDownList }

    public enum ScrollState { AutoHide, AlwaysHide, AlwaysShow }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(ToggleState toggleState) { ToggleState = toggleState; }
        public ToggleState ToggleState { get; }
    }

    public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs args);

    public class RadButtonElement : LightVisualElement
    {
        public BorderPrimitive BorderElement { get; } = new BorderPrimitive();
        public FillPrimitive ButtonFillElement { get; } = new FillPrimitive();
    }

    /// <summary>Common base of buttons, check boxes and radio buttons: a WinForms button inside shows the text and image.</summary>
    public class RadButtonBase : RadControl
    {
        protected readonly ButtonBase inner;

        protected RadButtonBase(ButtonBase inner)
        {
            this.inner = inner;
            inner.Dock = DockStyle.Fill;
            Controls.Add(inner);
        }

        public Image Image { get => inner.Image; set => inner.Image = value; }

        public TextImageRelation TextImageRelation { get => inner.TextImageRelation; set => inner.TextImageRelation = value; }

        public override string Text { get => base.Text; set { base.Text = value; inner.Text = value; } }
    }

    /// <summary>A push button; raises Click.</summary>
    public class RadButton : RadButtonBase
    {
        public RadButton() : base(new Button { FlatStyle = FlatStyle.Flat })
        {
            ((Button)inner).FlatAppearance.BorderSize = 0;
            inner.Click += (s, e) => OnClick(e);
        }

        protected override Size DefaultSize => new Size(110, 24);

        public RadButtonElement ButtonElement { get; } = new RadButtonElement();

        /// <summary>
        /// DisplayStyle is only read when Text is set, and only Image has an effect: it blanks the
        /// inner button's text, while Text mode still shows the image. Changing DisplayStyle
        /// afterwards changes nothing. In Telerik, DisplayStyle chooses whether the image, the text
        /// or both are shown.
        /// </summary>
        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.ImageAndText;

        public bool Focusable { get; set; } = true;

        public ContentAlignment ImageAlignment { get => inner.ImageAlign; set => inner.ImageAlign = value; }

        public ContentAlignment TextAlignment { get => inner.TextAlign; set => inner.TextAlign = value; }

        public override string Text
        {
            get => base.Text;
            set { base.Text = value; if (DisplayStyle == DisplayStyle.Image) inner.Text = ""; }
        }

        public void PerformClick() => OnClick(EventArgs.Empty);
    }

    public class RadLabelElement : LightVisualElement
    {
        public TextPrimitive LabelText { get; } = new TextPrimitive();

        internal Control Owner { get; set; }

        public Point PointFromControl(Point point) => point;
    }

    /// <summary>A label; paints its text. Html-like text (starting with &lt;html&gt;) is parsed into lines and links for hit tests.</summary>
    public class RadLabel : RadControl
    {
        public RadLabel()
        {
            LabelElement.Owner = this;
            AutoSize = true;
        }

        public RadLabelElement LabelElement { get; } = new RadLabelElement();

        /// <summary>
        /// TextAlignment is stored but not used when painting: plain text is always drawn from the
        /// top-left corner. Telerik aligns the label's text by this value.
        /// </summary>
        public ContentAlignment TextAlignment { get; set; } = ContentAlignment.TopLeft;

        public Image Image { get; set; }

        /// <summary>
        /// TextImageRelation is ignored: the image always sits at the left, with the text 2 pixels
        /// after it. Telerik places the image relative to the text as this value says.
        /// </summary>
        public TextImageRelation TextImageRelation { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            LabelElement.Text = Text;
            LabelElement.LabelText.Text = Text;
            LabelElement.LabelText.Impl = TextPrimitiveUtils.TextPrimitiveHtmlImpl.Parse(Text, Font);
            if (AutoSize) Size = GetPreferredSize(Size.Empty);
            Invalidate();
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            if (LabelElement.LabelText.Impl is TextPrimitiveUtils.TextPrimitiveHtmlImpl html)
                return Size.Ceiling(html.TextBlock.Size);
            var size = TextRenderer.MeasureText(Text ?? "", Font);
            if (Image != null) size.Width += Image.Width + 2;
            return size;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (LabelElement.LabelText.Impl is TextPrimitiveUtils.TextPrimitiveHtmlImpl html)
            {
                foreach (var line in html.TextBlock.Lines)
                    foreach (var part in line.List)
                        TextRenderer.DrawText(e.Graphics, part.Text, part.HtmlTag != null ? new Font(Font, FontStyle.Underline) : Font, Point.Round(part.DrawingRectangle.Location), part.HtmlTag != null ? Color.Blue : ForeColor);
                return;
            }
            int x = 0;
            if (Image != null) { e.Graphics.DrawImage(Image, 0, 0); x = Image.Width + 2; }
            TextRenderer.DrawText(e.Graphics, Text, Font, new Point(x, 0), ForeColor);
        }
    }

    /// <summary>A check box; ToggleState/IsChecked/CheckState are one state and raise the change events.</summary>
    public class RadCheckBox : RadButtonBase
    {
        private readonly CheckBox box;
        private ToggleState toggleState;

        public RadCheckBox() : base(new CheckBox())
        {
            box = (CheckBox)inner;
            box.CheckedChanged += (s, e) => ToggleState = box.Checked ? ToggleState.On : ToggleState.Off;
        }

        public event EventHandler CheckStateChanged;
        public event StateChangedEventHandler ToggleStateChanged;

        public ToggleState ToggleState
        {
            get => toggleState;
            set
            {
                if (toggleState == value) return;
                toggleState = value;
                box.Checked = value == ToggleState.On;
                ToggleStateChanged?.Invoke(this, new StateChangedEventArgs(value));
                CheckStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsChecked { get => ToggleState == ToggleState.On; set => ToggleState = value ? ToggleState.On : ToggleState.Off; }

        public CheckState CheckState
        {
            get => toggleState == ToggleState.On ? CheckState.Checked : toggleState == ToggleState.Off ? CheckState.Unchecked : CheckState.Indeterminate;
            set => ToggleState = value == CheckState.Checked ? ToggleState.On : value == CheckState.Unchecked ? ToggleState.Off : ToggleState.Indeterminate;
        }

    }

    /// <summary>A radio button; checking it unchecks the other radio buttons of the same parent.</summary>
    public class RadRadioButton : RadButtonBase
    {
        private readonly RadioButton radio;
        private ToggleState toggleState;

        public RadRadioButton() : base(new RadioButton { AutoCheck = false })
        {
            radio = (RadioButton)inner;
            radio.Click += (s, e) => IsChecked = true;
        }

        public event EventHandler CheckStateChanged;
        public event StateChangedEventHandler ToggleStateChanged;

        public ToggleState ToggleState
        {
            get => toggleState;
            set
            {
                if (toggleState == value) return;
                toggleState = value;
                radio.Checked = value == ToggleState.On;
                if (value == ToggleState.On && Parent != null)
                {
                    foreach (Control sibling in Parent.Controls)
                        if (sibling != this && sibling is RadRadioButton other)
                            other.IsChecked = false;
                }
                ToggleStateChanged?.Invoke(this, new StateChangedEventArgs(value));
                CheckStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsChecked { get => ToggleState == ToggleState.On; set => ToggleState = value ? ToggleState.On : ToggleState.Off; }

        public CheckState CheckState
        {
            get => toggleState == ToggleState.On ? CheckState.Checked : CheckState.Unchecked;
            set => ToggleState = value == CheckState.Checked ? ToggleState.On : ToggleState.Off;
        }

    }

    /// <summary>A text box; the inner WinForms TextBox and Text are kept in step.</summary>
    public class RadTextBoxControl : RadControl
    {
        protected readonly TextBox textBox = new TextBox { Dock = DockStyle.Fill };

        public RadTextBoxControl()
        {
            textBox.TextChanged += (s, e) => { if (base.Text != textBox.Text) base.Text = textBox.Text; };
            // The keys and the focus of the inner box are the control's own. Tab is raised too; a handler that takes it
            // (Handled) keeps it from moving the focus on its own.
            textBox.PreviewKeyDown += (s, e) =>
            {
                if (e.KeyCode != Keys.Tab) return;
                var args = new KeyEventArgs(e.KeyData);
                OnKeyDown(args);
                e.IsInputKey = args.Handled;
            };
            textBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Tab) e.Handled = true; else OnKeyDown(e); };
            textBox.KeyPress += (s, e) => OnKeyPress(e);
            textBox.LostFocus += (s, e) => OnLostFocus(e);
            Controls.Add(textBox);
        }

        public bool Multiline { get => textBox.Multiline; set => textBox.Multiline = value; }

        public bool AcceptsReturn { get => textBox.AcceptsReturn; set => textBox.AcceptsReturn = value; }

        public bool ReadOnly { get => textBox.ReadOnly; set => textBox.ReadOnly = value; }

        public int MaxLength { get => textBox.MaxLength; set => textBox.MaxLength = value; }

        /// <summary>
        /// NullText is only stored; an empty box shows nothing. Telerik shows NullText as a grey
        /// prompt while the box is empty.
        /// </summary>
        public string NullText { get; set; }

        public override string Text
        {
            get => base.Text;
            set { base.Text = value; if (textBox.Text != (value ?? "")) textBox.Text = value ?? ""; }
        }
    }

    public class RadTextBox : RadTextBoxControl { }

    public class RadTextBoxItem : RadItem
    {
        public TextBox TextBoxControl { get; } = new TextBox();
    }

    public class RadMaskedEditBoxElement : RadElement
    {
        public RadTextBoxItem TextBoxItem { get; } = new RadTextBoxItem();
    }

    public class RadListDataItem : RadItem
    {
        public RadListDataItem() { }

        public RadListDataItem(string text) { Text = text; }

        public RadListDataItem(string text, object value) { Text = text; Value = value; }

        public object Value { get; set; }

        public object DataBoundItem { get; internal set; }

        public override string ToString() => Text;
    }

    /// <summary>
    /// A drop-down list. A DataSource (DataTable, DataView, BindingSource, IList) becomes Items, the text of each
    /// taken from DisplayMember; the selection is kept in SelectedIndex/SelectedItem/Text and raises SelectedIndexChanged.
    /// </summary>
    public class RadDropDownList : RadControl
    {
        /// <summary>
        /// The inner combo box starts in DropDownList style, so the list cannot be edited unless
        /// DropDownStyle is set. Telerik's RadDropDownList defaults to DropDown, which is editable.
        /// </summary>
        private readonly ComboBox combo = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
        private object dataSource;
        private string displayMember = "";
        private string valueMember = "";
        private int selectedIndex = -1;
        private bool syncing;

        public RadDropDownList()
        {
            Items = new List<RadListDataItem>();
            combo.SelectedIndexChanged += (s, e) => { if (!syncing) SelectedIndex = combo.SelectedIndex; };
            Controls.Add(combo);
        }

        public event PositionChangedEventHandler SelectedIndexChanged;

        /// <summary>
        /// Items added straight to this list do not appear in the inner combo box. Only Rebind
        /// copies Items into it, and SelectedIndex only moves the combo's selection while both
        /// lists have the same count. In Telerik, added items show in the drop-down at once.
        /// </summary>
        public List<RadListDataItem> Items { get; }

        public RadDropDownStyle DropDownStyle
        {
            get => combo.DropDownStyle == ComboBoxStyle.DropDownList ? RadDropDownStyle.DropDownList : RadDropDownStyle.DropDown;
            set => combo.DropDownStyle = value == RadDropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
        }

        public object DataSource { get => dataSource; set { dataSource = value; Rebind(); } }

        public string DisplayMember { get => displayMember; set { displayMember = value ?? ""; Rebind(); } }

        public string ValueMember { get => valueMember; set { valueMember = value ?? ""; Rebind(); } }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (value < -1 || value >= Items.Count) value = -1;
                if (selectedIndex == value) return;
                selectedIndex = value;
                syncing = true;
                try { if (combo.Items.Count == Items.Count) combo.SelectedIndex = value; } finally { syncing = false; }
                base.Text = SelectedItem?.Text ?? "";
                SelectedIndexChanged?.Invoke(this, new PositionChangedEventArgs(value));
            }
        }

        public RadListDataItem SelectedItem
        {
            get => selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null;
            set => SelectedIndex = value == null ? -1 : Items.IndexOf(value);
        }

        public object SelectedValue
        {
            get => SelectedItem?.Value;
            set { SelectedIndex = Items.FindIndex(i => Equals(i.Value, value)); }
        }

        public override string Text
        {
            get => base.Text;
            set
            {
                int index = Items.FindIndex(i => i.Text == value);
                if (index >= 0) SelectedIndex = index;
                else base.Text = value;
            }
        }

        /// <summary>Turns the data source into items; the first item is selected, as the control does on binding.</summary>
        private void Rebind()
        {
            if (dataSource == null) return;
            Items.Clear();
            IEnumerable rows = GridViewTemplate.ResolveList(dataSource, null);
            if (rows != null)
            {
                foreach (var row in rows)
                {
                    var item = new RadListDataItem { DataBoundItem = row };
                    item.Text = Convert.ToString(GetMember(row, displayMember));
                    item.Value = string.IsNullOrEmpty(valueMember) ? row : GetMember(row, valueMember);
                    Items.Add(item);
                }
            }
            syncing = true;
            try
            {
                combo.Items.Clear();
                foreach (var item in Items) combo.Items.Add(item.Text);
            }
            finally { syncing = false; }
            selectedIndex = -1;
            SelectedIndex = Items.Count > 0 ? 0 : -1;
        }

        internal static object GetMember(object row, string member)
        {
            if (row == null) return null;
            if (row is DataRowView view)
            {
                if (!string.IsNullOrEmpty(member) && view.Row.Table.Columns.Contains(member)) return view[member];
                return string.IsNullOrEmpty(member) ? view[0] : null;
            }
            if (row is DataRow dataRow)
            {
                if (!string.IsNullOrEmpty(member) && dataRow.Table.Columns.Contains(member)) return dataRow[member];
                return string.IsNullOrEmpty(member) ? dataRow[0] : null;
            }
            if (string.IsNullOrEmpty(member)) return row;
            var property = TypeDescriptor.GetProperties(row).Find(member, true);
            return property != null ? property.GetValue(row) : row;
        }
    }

    public class RadPanelElement : LightVisualElement
    {
        public BorderPrimitive Border { get; } = new BorderPrimitive();
        public BorderPrimitive PanelBorder { get; } = new BorderPrimitive();
    }

    /// <summary>A panel that paints its Text.</summary>
    public class RadPanel : RadControl
    {
        public RadPanelElement PanelElement { get; } = new RadPanelElement();

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!string.IsNullOrEmpty(Text))
                TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }

    /// <summary>A group box: a panel that paints its HeaderText.</summary>
    public class RadGroupBox : RadControl
    {
        private string headerText = "";

        public string HeaderText { get => headerText; set { headerText = value ?? ""; Invalidate(); } }

        /// <summary>Auto-sized, the box fits its children.</summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            var size = Size.Empty;
            foreach (Control child in Controls)
            {
                Size childSize = child.AutoSize ? child.GetPreferredSize(Size.Empty) : child.Size;
                size = new Size(Math.Max(size.Width, child.Left + childSize.Width), Math.Max(size.Height, child.Top + childSize.Height));
            }
            return size + Padding.Size;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // A child that grows lets the parent give the box its new size.
            e.Control.Layout += (s, a) => { if (AutoSize && GetPreferredSize(Size.Empty).Height != Height) Parent?.PerformLayout(); };
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, headerText, Font, new Point(6, 0), ForeColor);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, Font.Height / 2, Width - 1, Height - Font.Height / 2 - 1);
        }
    }

    /// <summary>A scrolling panel; child controls go into PanelContainer.</summary>
    public class RadScrollablePanel : RadControl
    {
        public RadScrollablePanel()
        {
            PanelContainer = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            Controls.Add(PanelContainer);
        }

        public Panel PanelContainer { get; }

        public RadPanelElement PanelElement { get; } = new RadPanelElement();

        /// <summary>
        /// HorizontalScrollBarState and VerticalScrollBarState are only stored. Scroll bars appear
        /// whenever the inner panel's AutoScroll needs them, whereas Telerik hides or always shows
        /// them by these values.
        /// </summary>
        public ScrollState HorizontalScrollBarState { get; set; }

        public ScrollState VerticalScrollBarState { get; set; }

        public override bool AutoScroll { get => PanelContainer.AutoScroll; set => PanelContainer.AutoScroll = value; }
    }

    /// <summary>Items of a menu; an item is a RadItem (RadMenuItem, RadMenuSeparatorItem, ...).</summary>
    public class RadItemOwnerCollection : List<RadItem>
    {
    }

    /// <summary>A menu item; CheckOnClick toggles IsChecked on click and raises ToggleStateChanged.</summary>
    public class RadMenuItem : RadItem
    {
        private ToggleState toggleState;

        public RadMenuItem() { }

        public RadMenuItem(string text) { Text = text; }

        public RadItemOwnerCollection Items { get; } = new RadItemOwnerCollection();

        public Image Image { get; set; }

        public bool CheckOnClick { get; set; }

        public event StateChangedEventHandler ToggleStateChanged;

        public ToggleState ToggleState
        {
            get => toggleState;
            set
            {
                if (toggleState == value) return;
                toggleState = value;
                ToggleStateChanged?.Invoke(this, new StateChangedEventArgs(value));
            }
        }

        public bool IsChecked { get => ToggleState == ToggleState.On; set => ToggleState = value ? ToggleState.On : ToggleState.Off; }

        protected override void OnClick(EventArgs e)
        {
            if (CheckOnClick) IsChecked = !IsChecked;
            base.OnClick(e);
        }
    }

    public class RadMenuSeparatorItem : RadItem { }

    /// <summary>Builds a WinForms ContextMenuStrip from Telerik menu items each time a menu is shown.</summary>
    internal static class MenuBuilder
    {
        public static void Fill(ToolStripItemCollection target, IEnumerable<RadItem> items)
        {
            foreach (var item in items)
            {
                if (item is RadMenuSeparatorItem)
                {
                    target.Add(new ToolStripSeparator());
                    continue;
                }
                var menuItem = item as RadMenuItem;
                var strip = new ToolStripMenuItem(item.Text) { Name = item.Name, Enabled = item.Enabled, ToolTipText = item.ToolTipText };
                if (menuItem != null)
                {
                    strip.Image = menuItem.Image;
                    strip.Checked = menuItem.IsChecked;
                    if (menuItem.Items.Count > 0) Fill(strip.DropDownItems, menuItem.Items);
                }
                var source = item;
                strip.Click += (s, e) => source.PerformClick();
                target.Add(strip);
            }
        }
    }

    /// <summary>A context menu component; Show opens a WinForms context menu made from Items.</summary>
    public class RadContextMenu : Component
    {
        private ContextMenuStrip strip;

        public RadContextMenu() { }

        public RadContextMenu(IContainer container) { container?.Add(this); }

        public RadItemOwnerCollection Items { get; } = new RadItemOwnerCollection();

        public event CancelEventHandler DropDownOpening;

        public void Show(Point screenLocation) => Show(null, screenLocation);

        public void Show(Control control, int x, int y) => Show(control, new Point(x, y));

        public virtual void Show(Control control, Point location)
        {
            var cancel = new CancelEventArgs();
            DropDownOpening?.Invoke(this, cancel);
            if (cancel.Cancel) return;
            strip?.Dispose();
            strip = new ContextMenuStrip();
            MenuBuilder.Fill(strip.Items, Items);
            if (control != null) strip.Show(control, location);
            else strip.Show(location);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) strip?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A drop-down menu; PopupOpening is raised before it shows.</summary>
    public class RadDropDownMenu : RadContextMenu
    {
        public event CancelEventHandler PopupOpening;

        public override void Show(Control control, Point location)
        {
            var cancel = new CancelEventArgs();
            PopupOpening?.Invoke(this, cancel);
            if (!cancel.Cancel) base.Show(control, location);
        }
    }

    public class CommandBarDropDownButton : RadItem
    {
        public RadDropDownMenu DropDownMenu { get; } = new RadDropDownMenu();
    }

    /// <summary>A list; CreatingVisualListItem lets the caller replace the visual item of each entry.</summary>
    public class RadListControl : RadControl
    {
        /// <summary>
        /// The items are never drawn; the stub paints no list. CreatingVisualListItem is raised
        /// only when OnCreatingVisualListItem is called, whereas Telerik raises it as it creates
        /// the visual item of each shown entry.
        /// </summary>
        public List<RadListDataItem> Items { get; } = new List<RadListDataItem>();

        public event CreatingVisualListItemEventHandler CreatingVisualListItem;

        protected internal RadElement OnCreatingVisualListItem(RadElement visualItem)
        {
            var e = new CreatingVisualListItemEventArgs { VisualItem = visualItem };
            CreatingVisualListItem?.Invoke(this, e);
            return e.VisualItem;
        }
    }

    public class CreatingVisualListItemEventArgs : EventArgs
    {
        public RadElement VisualItem { get; set; }
    }

    public delegate void CreatingVisualListItemEventHandler(object sender, CreatingVisualListItemEventArgs args);

    /// <summary>A small notification window that shows a caption and content text for a while.</summary>
    public class RadDesktopAlert : Component
    {
        public string CaptionText { get; set; }
        public string ContentText { get; set; }
        public Image ContentImage { get; set; }
        public int AutoCloseDelay { get; set; } = 10;
        public bool AutoClose { get; set; } = true;
        /// <summary>
        /// ShowCloseButton, ShowPinButton and ShowOptionsButton are stored but not used. The alert
        /// is a plain tool window whose only button is its own close box, whereas Telerik draws
        /// these buttons on the alert.
        /// </summary>
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowPinButton { get; set; }
        public bool ShowOptionsButton { get; set; }
        public Size FixedSize { get; set; }

        /// <summary>Writes "ALERT caption: content" to standard output and shows a small form in the screen's corner.</summary>
        public void Show()
        {
            Console.WriteLine("ALERT " + CaptionText + ": " + ContentText);
            var form = new Form
            {
                Text = CaptionText ?? "",
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                ShowInTaskbar = false,
                TopMost = true,
                StartPosition = FormStartPosition.Manual,
                Size = FixedSize.IsEmpty ? new Size(330, 120) : FixedSize,
            };
            form.Controls.Add(new Label { Text = ContentText ?? "", Dock = DockStyle.Fill, Image = ContentImage, ImageAlign = ContentAlignment.MiddleLeft });
            var area = Screen.PrimaryScreen.WorkingArea;
            form.Location = new Point(area.Right - form.Width, area.Bottom - form.Height);
            if (AutoClose)
            {
                var timer = new Timer { Interval = Math.Max(1, AutoCloseDelay) * 1000 };
                timer.Tick += (s, e) => { timer.Dispose(); form.Close(); };
                timer.Start();
            }
            form.Show();
        }

        /// <summary>
        /// Hide does nothing, so a shown alert stays until its timer or the user closes it. In
        /// Telerik, Hide closes the alert.
        /// </summary>
        public void Hide() { }
    }

    public class SplitPanelSizeInfo
    {
        public Docking.SplitPanelSizeMode SizeMode { get; set; } = Docking.SplitPanelSizeMode.Auto;
        public Size AbsoluteSize { get; set; } = new Size(200, 200);
        public SizeF AutoSizeScale { get; set; }
        public int MeasuredLength { get; set; }
        public Size SplitterCorrection { get; set; }
    }

    /// <summary>A pane of a RadSplitContainer; SizeInfo tells the container how long it is.</summary>
    public class SplitPanel : RadControl
    {
        private bool collapsed;

        public SplitPanelSizeInfo SizeInfo { get; } = new SplitPanelSizeInfo();

        /// <summary>A collapsed panel gets no room; its container lays its panels out anew.</summary>
        public bool Collapsed { get => collapsed; set { collapsed = value; Parent?.PerformLayout(); } }

        public new void BeginInit() { }

        public new void EndInit() { }
    }

    /// <summary>
    /// Lays its child panels out side by side (Orientation.Vertical: vertical splitters) or one above the other
    /// (Horizontal): Absolute panels get their AbsoluteSize, the others share the rest.
    /// </summary>
    public class RadSplitContainer : SplitPanel
    {
        private Orientation orientation = Orientation.Vertical;

        public Orientation Orientation { get => orientation; set { orientation = value; PerformLayout(); } }

        /// <summary>
        /// The user cannot drag a splitter or collapse a panel here. EnableCollapsing and
        /// UseSplitterButtons are only stored, and PanelCollapsing and SplitterMoved are raised
        /// only through the protected On methods. Telerik raises these events as the user drags
        /// splitters or collapses panels.
        /// </summary>
        public bool EnableCollapsing { get; set; }

        public bool UseSplitterButtons { get; set; }

        public int SplitterWidth { get; set; } = 4;

        public event PanelCollapsingEventHandler PanelCollapsing;

        public event SplitterEventHandler SplitterMoved;

        public class PanelCollapsingEventArgs : CancelEventArgs
        {
            public PanelCollapsingEventArgs(SplitPanel panel) { Panel = panel; }
            public SplitPanel Panel { get; }
        }

        public delegate void PanelCollapsingEventHandler(object sender, PanelCollapsingEventArgs e);

        protected void OnPanelCollapsing(PanelCollapsingEventArgs e) => PanelCollapsing?.Invoke(this, e);

        protected void OnSplitterMoved(SplitterEventArgs e) => SplitterMoved?.Invoke(this, e);

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is SplitPanel) e.Control.Dock = DockStyle.None;
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            var panels = new List<Control>();
            foreach (Control c in Controls)
                if (c.Visible && !(c is SplitPanel sp && sp.Collapsed)) panels.Add(c);
            if (panels.Count == 0) return;
            bool sideBySide = orientation == Orientation.Vertical;
            int total = sideBySide ? ClientSize.Width : ClientSize.Height;
            int rest = total - SplitterWidth * (panels.Count - 1);
            int autoCount = 0;
            foreach (var c in panels)
            {
                if (c is SplitPanel sp && sp.SizeInfo.SizeMode == Docking.SplitPanelSizeMode.Absolute)
                    rest -= sideBySide ? sp.SizeInfo.AbsoluteSize.Width : sp.SizeInfo.AbsoluteSize.Height;
                else autoCount++;
            }
            int autoLength = autoCount > 0 ? Math.Max(0, rest / autoCount) : 0;
            int pos = 0;
            foreach (var c in panels)
            {
                int length = autoLength;
                if (c is SplitPanel sp && sp.SizeInfo.SizeMode == Docking.SplitPanelSizeMode.Absolute)
                    length = sideBySide ? sp.SizeInfo.AbsoluteSize.Width : sp.SizeInfo.AbsoluteSize.Height;
                if (c is SplitPanel measured) measured.SizeInfo.MeasuredLength = length;
                c.Bounds = sideBySide ? new Rectangle(pos, 0, length, ClientSize.Height) : new Rectangle(0, pos, ClientSize.Width, length);
                pos += length + SplitterWidth;
            }
        }
    }
}

namespace Telerik.WinControls.UI.Data
{
    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(int position) { Position = position; }
        public int Position { get; }
    }

    public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);
}

namespace Telerik.WinControls.UI.Docking
{
    public enum SplitPanelSizeMode { Auto, Absolute, Relative, Fill }
}

namespace Telerik.WinControls.TextPrimitiveUtils
{
    public class FormattedText
    {
        public string Text { get; set; } = "";
        public string HtmlTag { get; set; }
        public RectangleF DrawingRectangle { get; set; }
    }

    public class TextLine
    {
        public List<FormattedText> List { get; } = new List<FormattedText>();
    }

    public class FormattedTextBlock
    {
        public List<TextLine> Lines { get; } = new List<TextLine>();
        public SizeF Size { get; set; }
    }

    /// <summary>
    /// Html-like label text: &lt;br&gt; ends a line, &lt;a href=...&gt;text&lt;/a&gt; gives a part whose HtmlTag is the
    /// href value; other tags are dropped. Each part gets the rectangle it is drawn in.
    /// </summary>
    public class TextPrimitiveHtmlImpl
    {
        public FormattedTextBlock TextBlock { get; } = new FormattedTextBlock();

        internal static TextPrimitiveHtmlImpl Parse(string text, Font font)
        {
            // Bold, italic, color and size tags are dropped, so every part is drawn in the label's
            // font, and links are drawn blue and underlined. Telerik's HTML-like text applies
            // these formatting tags.
            if (text == null || !text.TrimStart().StartsWith("<html>", StringComparison.OrdinalIgnoreCase)) return null;
            var impl = new TextPrimitiveHtmlImpl();
            var line = new TextLine();
            impl.TextBlock.Lines.Add(line);
            float x = 0, y = 0, width = 0;
            int lineHeight = font.Height;
            string link = null;
            int i = 0;
            while (i < text.Length)
            {
                if (text[i] == '<')
                {
                    int end = text.IndexOf('>', i);
                    if (end < 0) end = text.Length - 1;
                    string tag = text.Substring(i, end - i + 1);
                    string lower = tag.ToLowerInvariant();
                    if (lower.StartsWith("<br")) { line = new TextLine(); impl.TextBlock.Lines.Add(line); x = 0; y += lineHeight; }
                    else if (lower.StartsWith("<a "))
                    {
                        var href = System.Text.RegularExpressions.Regex.Match(tag, "href\\s*=\\s*(\"([^\"]*)\"|'([^']*)'|([^\\s>]+))", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        link = href.Success ? System.Net.WebUtility.HtmlDecode(href.Groups[2].Success ? href.Groups[2].Value : href.Groups[3].Success ? href.Groups[3].Value : href.Groups[4].Value) : tag;
                    }
                    else if (lower.StartsWith("</a")) link = null;
                    i = end + 1;
                    continue;
                }
                int next = text.IndexOf('<', i);
                if (next < 0) next = text.Length;
                string part = System.Net.WebUtility.HtmlDecode(text.Substring(i, next - i));
                var size = TextRenderer.MeasureText(part, font, Size.Empty, TextFormatFlags.NoPadding);
                line.List.Add(new FormattedText { Text = part, HtmlTag = link, DrawingRectangle = new RectangleF(x, y, size.Width, lineHeight) });
                x += size.Width;
                width = Math.Max(width, x);
                i = next;
            }
            impl.TextBlock.Size = new SizeF(width, y + lineHeight);
            return impl;
        }
    }
}

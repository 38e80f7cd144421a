// Stand-in for Telerik UI for WinForms core (Telerik.WinControls): controls, elements, localization base, message box.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public enum ElementVisibility { Visible, Hidden, Collapsed }

    public enum DisplayStyle { None, Text, Image, ImageAndText }

    public enum RadMessageIcon { None, Info, Question, Exclamation, Error }

    /// <summary>Base of every element: keeps its layout values and child elements; it paints nothing.</summary>
    public class RadElement : IDisposable
    {
        private bool childrenCreated;
        private readonly List<RadElement> children = new List<RadElement>();

        public RadElement() { }

        public string Name { get; set; }
        public bool AutoSize { get; set; } = true;
        public Size MaxSize { get; set; }
        public Size MinSize { get; set; }
        public Padding Padding { get; set; }
        public Padding BorderThickness { get; set; }
        public ElementVisibility Visibility { get; set; }
        public RadElement Parent { get; internal set; }
        public Rectangle Bounds { get; set; }
        public Size Size { get => Bounds.Size; set => Bounds = new Rectangle(Bounds.Location, value); }
        public string ThemeRole { get; set; }
        public bool IsDisposed { get; private set; }
        public object Tag { get; set; }

        public IList<RadElement> Children
        {
            get { EnsureChildElements(); return children; }
        }

        /// <summary>Creates the child elements once, on first use.</summary>
        protected void EnsureChildElements()
        {
            if (childrenCreated) return;
            childrenCreated = true;
            CreateChildElements();
        }

        protected virtual void CreateChildElements() { }

        protected void AddChild(RadElement child)
        {
            child.Parent = this;
            children.Add(child);
        }

        protected virtual Type ThemeEffectiveType => GetType();

        protected virtual void PaintElement(Paint.IGraphics graphics, float angle, SizeF scale) { }

        protected virtual void PaintOverride(Paint.IGraphics screenRadGraphics, Rectangle clipRectangle, float angle, SizeF scale, bool useRelativeTransformation)
        {
            PaintElement(screenRadGraphics, angle, scale);
        }

        /// <summary>Paints the element through PaintOverride, unrotated and unscaled, clipped to its bounds.</summary>
        internal void Paint(Paint.IGraphics graphics) => PaintOverride(graphics, Bounds, 0f, new SizeF(1f, 1f), false);

        /// <summary>
        /// Only marks the element disposed; child elements are not disposed here, unlike Telerik's
        /// RadElement, which also disposes its children.
        /// </summary>
        public virtual void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>An element with colours and font.</summary>
    public class VisualElement : RadElement
    {
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Font Font { get; set; }
    }

    public class RadItem : VisualElement
    {
        private string text = "";

        public virtual string Text
        {
            get => text;
            set { if (text == value) return; text = value ?? ""; TextChanged?.Invoke(this, EventArgs.Empty); }
        }

        public string ToolTipText { get; set; }
        public bool EnableBorderHighlight { get; set; }
        public bool EnableElementShadow { get; set; }
        public bool Enabled { get; set; } = true;

        public event EventHandler Click;
        public event EventHandler TextChanged;

        public void PerformClick() => OnClick(EventArgs.Empty);

        protected virtual void OnClick(EventArgs e) => Click?.Invoke(this, e);
    }

    public class RootRadElement : RadElement
    {
        public bool ApplyShapeToControl { get; set; }
    }

    public class ThemeChangedEventArgs : EventArgs
    {
        public ThemeChangedEventArgs(string themeName) { ThemeName = themeName; }
        public string ThemeName { get; }
    }

    public delegate void ThemeChangedEventHandler(object sender, ThemeChangedEventArgs args);

    public static class ThemeResolutionService
    {
        public static string ApplicationThemeName { get; private set; } = "";

        public static event ThemeChangedEventHandler ApplicationThemeChanged;

        /// <summary>
        /// Only stores the name and raises ApplicationThemeChanged, so no open control is restyled;
        /// in Telerik, setting the application theme also applies it to the controls.
        /// </summary>
        public static void SetApplicationTheme(string themeName)
        {
            ApplicationThemeName = themeName;
            ApplicationThemeChanged?.Invoke(null, new ThemeChangedEventArgs(themeName));
        }
    }

    /// <summary>Base of the Telerik controls: a WinForms control with a root element.</summary>
    public class RadControl : ScrollableControl, ISupportInitialize
    {
        private string themeClassName;

        public RadControl()
        {
            RootElement = new RootRadElement();
        }

        public RootRadElement RootElement { get; }

        /// <summary>Telerik's controls start at a usable size rather than WinForms' empty one.</summary>
        protected override Size DefaultSize => new Size(100, 20);

        public virtual string ThemeClassName
        {
            get => themeClassName ?? GetType().FullName;
            set => themeClassName = value;
        }

        public string ThemeName { get; set; }

        /// <summary>The control's element tree; GetElementAtPoint asks the control.</summary>
        public ComponentThemableElementTree ElementTree => elementTree ?? (elementTree = new ComponentThemableElementTree(this));

        private ComponentThemableElementTree elementTree;

        /// <summary>The element at a client point; controls that know their elements answer, the rest give null.</summary>
        protected internal virtual RadElement GetElementAtPoint(Point clientPoint) => null;

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class ComponentThemableElementTree
    {
        internal ComponentThemableElementTree(RadControl control) { Control = control; }

        public RadControl Control { get; }

        public RootRadElement RootElement => Control.RootElement;

        public RadElement GetElementAtPoint(Point clientPoint) => Control.GetElementAtPoint(clientPoint);
    }

    /// <summary>Shows a WinForms MessageBox.</summary>
    /// <summary>
    /// Lets a run without a person answer the dialogs: when Scripted is set, file dialogs take the next of FileNames
    /// (none left: cancelled) and message boxes are written to standard output and kept in Messages, answered with
    /// their first button.
    /// </summary>
    public static class ScriptedDialogs
    {
        public static bool Scripted { get; set; }
        public static readonly System.Collections.Generic.Queue<string> FileNames = new System.Collections.Generic.Queue<string>();
        public static readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();

        /// <summary>The next scripted file name; null when the dialog is cancelled.</summary>
        public static string NextFileName() => FileNames.Count > 0 ? FileNames.Dequeue() : null;

        internal static DialogResult Message(string text, string caption, MessageBoxButtons buttons)
        {
            Console.WriteLine("MESSAGE " + caption + ": " + text);
            Messages.Add(text);
            switch (buttons)
            {
                case MessageBoxButtons.YesNo:
                case MessageBoxButtons.YesNoCancel: return DialogResult.Yes;
                case MessageBoxButtons.AbortRetryIgnore: return DialogResult.Abort;
                case MessageBoxButtons.RetryCancel: return DialogResult.Retry;
                default: return DialogResult.OK;
            }
        }
    }

    /// <summary>
    /// Telerik's RadMessageBox shows its own themed dialog form, but this stub shows a plain
    /// WinForms MessageBox. When ScriptedDialogs.Scripted is set, it shows nothing at all and
    /// answers through ScriptedDialogs.Message instead.
    /// </summary>
    public static class RadMessageBox
    {
        public static DialogResult Show(string text) => Show(text, "");

        public static DialogResult Show(string text, string caption)
            => ScriptedDialogs.Scripted ? ScriptedDialogs.Message(text, caption, MessageBoxButtons.OK) : MessageBox.Show(text, caption);

        public static DialogResult Show(IWin32Window parent, string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon)
            => ScriptedDialogs.Scripted ? ScriptedDialogs.Message(text, caption, buttons) : MessageBox.Show(parent, text, caption, buttons, ToIcon(icon));

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon)
            => ScriptedDialogs.Scripted ? ScriptedDialogs.Message(text, caption, buttons) : MessageBox.Show(text, caption, buttons, ToIcon(icon));

        private static MessageBoxIcon ToIcon(RadMessageIcon icon)
        {
            switch (icon)
            {
                case RadMessageIcon.Info: return MessageBoxIcon.Information;
                case RadMessageIcon.Question: return MessageBoxIcon.Question;
                case RadMessageIcon.Exclamation: return MessageBoxIcon.Exclamation;
                case RadMessageIcon.Error: return MessageBoxIcon.Error;
                default: return MessageBoxIcon.None;
            }
        }
    }

    public static class ControlHelper
    {
        /// <summary>
        /// The next (or previous) control of type T after current among container's children in tab order
        /// (all descendants when recursive), wrapping around at the end when wrap is set; null if there is none.
        /// </summary>
        public static T GetNextControl<T>(Control container, Control current, bool recursive, bool forward, bool wrap) where T : Control
        {
            if (container == null) return null;
            var list = new List<Control>();
            Collect(container, recursive, list);
            if (list.Count == 0) return null;
            int index = list.IndexOf(current);
            for (int step = 1; step <= list.Count; step++)
            {
                int next = forward ? index + step : (index < 0 ? list.Count : index) - step;
                if (next >= list.Count || next < 0)
                {
                    if (!wrap) return null;
                    next = (next % list.Count + list.Count) % list.Count;
                }
                if (list[next] != current && list[next] is T found) return found;
            }
            return null;
        }

        private static void Collect(Control parent, bool recursive, List<Control> list)
        {
            var children = new List<Control>();
            foreach (Control child in parent.Controls) children.Add(child);
            children.Sort((a, b) => a.TabIndex.CompareTo(b.TabIndex));
            foreach (var child in children)
            {
                list.Add(child);
                if (recursive) Collect(child, true, list);
            }
        }
    }

    public class RadMessageLocalizationProvider : Localization.LocalizationProvider<RadMessageLocalizationProvider> { }

    /// <summary>Base of drag-and-drop services.</summary>
    public class PreviewDragStartEventArgs : EventArgs
    {
        public PreviewDragStartEventArgs(object dragInstance) { DragInstance = dragInstance; }
        public object DragInstance { get; }
        public bool CanStart { get; set; } = true;
    }

    /// <summary>Base of drag-and-drop services: Start raises PreviewDragStart, which may refuse the drag.</summary>
    public class RadDragDropService
    {
        public bool IsActive { get; protected set; }

        public event EventHandler<PreviewDragStartEventArgs> PreviewDragStart;

        /// <summary>Raises PreviewDragStart and begins the drag unless a handler sets CanStart to false.</summary>
        public virtual void Start(object context)
        {
            var e = new PreviewDragStartEventArgs(context);
            PreviewDragStart?.Invoke(this, e);
            if (!e.CanStart) return;
            IsActive = true;
            PerformStart(context);
        }

        protected virtual void PerformStart(object context) { }

        public virtual void Stop(bool commit) { IsActive = false; }
    }
}

namespace Telerik.WinControls.Enumerations
{
    public enum ToggleState { Off, On, Indeterminate }
}

namespace Telerik.WinControls.Paint
{
    public interface IGraphics
    {
        object UnderlayGraphics { get; }
        void DrawLine(Color color, int x1, int y1, int x2, int y2);
        void FillRectangle(Rectangle rectangle, Color color);
    }

    /// <summary>IGraphics on a GDI+ Graphics.</summary>
    public class RadGdiGraphics : IGraphics
    {
        private readonly Graphics graphics;

        public RadGdiGraphics(Graphics graphics) { this.graphics = graphics; }

        public object UnderlayGraphics => graphics;

        public void DrawLine(Color color, int x1, int y1, int x2, int y2)
        {
            using (var pen = new Pen(color)) graphics.DrawLine(pen, x1, y1, x2, y2);
        }

        public void FillRectangle(Rectangle rectangle, Color color)
        {
            using (var brush = new SolidBrush(color)) graphics.FillRectangle(brush, rectangle);
        }
    }
}

namespace Telerik.WinControls.Localization
{
    /// <summary>One current provider per provider type.</summary>
    public class LocalizationProvider<T> where T : LocalizationProvider<T>
    {
        private static T currentProvider;

        public static T CurrentProvider
        {
            get => currentProvider ?? (currentProvider = (T)Activator.CreateInstance(typeof(T), true));
            set => currentProvider = value;
        }

        /// <summary>The stand-in holds no built-in texts: the project's providers give them, the English ones falling back to the id.</summary>
        public virtual string GetLocalizedString(string id) => string.Empty;
    }
}

namespace Telerik.WinControls.XmlSerialization
{
    public class ComponentXmlSerializationInfo
    {
        public ComponentXmlSerializationInfo() { }
    }
}

namespace Telerik.WinControls.Data
{
    /// <summary>A filter on a field (the stand-in does not filter).</summary>
    public class FilterDescriptor
    {
        public string PropertyName { get; set; }
        public object Value { get; set; }
    }
}

namespace Telerik.WinControls.Themes
{
    /// <summary>A theme component; themes change nothing here.</summary>
    public class Windows8Theme : System.ComponentModel.Component
    {
        public string ThemeName => "Windows8";
    }
}

namespace Telerik.WinControls.Layouts
{
    /// <summary>An element that stacks its children (no layout is done here).</summary>
    public class StackLayoutPanel : RadElement
    {
        public Orientation Orientation { get; set; }
    }
}

namespace Telerik.WinControls.Primitives
{
    public class BorderPrimitive : UI.LightVisualElement { }

    public class FillPrimitive : UI.LightVisualElement { }

    public class TextPrimitive : UI.LightVisualElement
    {
        public object Impl { get; internal set; }
    }
}

namespace Telerik.WinControls.UI
{
    /// <summary>An item with text, image and stretch settings.</summary>
    public class LightVisualElement : RadItem
    {
        public bool StretchHorizontally { get; set; } = true;
        public bool StretchVertically { get; set; } = true;
        public ContentAlignment TextAlignment { get; set; } = ContentAlignment.MiddleLeft;
        public Image Image { get; set; }
        public bool DrawText { get; set; } = true;
        public bool DrawFill { get; set; }
        public bool DrawBorder { get; set; }
    }

    /// <summary>Form base; SetClientSizeCore is re-declared public, as Gantt.cs calls it through a cast.</summary>
    public class RadFormControlBase : Form, System.ComponentModel.ISupportInitialize
    {
        public void BeginInit() { }

        public void EndInit() { }

        public RadFormControlBase()
        {
            RootElement = new RootRadElement();
        }

        public RootRadElement RootElement { get; }

        public virtual string ThemeClassName { get; set; }

        public string ThemeName { get; set; }

        public new void SetClientSizeCore(int x, int y) => base.SetClientSizeCore(x, y);
    }

    public class RadFormTitleBarElement : LightVisualElement
    {
        public LightVisualElement CloseButton { get; } = new LightVisualElement();
        public LightVisualElement MinimizeButton { get; } = new LightVisualElement();
        public LightVisualElement MaximizeButton { get; } = new LightVisualElement();
    }

    public class RadFormElement : LightVisualElement
    {
        public RadFormTitleBarElement TitleBar { get; } = new RadFormTitleBarElement();
    }

    public class RadForm : RadFormControlBase
    {
        public RadFormElement FormElement { get; } = new RadFormElement();
    }
}

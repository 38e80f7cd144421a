// Stand-in for Telerik UI for WinForms RadDock (Telerik.WinControls.UI.Docking) and RadPageView: windows and pages hold the controls put into them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls.UI.Docking
{
    public enum DockPosition { Left, Top, Right, Bottom, Fill }

    public enum DockState { Docked, TabbedDocument, Floating, AutoHideLeft, Hidden }

    /// <summary>A window of a RadDock; it holds the controls put into it.</summary>
    public class DockWindow : SplitPanel
    {
        public DockWindow() { }

        public DockWindow(string text) { Text = text; }

        public RadDock DockManager { get; internal set; }

        public DockState DockState { get; internal set; } = DockState.Hidden;

        /// <summary>Removes the window from its dock (DockWindowClosed is raised) and disposes it.</summary>
        public void Close()
        {
            // Every window, tool windows included, is removed from its dock and disposed here, and
            // no cancellable closing event comes first. In Telerik a ToolWindow's default close
            // action hides the window instead of disposing it, and RadDock raises
            // DockWindowClosing before DockWindowClosed. A window with no DockManager is only
            // disposed.
            if (DockManager != null) DockManager.RemoveWindow(this);
            else Dispose();
        }
    }

    public class ToolWindow : DockWindow
    {
        public ToolWindow() { }

        public ToolWindow(string text) : base(text) { }
    }

    public class DocumentWindow : DockWindow
    {
        public DocumentWindow() { }

        public DocumentWindow(string text) : base(text) { }
    }

    public class DockWindowEventArgs : EventArgs
    {
        public DockWindowEventArgs(DockWindow dockWindow) { DockWindow = dockWindow; }
        public DockWindow DockWindow { get; }
    }

    public delegate void DockWindowEventHandler(object sender, DockWindowEventArgs e);

    /// <summary>
    /// Docking manager: documents are tabs of a TabControl that fills the dock, docked windows sit on an edge,
    /// floating windows live in their own form. DockWindows lists every window it holds.
    /// </summary>
    public class RadDock : RadControl
    {
        private readonly TabControl documents = new TabControl { Dock = DockStyle.Fill };
        private readonly List<DockWindow> windows = new List<DockWindow>();
        private readonly Dictionary<DockWindow, Form> floating = new Dictionary<DockWindow, Form>();
        private DockWindow activeWindow;

        public RadDock()
        {
            Controls.Add(documents);
            documents.SelectedIndexChanged += (s, e) =>
            {
                if (documents.SelectedTab?.Tag is DockWindow window) ActiveWindow = window;
            };
        }

        public event DockWindowEventHandler ActiveWindowChanged;
        public event DockWindowEventHandler DockWindowClosed;
        public event DockWindowEventHandler DockWindowAdded;

        public IList<DockWindow> DockWindows => windows.AsReadOnly();

        public DockWindow this[string name] => windows.FirstOrDefault(w => w.Name == name);

        public DockWindow ActiveWindow
        {
            get => activeWindow;
            set
            {
                if (activeWindow == value) return;
                activeWindow = value;
                if (value != null)
                {
                    var page = documents.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Tag == value);
                    if (page != null && documents.SelectedTab != page) documents.SelectedTab = page;
                    if (floating.TryGetValue(value, out var form)) form.Activate();
                }
                ActiveWindowChanged?.Invoke(this, new DockWindowEventArgs(value));
            }
        }

        private void Detach(DockWindow window)
        {
            var page = documents.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Tag == window);
            if (page != null)
            {
                page.Controls.Remove(window);
                documents.TabPages.Remove(page);
                page.Dispose();
            }
            if (floating.TryGetValue(window, out var form))
            {
                floating.Remove(window);
                form.Controls.Remove(window);
                form.Dispose();
            }
            if (window.Parent == this) Controls.Remove(window);
        }

        private void Register(DockWindow window)
        {
            window.DockManager = this;
            if (!windows.Contains(window))
            {
                windows.Add(window);
                DockWindowAdded?.Invoke(this, new DockWindowEventArgs(window));
            }
        }

        /// <summary>Shows the window as a tabbed document and makes it active.</summary>
        public void AddDocument(DockWindow window)
        {
            Detach(window);
            Register(window);
            var page = new TabPage(window.Text) { Tag = window };
            window.Dock = DockStyle.Fill;
            window.TextChanged += (s, e) => page.Text = window.Text;
            page.Controls.Add(window);
            documents.TabPages.Add(page);
            window.DockState = DockState.TabbedDocument;
            documents.SelectedTab = page;
            ActiveWindow = window;
        }

        /// <summary>Docks the window on an edge of the dock (Fill makes it a document).</summary>
        public void DockWindow(DockWindow window, DockPosition position)
        {
            if (position == DockPosition.Fill)
            {
                AddDocument(window);
                return;
            }
            Detach(window);
            Register(window);
            window.Dock = position == DockPosition.Left ? DockStyle.Left : position == DockPosition.Right ? DockStyle.Right : position == DockPosition.Top ? DockStyle.Top : DockStyle.Bottom;
            if (window.Width < 50 && (window.Dock == DockStyle.Left || window.Dock == DockStyle.Right)) window.Width = 200;
            if (window.Height < 50 && (window.Dock == DockStyle.Top || window.Dock == DockStyle.Bottom)) window.Height = 200;
            Controls.Add(window);
            documents.SendToBack();
            window.BringToFront();
            documents.BringToFront();
            window.DockState = DockState.Docked;
            ActiveWindow = window;
        }

        /// <summary>Puts the window in a floating form at the given bounds.</summary>
        public void FloatWindow(DockWindow window, Rectangle bounds)
        {
            Detach(window);
            Register(window);
            var form = new Form
            {
                Text = window.Text,
                FormBorderStyle = FormBorderStyle.SizableToolWindow,
                StartPosition = FormStartPosition.Manual,
                Bounds = bounds,
                ShowInTaskbar = false,
            };
            window.Dock = DockStyle.Fill;
            form.Controls.Add(window);
            form.FormClosing += (s, e) =>
            {
                if (floating.ContainsKey(window) && e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    RemoveWindow(window);
                }
            };
            floating[window] = form;
            window.DockState = DockState.Floating;
            var owner = FindForm();
            if (owner != null) form.Owner = owner;
            form.Show();
            ActiveWindow = window;
        }

        public void FloatWindow(DockWindow window) => FloatWindow(window, new Rectangle(100, 100, 400, 300));

        /// <summary>Removes the window from the dock, raises DockWindowClosed and disposes it.</summary>
        public void RemoveWindow(DockWindow window)
        {
            if (!windows.Contains(window)) return;
            Detach(window);
            windows.Remove(window);
            window.DockState = DockState.Hidden;
            window.DockManager = null;
            if (activeWindow == window)
            {
                activeWindow = null;
                var next = windows.LastOrDefault();
                if (next != null) ActiveWindow = next;
                else ActiveWindowChanged?.Invoke(this, new DockWindowEventArgs(null));
            }
            DockWindowClosed?.Invoke(this, new DockWindowEventArgs(window));
            window.Dispose();
        }

        public void CloseWindow(DockWindow window) => RemoveWindow(window);
    }
}

namespace Telerik.WinControls.UI
{
    /// <summary>A page of a RadPageView: a panel that holds its controls.</summary>
    public class RadPageViewPage : Panel
    {
        public RadPageViewPage() { }

        public RadPageViewPage(string text) { Text = text; }

        public override string Text { get => base.Text; set { base.Text = value; TitleChanged?.Invoke(this, EventArgs.Empty); } }

        internal event EventHandler TitleChanged;

        public RadPageView Owner { get; internal set; }
    }

    public class RadPageViewElement : LightVisualElement
    {
        internal RadPageViewElement(RadPageView owner) { Owner = owner; }

        public RadPageViewElement() { }

        internal RadPageView Owner { get; }
    }

    /// <summary>The pages of a RadPageView; adding or removing a page adds or removes its tab.</summary>
    public class RadPageViewPageCollection : System.Collections.ObjectModel.Collection<RadPageViewPage>
    {
        private readonly RadPageView owner;

        internal RadPageViewPageCollection(RadPageView owner) { this.owner = owner; }

        protected override void InsertItem(int index, RadPageViewPage item)
        {
            base.InsertItem(index, item);
            owner.OnPageAdded(index, item);
        }

        protected override void RemoveItem(int index)
        {
            var page = this[index];
            base.RemoveItem(index);
            owner.OnPageRemoved(page);
        }

        protected override void ClearItems()
        {
            var pages = this.ToList();
            base.ClearItems();
            foreach (var page in pages) owner.OnPageRemoved(page);
        }

        protected override void SetItem(int index, RadPageViewPage item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }
    }

    public class RadPageViewEventArgs : EventArgs
    {
        public RadPageViewEventArgs(RadPageViewPage page) { Page = page; }
        public RadPageViewPage Page { get; }
    }

    /// <summary>A tabbed page view: each page is a tab of an inner TabControl; SelectedPage follows the selected tab.</summary>
    public class RadPageView : RadControl
    {
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private RadPageViewPage selectedPage;

        public RadPageView()
        {
            Pages = new RadPageViewPageCollection(this);
            ViewElement = new RadPageViewElement(this);
            Controls.Add(tabs);
            tabs.SelectedIndexChanged += (s, e) => SelectedPage = tabs.SelectedTab?.Tag as RadPageViewPage;
        }

        public RadPageViewPageCollection Pages { get; }

        public RadPageViewElement ViewElement { get; }

        public event EventHandler SelectedPageChanged;
        public event EventHandler<RadPageViewEventArgs> PageAdded;
        public event EventHandler<RadPageViewEventArgs> PageRemoved;

        public RadPageViewPage SelectedPage
        {
            get => selectedPage;
            set
            {
                if (selectedPage == value) return;
                selectedPage = value;
                var tab = tabs.TabPages.Cast<TabPage>().FirstOrDefault(t => t.Tag == value);
                if (tab != null && tabs.SelectedTab != tab) tabs.SelectedTab = tab;
                SelectedPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void OnPageAdded(int index, RadPageViewPage page)
        {
            page.Owner = this;
            var tab = new TabPage(page.Text) { Tag = page };
            page.Dock = DockStyle.Fill;
            page.TitleChanged += (s, e) => tab.Text = page.Text;
            tab.Controls.Add(page);
            tabs.TabPages.Insert(Math.Min(index, tabs.TabPages.Count), tab);
            if (selectedPage == null) SelectedPage = page;
            PageAdded?.Invoke(this, new RadPageViewEventArgs(page));
        }

        internal void OnPageRemoved(RadPageViewPage page)
        {
            var tab = tabs.TabPages.Cast<TabPage>().FirstOrDefault(t => t.Tag == page);
            if (tab != null)
            {
                tab.Controls.Remove(page);
                tabs.TabPages.Remove(tab);
                tab.Dispose();
            }
            page.Owner = null;
            if (selectedPage == page) SelectedPage = Pages.FirstOrDefault();
            PageRemoved?.Invoke(this, new RadPageViewEventArgs(page));
        }
    }

    /// <summary>Drag-and-drop of pages inside a page view that lives in a dock; it keeps its owner element.</summary>
    public class RadPageViewDragDropService : RadDragDropService
    {
        /// <summary>
        /// Only the owner element is kept; no drag behaviour is implemented, unlike Telerik's
        /// service, which lets the user drag pages to reorder them.
        /// </summary>
        public RadPageViewDragDropService(RadPageViewElement owner) { Owner = owner; }

        public RadPageViewElement Owner { get; }
    }

    public class RadPageViewInDockDragDropService : RadPageViewDragDropService
    {
        public RadPageViewInDockDragDropService(RadPageViewElement owner) : base(owner) { }
    }
}

// Stand-in for CefSharp (a browser engine, not rebuilt): Cef.Initialize does nothing; ChromiumWebBrowser keeps (and shows) the address it is asked to load.
using System.Collections.Generic;
using System.Windows.Forms;

namespace CefSharp
{
    public class CommandLineArgDictionary : Dictionary<string, string>
    {
        public void Add(string arg) => Add(arg, "1");
    }

    public class CefSettings
    {
        public CommandLineArgDictionary CefCommandLineArgs { get; } = new CommandLineArgDictionary();
    }

    public static class Cef
    {
        public static bool Initialize(CefSettings settings) => true;
    }
}

namespace CefSharp.WinForms
{
    /// <summary>Shows no page, only the address LoadUrl was given, which it keeps.</summary>
    public class ChromiumWebBrowser : Control
    {
        public string Address { get; private set; }

        public void LoadUrl(string url) { Address = url; Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Address != null)
                e.Graphics.DrawString(Address, Font, System.Drawing.Brushes.Black, 10, 10);
        }
    }
}

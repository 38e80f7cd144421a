// Stand-in for Telerik UI for WinForms: with ScriptedDialogs.Scripted, the print and print preview dialogs are answered
// by script: the document's pages are drawn on page-sized bitmaps (no printer is needed) and recorded as
// "PRINT <document>: <n> page(s)" on standard output and in Printed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;

namespace Telerik.WinControls
{
    public static class ScriptedPrint
    {
        public static readonly List<string> Printed = new List<string>();

        /// <summary>False when not scripted: the caller shows its dialog.</summary>
        internal static bool Run(PrintDocument document)
        {
            if (!ScriptedDialogs.Scripted)
                return false;
            var raise = typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.Instance | BindingFlags.NonPublic);
            var page = new Rectangle(0, 0, 850, 1100);
            int pages = 0;
            bool more = true;
            while (more && pages < 1000)
            {
                using (var bitmap = new Bitmap(page.Width, page.Height))
                using (var g = Graphics.FromImage(bitmap))
                {
                    var e = new PrintPageEventArgs(g, Rectangle.Inflate(page, -100, -100), page, new PageSettings());
                    raise.Invoke(document, new object[] { e });
                    more = e.HasMorePages;
                }
                pages++;
            }
            string line = document.DocumentName + ": " + pages + " page(s)";
            Console.WriteLine("PRINT " + line);
            Printed.Add(line);
            return true;
        }
    }
}

// Stand-in for Telerik RadPdfViewer and RadPdfViewerNavigator: the viewer keeps the PDF file it loads (its path and bytes) and renders no pages.
using System.IO;

namespace Telerik.WinControls.UI
{
    public class RadPdfViewer : RadControl
    {
        public bool EnableThumbnails { get; set; }

        /// <summary>The file last loaded, or null.</summary>
        public string DocumentPath { get; private set; }

        public byte[] DocumentBytes { get; private set; }

        public void LoadDocument(string path)
        {
            DocumentBytes = File.ReadAllBytes(path);
            DocumentPath = path;
            Invalidate();
        }

        public void UnloadDocument()
        {
            DocumentPath = null;
            DocumentBytes = null;
            Invalidate();
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            if (DocumentPath != null)
                e.Graphics.DrawString(Path.GetFileName(DocumentPath), Font, System.Drawing.Brushes.Black, 10, 10);
        }
    }

    public class RadPdfViewerNavigator : RadControl
    {
        public RadPdfViewer AssociatedViewer { get; set; }
    }
}

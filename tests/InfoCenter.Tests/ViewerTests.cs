/*
 * Tests for the PDF and web panel types: a panel is opened on a `Dashboard`, and its viewer
 * control is checked after it gets a SQL query or element properties. `Pdf` writes a small PDF to
 * a temp file so the viewer has real files to load.
 */
using System.IO;
using System.Windows.Forms;
using CefSharp.WinForms;
using InfoCenter;
using Telerik.WinControls.UI;
using Xunit;

namespace InfoCenter.Tests
{
    [Collection("UI")]
    public unsafe class ViewerTests
    {
        /// <summary>A one-page PDF file.</summary>
        internal static string Pdf()
        {
            // Each call makes a new uniquely named temp file, so tests never share files.
            string file = TempFile.Named(".pdf");
            File.WriteAllText(file, "%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[3 0 R]/Count 1>>endobj\n" +
                                    "3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 200]>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n");
            return file;
        }

        [Fact]
        public void PdfViewerShowsTheLastFileNamedBySql()
        {
            // Two files are inserted as rows 1 and 2; the viewer is expected to end up on the file
            // from the last row.
            string first = Pdf(), last = Pdf();
            Db.Exec("DROP TABLE IF EXISTS [ViewerDocs]");
            Db.Exec("CREATE TABLE [ViewerDocs] ([No] INT, [Filename] VARCHAR(200))");
            Db.Exec("INSERT INTO [ViewerDocs] VALUES (1, ?), (2, ?)", first, last);
            using (var d = new Dashboard())
            {
                var viewer = (RadPdfViewer)d.Panel("PDF:", "ViewerPdfSql").DataControl;
                InfoCenterControl.set_sqlcommand(d.W, d.S("SELECT [Filename] FROM [ViewerDocs] ORDER BY [No]"));
                // `fill` is expected to return 0 here; `DoEvents` then lets the viewer process the
                // load before its path is checked.
                Assert.Equal(0, InfoCenterControl.fill(d.W));
                Application.DoEvents();
                Assert.Equal(last, viewer.DocumentPath);
            }
        }

        [Fact]
        public void PdfViewerTakesFileTitleNavigatorAndThumbnailsFromProperties()
        {
            string file = Pdf();
            using (var d = new Dashboard())
            {
                var panel = d.Panel("PDF:", "ViewerPdfFile");
                var viewer = (RadPdfViewer)panel.DataControl;
                // The navigator is taken as the panel's second child control, and starts out
                // hidden.
                Control navigator = panel.Controls[1];
                Assert.False(navigator.Visible);
                InfoCenterControl.set_element_property(d.W, d.S(""), d.S("File"), d.S(file));
                // The path here does not exist, so it must not replace the file set just before,
                // which the assertion below checks.
                InfoCenterControl.set_element_property(d.W, d.S(""), d.S("FILE"), d.S(file + ".missing"));
                InfoCenterControl.set_element_property(d.W, d.S(""), d.S("TITLE"), d.S("Handbuch"));
                InfoCenterControl.set_element_property(d.W, d.S(""), d.S("NAVIGATOR"), d.S("1"));
                InfoCenterControl.set_element_property(d.W, d.S(""), d.S("THUMBNAILS"), d.S("0"));
                Assert.Equal(file, viewer.DocumentPath);
                Assert.Equal("Handbuch", viewer.Text);
                Assert.True(navigator.Visible);
                Assert.False(viewer.EnableThumbnails);
                InfoCenterControl.set_element_property(d.W, d.S(""), d.S("THUMBNAILS"), d.S("1"));
                Assert.True(viewer.EnableThumbnails);
            }
        }

        [Fact]
        public void WebBrowserLoadsTheUrlFromSqlOrProperty()
        {
            Db.Exec("DROP TABLE IF EXISTS [ViewerUrls]");
            Db.Exec("CREATE TABLE [ViewerUrls] ([No] INT, [Url] VARCHAR(200))");
            // Row 2's URL repeats the scheme; the assertion after fill expects the viewer to end
            // up at the address with only the https scheme, taken from the last row.
            Db.Exec("INSERT INTO [ViewerUrls] VALUES (1, 'http://example.org/a'), (2, 'http://https://example.org/b')");
            using (var d = new Dashboard())
            {
                var browser = (ChromiumWebBrowser)d.Panel("WEB:", "ViewerWeb").DataControl;
                // The lower-case "url" property name is enough to set the address directly,
                // without SQL.
                InfoCenterControl.set_element_property(d.W, d.S(""), d.S("url"), d.S("http://example.org/start"));
                Assert.Equal("http://example.org/start", browser.Address);
                InfoCenterControl.set_sqlcommand(d.W, d.S("SELECT [Url] FROM [ViewerUrls] ORDER BY [No]"));
                Assert.Equal(0, InfoCenterControl.fill(d.W));
                Application.DoEvents();
                Assert.Equal("https://example.org/b", browser.Address);
            }
        }
    }
}

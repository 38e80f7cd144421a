/*
 * Bundles a display name, a Telerik chart palette and an image into one mutable object; the
 * constructor sets all three, and each property reads or replaces its own field with no checks, so
 * null values are kept as given.
 */
namespace InfoCenter
{
    public class ChartPalette
    {
        private string m_strName;
        private Telerik.WinControls.UI.ChartPalette m_palette;

        private System.Drawing.Image m_image;
        public ChartPalette(string _Name, Telerik.WinControls.UI.ChartPalette _Palette, System.Drawing.Image _Image)
        {

            this.m_strName = _Name;
            this.m_palette = _Palette;
            this.m_image = _Image;
        }

        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        public Telerik.WinControls.UI.ChartPalette Palette
        {
            get { return m_palette; }
            set { m_palette = value; }
        }

        public System.Drawing.Image Image
        {
            get { return m_image; }
            set { m_image = value; }
        }
    }
}

/*
 * Legend item element that hides the colour marker and shows the title passed to its constructor
 * in place of the legend item's own title, while keeping the title's visual style in step with the
 * legend item's element.
 */
using Telerik.WinControls.UI;

namespace InfoCenter
{
    public class CustomLegendItemElement : LegendItemElement
    {
        protected string m_strTitle;
        
        public CustomLegendItemElement(LegendItem item, string newTitle) : base(item)
        {
            bool success = false;
            try
            {
                this.m_strTitle = newTitle;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    this.Dispose();
                }
            }
        }
        protected override void CreateChildElements()
        {
            base.CreateChildElements();

            this.MarkerElement.Visibility = Telerik.WinControls.ElementVisibility.Collapsed;

            string New = m_strTitle;

            this.TitleElement.Text = New;
            // With stretching off, the title element is sized to its text instead of filling the
            // row.
            this.TitleElement.StretchHorizontally = false;
        }

        protected override void Synchronize()
        {
            base.Synchronize();
            // This runs after the base synchronization, so the style copied from the legend item's
            // element is applied to the title last.
            this.SyncVisualStyleProperties(base.LegendItem.Element, this.TitleElement); 
        }

    }
}

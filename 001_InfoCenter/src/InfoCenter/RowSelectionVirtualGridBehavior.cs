using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace InfoCenter
{

    /// <summary>
    /// Virtual grid behavior,
    /// changes behavior of OnMouseDownLeft: row drag and drop at any position,
    /// else like default behavior
    /// </summary>
    public class RowSelectionVirtualGridBehavior : GridDataRowBehavior
    {
        /// <summary>
        /// Starts a row drag wherever the left button goes down on a data row, then continues with
        /// the default handling.
        /// </summary>
        protected override bool OnMouseDownLeft(MouseEventArgs e)
        {
            System.Drawing.Point point = e.Location;
            // Hits on anything other than a data row, such as headers, group rows or empty space,
            // give null here. They skip the drag start and only get the default handling.
            GridDataRowElement gridDataRowElement = this.GetRowAtPoint(point) as GridDataRowElement;
            if (gridDataRowElement != null)
            {
                RadGridViewDragDropService service = this.GridViewElement.GetService<RadGridViewDragDropService>();
                // Auto-scrolling of columns and rows is switched off before the drag starts. The
                // settings are made on the shared service and stay in effect for later drags.
                service.AllowAutoScrollColumnsWhileDragging = false;
                service.AllowAutoScrollRowsWhileDragging = false;
                service.Start((object)gridDataRowElement);
            }
            // The base handler runs after the drag has started, so selection and current-row
            // handling still take place.
            return base.OnMouseDownLeft(e);
        }
    }
}

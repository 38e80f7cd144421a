/*
 * Swaps in the custom top and bottom stack element types for a Gantt timeline item by overriding
 * the base element's two factory methods.
 */
using Telerik.WinControls.UI;

namespace InfoCenter
{
    class CustomGanttViewTimelineItemElement: GanttViewTimelineItemElement
    {
        /// <summary>
        /// Passes the data item and graphical view straight to the base element.
        /// </summary>
        public CustomGanttViewTimelineItemElement(GanttViewTimelineDataItem data, GanttViewGraphicalViewElement graphicalViewElement) : base(data, graphicalViewElement)
        {
        }

        public override GanttViewTimelineItemTopElement CreateTimelineItemTopElement()
        {
            return new CustomGanttViewTimelineItemTopElement();
        }

        public override GanttViewTimelineItemBottomStackElement CreateTimelineItemBottomStackElement()
        {
            return new CustomGanttViewTimelineItemBottomStackElement();
        }
    }
}

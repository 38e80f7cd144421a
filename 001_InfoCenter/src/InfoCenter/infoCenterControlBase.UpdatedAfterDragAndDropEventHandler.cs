/*
 * Delegate for the event a root panel raises after a drag-and-drop refresh.
 */
using System;
namespace InfoCenter
{
  public partial class InfoCenterControlBase : iLinkControl
  {
    public delegate void UpdatedAfterDragAndDropEventHandler(InfoCenterControlBase sender, EventArgs e);
  }
}

/*
 * Drag-and-drop service for a page view hosted in a dock, keeping its owner element and an Invoker
 * beside the base behavior.
 */
using Telerik.WinControls.UI;

namespace InfoCenter
{
   public class MyDragDropService : RadPageViewInDockDragDropService
   {
      private RadPageViewElement owner;

      private Invoker invoker;

      public MyDragDropService(RadPageViewElement owner)
          : base(owner)
      {
         this.owner = owner;

         this.invoker = new Invoker();
      }

   }
}

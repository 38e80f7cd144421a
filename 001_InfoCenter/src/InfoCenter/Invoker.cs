namespace InfoCenter
{
   /// <summary>
   /// The invoker that MyDragDropService keeps; nothing calls a member of it.
   /// </summary>
   public class Invoker
   {
   }
}

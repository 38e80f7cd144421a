/*
 * Gives each drag-drop service instance a stable Guid without keeping the service alive. A weak
 * table creates a RefId with a new Guid the first time an instance is asked for, and returns that
 * same one afterwards.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using Telerik.WinControls.UI;

namespace Telerik.WinControls
{
   public static class ZenmerioExtensions
   {
      private static ConditionalWeakTable<Telerik.WinControls.RadDragDropService, RefId> _ids = new ConditionalWeakTable<Telerik.WinControls.RadDragDropService, RefId>();

      private class RefId
      {
         public RefId()
         {
            Guid guid = Guid.NewGuid();
            this._Id = guid;
         }

         public Guid Id
         {
            get
            {
               return this._Id;
            }
         }

         private Guid _Id;
      }

      public static Guid GetRefId(this RadDragDropService obj)
      {
         // A null service gets Guid.Empty rather than an entry.
         if (obj == null)
         {
            return Guid.Empty;
         }
         return _ids.GetOrCreateValue(obj).Id;
      }

   }
}

/*
 * Gives German captions and tooltips for the page view's buttons and items. A constructor-filled
 * dictionary is checked before the base provider, and finally the id itself is used.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls.UI;

namespace GermanRadControlsLocalization
{
   public class GermanRadPageViewLocalizationProvider : RadPageViewLocalizationProvider
   {
      protected Dictionary<string, string> dict;

      public GermanRadPageViewLocalizationProvider()
      {
         this.dict = new Dictionary<string, string>();
         // CloseButton and ItemCloseButton share one text, but each id is looked up separately, so
         // both must stay listed.
         this.dict["CloseButton"] = "Seite schließen";
         this.dict["ItemListButton"] = "Verfügbare Seiten";
         this.dict["LeftScrollButton"] = "nach links rollen";
         this.dict["RightScrollButton"] = "nach rechts rollen";
         this.dict["ShowMoreButtonsItemCaption"] = "Mehr Buttons";
         this.dict["ShowFewerButtonsItemCaption"] = "Weniger Buttons";
         this.dict["AddRemoveButtonsItemCaption"] = "Buttons löschen oder hinzufügen";
         this.dict["ItemCloseButton"] = "Seite schließen";
         this.dict["NewItemTooltipText"] = "Neue Seite";
         this.dict["ItemPinButtonTooltip"] = "Seite verankern";
         GC.KeepAlive(this);
      }


      /// <summary>
      /// The German text for the id; otherwise the base text, or the id itself.
      /// </summary>
      public override string GetLocalizedString(string id)
      {
          string str;
          // An id missing here whose base text is also null or empty comes back unchanged, and a
          // null id throws from TryGetValue.
          if (!dict.TryGetValue(id, out str))
              str = base.GetLocalizedString(id);
          return string.IsNullOrEmpty(str) ? id : str;
      }
   }
}

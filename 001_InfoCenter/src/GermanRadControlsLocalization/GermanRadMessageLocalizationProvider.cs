using System;
using System.Collections.Generic;
using Telerik.WinControls;

namespace GermanRadControlsLocalization
{
   /// <summary>
   /// German texts for the RadMessageBox buttons, keyed by button name.
   /// </summary>
   public class GermanRadMessageLocalizationProvider : RadMessageLocalizationProvider
   {
      protected Dictionary<string, string> dict;

      public GermanRadMessageLocalizationProvider()
      {
         this.dict = new Dictionary<string, string>();
         this.dict["Abort"] = "Abbrechen";
         // "Cancel" takes the same German word as "Abort", as German message boxes show it; no
         // message box has both buttons.
         this.dict["Cancel"] = "Abbrechen";
         this.dict["Ignore"] = "Ignorieren";
         this.dict["No"] = "Nein";
         this.dict["OK"] = "OK";
         this.dict["Retry"] = "Wiederholen";
         this.dict["Yes"] = "Ja";
         this.dict["Details"] = "Details";
         GC.KeepAlive(this);
      }

      /// <summary>
      /// The German text for the id; otherwise the base text, or the id itself.
      /// </summary>
      public override string GetLocalizedString(string id)
      {
          string str;
          if (!dict.TryGetValue(id, out str))
              str = base.GetLocalizedString(id);
          return string.IsNullOrEmpty(str) ? id : str;
      }
   }
}

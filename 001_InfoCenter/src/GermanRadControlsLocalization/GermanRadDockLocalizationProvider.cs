/*
 * Gives German texts for the docking control's context menus and tab strip buttons, plus a few
 * view mode names. A dictionary filled in the constructor is checked first. Ids not in it fall
 * back to the base provider and then to the id itself.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls.UI.Localization;

namespace GermanRadControlsLocalization
{
   public class GermanRadDockLocalizationProvider : RadDockLocalizationProvider
   {
      /// <summary>
      /// Keys are case-sensitive and filled once. The field is protected so a subclass can extend
      /// or override entries.
      /// </summary>
      protected Dictionary<string, string> dict;

      public GermanRadDockLocalizationProvider()
      {
         this.dict = new Dictionary<string, string>();
         this.dict["ContextMenuAutoHide"] = "Automatisch im Hintergrund";
         this.dict["ContextMenuCancel"] = "Abbrechen";
         this.dict["ContextMenuClose"] = "Schließen";
         this.dict["ContextMenuCloseAll"] = "Alle schließen";
         this.dict["ContextMenuCloseAllButThis"] = "Alle außer diesem schließen";
         this.dict["ContextMenuDockable"] = "Andockbar";
         this.dict["ContextMenuFloating"] = "Unverankert";
         this.dict["ContextMenuHide"] = "Ausblenden";
         this.dict["ContextMenuMoveToNextTabGroup"] = "In nächste Registerkartengruppe verschieben";
         this.dict["ContextMenuMoveToPreviousTabGroup"] = "In vorherige Registerkartengruppe verschieben";
         this.dict["ContextMenuNewHorizontalTabGroup"] = "Neue horizontale Registerkartengruppe";
         this.dict["ContextMenuNewVerticalTabGroup"] = "Neue vertikale Registerkartengruppe";
         this.dict["ContextMenuTabbedDocument"] = "Dokument im Registerkartenformat";
         this.dict["DocumentTabStripCloseButton"] = "Registerkarte schließen";
         this.dict["DocumentTabStripListButton"] = "Aktive Dokumente";
         this.dict["ToolTabStripCloseButton"] = "Fenster schließen";
         this.dict["ToolTabStripDockStateButton"] = "Fensterzustand";
         this.dict["ToolTabStripPinButton"] = "Verankert";
         // Uses the same text as ContextMenuAutoHide, so the unpin button and the menu entry read
         // alike.
         this.dict["ToolTabStripUnpinButton"] = "Automatisch im Hintergrund";
         // These keys include a leading ampersand, so they match only ids passed with that
         // character in front.
         this.dict["&Viewmode"] = "Darstellung";
         this.dict["&Outlook"] = "Outlook";
         this.dict["&StackView"] = "Stapel";
         this.dict["&NavigationView"] = "Navigator";
         this.dict["&ExplorerBar"] = "Explorer";
         this.dict["&Backstage"] = "Office 2010";
         this.dict["&StripView"] = "Tabulator";
         GC.KeepAlive(this);
      }


      /// <summary>
      /// The German text for the id; otherwise the base text, or the id itself.
      /// </summary>
      public override string GetLocalizedString(string id)
      {
          string str;
          // Example: "ContextMenuCloseAll" returns Alle schließen, while "Viewmode" without its
          // ampersand misses and goes to the base provider.
          if (!dict.TryGetValue(id, out str))
              str = base.GetLocalizedString(id);
          return string.IsNullOrEmpty(str) ? id : str;
      }
   }
}

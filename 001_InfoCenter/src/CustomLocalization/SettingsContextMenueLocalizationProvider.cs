/*
 * Supplies the English texts for a settings context menu: string constants name each entry, and
 * the constructor fills the inherited dictionary so that each entry maps to itself, which means
 * the text shown is the id.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls;

namespace CustomLocalization
{
   public class SettingsContextMenueStringId
   {
      public const string Dashboard = "Dashboard";
      public const string LoadDashboard = "Load settings";
      public const string SaveDashboard = "Save settings";
      public const string SaveNewDashboard = "New";
      public const string SaveUpdateDashboard = "Update existing";
   }

   public class SettingsContextMenueLocalizationProvider : LocalizationProviderBase
   {
      /// <summary>
      /// Created once when the type is first used, so callers can share it rather than build their
      /// own.
      /// </summary>
      public static SettingsContextMenueLocalizationProvider CurrentProvider = new SettingsContextMenueLocalizationProvider();

      public SettingsContextMenueLocalizationProvider() : base()
      {
         dict = new Dictionary<string, string>();
         Language = String.Empty;
         Type = "SettingsContextMenue";
         {
            // The literal equals SettingsContextMenueStringId.Dashboard, so all five constants end
            // up mapped.
            string s = "Dashboard";
            dict[s] = s;
         }
         {
            string s = SettingsContextMenueStringId.LoadDashboard;
            dict[s] = s;
         }
         {
            string s = SettingsContextMenueStringId.SaveDashboard;
            dict[s] = s;
         }
         {
            string s = SettingsContextMenueStringId.SaveNewDashboard;
            dict[s] = s;
         }
         {
            string s = SettingsContextMenueStringId.SaveUpdateDashboard;
            dict[s] = s;
         }
         GC.KeepAlive(this);
      }
   }
}

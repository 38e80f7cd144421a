using Telerik.WinControls;
using System.Collections.Generic;

namespace CustomLocalization
{
    public class GermanSettingsContextMenueLocalizationProvider : SettingsContextMenueLocalizationProvider
    {
        public GermanSettingsContextMenueLocalizationProvider() {
            dict = new Dictionary<string, string>();
            Language = "German";
            string s = "Dashboard";
            dict[s] = s;
            dict["Load settings"] = "Einstellungen laden";
            dict["Save settings"] = "Dashboard speichern";
            dict["New"] = "Neu";
            dict["Update existing"] = "Vorhandenes überschreiben";
        }
    }
}

using System.Collections.Generic;

namespace CustomLocalization
{
    /// <summary>
    /// English texts of the selection area's buttons and range labels; every key maps to itself.
    /// </summary>
    public class SelectionControlLocalizationProvider : LocalizationProviderBase
    {
        public static SelectionControlLocalizationProvider CurrentProvider = new SelectionControlLocalizationProvider();

        public SelectionControlLocalizationProvider()
        {
            dict = new Dictionary<string, string>();
            Language = string.Empty;
            Type = "SelectionControl";
            foreach (string s in new[] { "From", "To", "Execute", "Hide selections", "Reset selections", "Show selections",
                                         "Show selections at side", "Show selections at top" })
                dict[s] = s;
        }
    }
}

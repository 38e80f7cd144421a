using System.Collections.Generic;

namespace CustomLocalization
{
    /// <summary>
    /// English texts of ProgressForm; the button text carries its mnemonic, as in the German table.
    /// </summary>
    public class ProgressFormLocalizationProvider : LocalizationProviderBase
    {
        public static ProgressFormLocalizationProvider CurrentProvider = new ProgressFormLocalizationProvider();

        public ProgressFormLocalizationProvider()
        {
            dict = new Dictionary<string, string>();
            Language = string.Empty;
            Type = "ProgressForm";
            dict["Cancel"] = "&Cancel";
            dict["Progress..."] = "Progress...";
        }
    }
}

/*
 * Supplies the English and German texts for the saved-dashboard selection window. The constants in
 * SelectSavedDashboardFormStringId are the English sentences themselves, so the English provider
 * maps each one to itself. The German subclass swaps in a dictionary keyed by the same constants.
 * Callers use the static CurrentProvider, which starts as the English provider.
 */
using System;
using System.Collections.Generic;

namespace CustomLocalization
{
    /// <summary>
    /// This is standard english. Localizable string as static constants @see <see cref="SelectSavedDashboardFormStringId"/>
    /// </summary>
    public class SelectSavedDashboardFormLocalizationProvider : LocalizationProviderBase
    {
        public SelectSavedDashboardFormLocalizationProvider()
        {
            dict = new Dictionary<string, string>();
            Language = string.Empty;
            // The Type string "SelectSavedDashboard" differs from the class name, and the German
            // subclass keeps it because it never sets Type.
            Type = "SelectSavedDashboard";
            // Using the constant as both key and value means changing the English wording in the
            // StringId class also changes the key the German provider must match.
            dict[SelectSavedDashboardFormStringId.WindowTitle] = SelectSavedDashboardFormStringId.WindowTitle;
            dict[SelectSavedDashboardFormStringId.SelectButton] = SelectSavedDashboardFormStringId.SelectButton;
            dict[SelectSavedDashboardFormStringId.ErrorNothingSelectedHeader] = SelectSavedDashboardFormStringId.ErrorNothingSelectedHeader;
            dict[SelectSavedDashboardFormStringId.ErrorNothingSelectedMessage] = SelectSavedDashboardFormStringId.ErrorNothingSelectedMessage;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Set Localization provider for the library for <see cref="SelectSavedDashboardFormStringId"/> to a value other than null
        /// to enable localization.
        /// </summary>
        public static SelectSavedDashboardFormLocalizationProvider CurrentProvider = new SelectSavedDashboardFormLocalizationProvider();
    }

    /// <summary>
    /// German.
    /// </summary>
    public class GermanSelectSavedDashboardFormLocalizationProvider : SelectSavedDashboardFormLocalizationProvider
    {
        public GermanSelectSavedDashboardFormLocalizationProvider()
        {
            // The base constructor has already filled English entries, and this assignment
            // replaces them all, so each key must be set again below.
            dict = new Dictionary<string, string>();
            Language = "German";
            dict[SelectSavedDashboardFormStringId.WindowTitle] = "Gespeichertes Dashboard auswählen";
            dict[SelectSavedDashboardFormStringId.SelectButton] = "Auswählen";
            dict[SelectSavedDashboardFormStringId.ErrorNothingSelectedHeader] = "Keine Auswahl";
            dict[SelectSavedDashboardFormStringId.ErrorNothingSelectedMessage] = "Es wurde keine Auswahl für das zu ladende Dashboard getroffen";
            GC.KeepAlive(this);
        }
    }

}

/*
 * Translates the selection control's range labels, its execute button and its menu texts for
 * hiding, resetting and placing the selections into German. The pairs are stored in a dictionary
 * filled once in the constructor.
 */
using System.Collections.Generic;
using Telerik.WinControls.UI;
using Telerik.WinControls.Localization;
using CustomLocalization;

namespace CustomLocalization
{
    /// <summary>
    /// German localization provider for SelectionControl control.
    /// </summary>
    public class GermanSelectionControlLocalizationProvider : SelectionControlLocalizationProvider
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GermanSelectionControlLocalizationProvider():
            base()
        {
             dict = new System.Collections.Generic.Dictionary<string, string>();
             base.Language = "German";

            // The dictionary uses the default comparer, which is ordinal and case-sensitive, so
            // "From" matches only the exact text "From", not "from" or "From:".
            dict["From"] = "Von";
            dict["To"] = "Bis";
            dict["Execute"] = "Ausführen";

            // Each menu text appears once as a key; assigning the same key twice through the
            // indexer would keep only the later value instead of throwing.
            dict["Hide selections"] = "Selektionen verbergen";
            dict["Reset selections"] = "Selektionen zurücksetzen";
            dict["Show selections"] = "Selektionen anzeigen";
            dict["Show selections at side"] = "Selektionen seitlich anzeigen";
            dict["Show selections at top"] = "Selektionen oben anzeigen";

        }
    }

}

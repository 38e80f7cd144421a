/*
 * Provides German versions of the two error titles shown when refreshing an action fails, one for
 * database errors and one for other errors, stored in a dictionary built in the constructor.
 */
using System.Collections.Generic;
using Telerik.WinControls.UI;
using Telerik.WinControls.Localization;
using CustomLocalization;

namespace CustomLocalization
{
    /// <summary>
    /// German localization provider for infoCenterControlBase control.
    /// </summary>
    public class GermaninfoCenterControlBaseLocalizationProvider : infoCenterControlBaseLocalizationProvider
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GermaninfoCenterControlBaseLocalizationProvider():
            base()
        {
             dict = new System.Collections.Generic.Dictionary<string, string>();
             base.Language = "German";


             // The action name fills {0}; "action" is rendered as "Auswertung" here, the same word
             // used for "New Action" in the infoCenter control provider.
             dict["Data base error (refresh of action '{0}')"] = "Datenbankfehler (Aktualisierung der Auswertung '{0}')";
             dict["Error (refresh of action '{0}')"] = "Fehler (Aktualisierung der Auswertung '{0}')";
        }
    }

}

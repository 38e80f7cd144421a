/*
 * Gives the progress form German texts for its cancel button and its title by filling a fresh
 * English-to-German dictionary in the constructor.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls.UI;
using Telerik.WinControls.Localization;
using CustomLocalization;


namespace CustomLocalization
{
    /// <summary>
    /// German localization provider for ProgressForm.
    /// </summary>
    public class GermanProgressFormLocalizationProvider : ProgressFormLocalizationProvider
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GermanProgressFormLocalizationProvider():
            base()
        {
             dict = new System.Collections.Generic.Dictionary<string, string>();
             base.Language = "German";

            // The ampersand marks the following letter as the button's keyboard access key in
            // Windows Forms, so "A" becomes its Alt shortcut.
            dict["Cancel"] = "&Abbrechen";
            dict["Progress..."] = "Fortschritt...";


        }
    }

}

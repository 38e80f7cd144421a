/*
 * Gives the Telerik map control a localization provider whose lookups go first to its own
 * dictionary, then to the base provider, and finally fall back to the id itself.
 */
#region Using directives
using System.Collections.Generic;
using System.Windows.Forms;
using Telerik.WinControls.Localization;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Localization;
#endregion

namespace GermanRadControlsLocalization
{
    #region Localization

    public class GermanRadMapLocalizationProvider : RadMapLocalizationProvider
    {
        protected Dictionary<string, string> dict;

        public GermanRadMapLocalizationProvider() : base()
        {
            // The dictionary is left empty here, so every id is answered by the base provider or,
            // if that gives no text, by the id itself.
            this.dict = new Dictionary<string, string>();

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

    #endregion


}

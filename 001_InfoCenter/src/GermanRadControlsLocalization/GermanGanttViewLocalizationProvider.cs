/*
 * Supplies German captions for a few Gantt view string ids from a table filled in the constructor.
 * Any other id goes to the base provider, and a null or empty result from either source yields the
 * id itself.
 */
using System.Collections.Generic;
using Telerik.WinControls.UI;

namespace GermanRadControlsLocalization
{
using Telerik.WinControls;
using Telerik.WinControls.UI;

    public class GermanGanttViewLocalizationProvider : GanttViewLocalizationProvider
    {
        /// <summary>
        /// Protected, so a subclass constructor, which runs after this one, can add or overwrite
        /// entries.
        /// </summary>
        protected Dictionary<string, string> dict = new Dictionary<string, string>();
        public GermanGanttViewLocalizationProvider()
        {
            dict["TimelineWeek"] = "Woche";
            dict["Today"] = "Heute";
            dict["Day"] = "Tag";
            dict["Week"] = "Woche";
            dict["Month"] = "Monat";
            dict["Year"] = "Jahr";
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
}

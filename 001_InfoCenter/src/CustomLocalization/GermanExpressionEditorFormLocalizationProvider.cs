/*
 * Maps the two English captions of the expression editor form, for the column name and the
 * expression, to German, in a dictionary filled once by the constructor.
 */
using System.Collections.Generic;
using Telerik.WinControls.UI;
using Telerik.WinControls.Localization;
using CustomLocalization;

namespace CustomLocalization
{
    /// <summary>
    /// German localization provider for ExpressionEditorForm.
    /// </summary>
    public class GermanExpressionEditorFormLocalizationProvider : ExpressionEditorFormLocalizationProvider
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GermanExpressionEditorFormLocalizationProvider():
            base()
        {
             // Entries go into this new dictionary, so lookups see only the two pairs below.
             dict = new System.Collections.Generic.Dictionary<string, string>();
             base.Language = "German";

            dict["Column name:"] = "Spaltenname:";
            dict["Expression"] = "Ausdruck";
            

        }
    }

}

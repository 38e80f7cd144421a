using System.Collections.Generic;

namespace CustomLocalization
{
    /// <summary>
    /// English texts of the expression editor form; every key maps to itself.
    /// </summary>
    public class ExpressionEditorFormLocalizationProvider : LocalizationProviderBase
    {
        public static ExpressionEditorFormLocalizationProvider CurrentProvider = new ExpressionEditorFormLocalizationProvider();

        public ExpressionEditorFormLocalizationProvider()
        {
            dict = new Dictionary<string, string>();
            Language = string.Empty;
            Type = "ExpressionEditorForm";
            dict["Column name:"] = "Column name:";
            dict["Expression"] = "Expression";
        }
    }
}

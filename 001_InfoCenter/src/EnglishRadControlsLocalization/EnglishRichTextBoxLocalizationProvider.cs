using Telerik.WinForms.RichTextEditor;

namespace EnglishRadControlsLocalization
{
    /// <summary>
    /// Class used only to get english localization that is then each time intersected with other localization
    /// </summary>
    public class EnglishRichTextBoxLocalizationProvider : RichTextBoxLocalizationProvider
    {
        public EnglishRichTextBoxLocalizationProvider() : base()
        {
        }

        /// <summary>
        /// A missing or empty entry returns the id itself, so the editor never shows a blank text.
        /// </summary>
        public override string GetLocalizedString(string id)
        {
            string currentString = base.GetLocalizedString(id);
            if (string.IsNullOrEmpty(currentString))
                return id;
            else
                return base.GetLocalizedString(id);
        }
    }
}

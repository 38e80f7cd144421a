/*
 * Switches the application's UI language by replacing the current localization provider of each
 * Telerik control family and of the program's own CustomLocalization providers. One static method
 * picks the German or the English set from a language id; each assignment swaps one process-wide
 * CurrentProvider, and a later assignment to the same provider type replaces an earlier one.
 * Controls that look up their texts after the call get the new language.
 */
using System.ComponentModel.Design;


namespace Localizer
{
    /// <summary>
    /// this class is used to localize templates
    /// </summary>
    public static class Localizer
    {
        /// <summary>
        /// Takes a language id string; only the exact value "049" selects German, and every other
        /// value, including null or an empty string, selects English. Each call creates fresh
        /// provider instances, so calling it again replaces the previous set.
        /// </summary>
        public static void SetLaguage(string languageid)
        {
            // The == operator on strings compares values and returns false for null instead of
            // throwing, so a missing id falls through to the English branch. The comparison is
            // exact, so "49" or " 049" also give English.
            if ("049" == languageid)
            {

                // In the German branch, each line installs a German provider as the static
                // CurrentProvider for one Telerik provider type, so grid, dock, pivot, map and
                // other controls of that type read their built-in labels from it.
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.Localization.RadGridLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanRadGridViewLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.DataFilterLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanDataFilterLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.GanttViewLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanGanttViewLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.PivotGridLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanPivotGridViewLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.Localization.RadDockLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanRadDockLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.PrintDialogsLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanPrintDialogsLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.RadMessageLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanRadMessageLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.RadPageViewLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanRadPageViewLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.Localization.RadMapLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanRadMapLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.Localization.PdfViewerLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanRadPDFViewerLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.Localization.RadVirtualGridLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanRadVirtualGridLocalizationProvider();
                // Besides the Telerik types, the program's own CustomLocalization providers are
                // switched here to the German classes whose constructors fill the
                // English-to-German dictionaries.
                CustomLocalization.infoCenterControlLocalizationProvider.CurrentProvider = new CustomLocalization.GermaninfoCenterControlLocalizationProvider();
                CustomLocalization.infoCenterControlBaseLocalizationProvider.CurrentProvider = new CustomLocalization.GermaninfoCenterControlBaseLocalizationProvider();
                // The rich text editor provider comes from the Telerik.WinForms.RichTextEditor
                // namespace and is set through its own CurrentProvider rather than through the
                // generic LocalizationProvider<T>.
                Telerik.WinForms.RichTextEditor.RichTextBoxLocalizationProvider.CurrentProvider = new GermanRadControlsLocalization.GermanRichTextBoxLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.ColorDialogLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanColorDialogLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.DataFilterLocalizationProvider>.CurrentProvider = new GermanRadControlsLocalization.GermanDataFilterLocalizationProvider();
                // The dashboard, template, settings menu, expression editor, progress form,
                // selection control and common-message providers are set from here on, so their
                // forms show German text only after this branch has run.
                CustomLocalization.SelectSavedDashboardFormLocalizationProvider.CurrentProvider = new CustomLocalization.GermanSelectSavedDashboardFormLocalizationProvider();
                CustomLocalization.Ic_TemplatesLocalizationProvider.CurrentProvider = new CustomLocalization.GermanIc_TemplatesLocalizationProvider();
                CustomLocalization.SaveDashboardFormLocalizationProvider.CurrentProvider = new CustomLocalization.GermanSaveDashboardFormLocalizationProvider();
                CustomLocalization.SettingsContextMenueLocalizationProvider.CurrentProvider = new CustomLocalization.GermanSettingsContextMenueLocalizationProvider();
                CustomLocalization.ExpressionEditorFormLocalizationProvider.CurrentProvider = new CustomLocalization.GermanExpressionEditorFormLocalizationProvider();
                CustomLocalization.ProgressFormLocalizationProvider.CurrentProvider = new CustomLocalization.GermanProgressFormLocalizationProvider();
                CustomLocalization.SelectionControlLocalizationProvider.CurrentProvider = new CustomLocalization.GermanSelectionControlLocalizationProvider();
                // The common provider covers shared messages such as export, loading and error
                // texts used across forms.
                CustomLocalization.CommonLocalizationProvider.CurrentProvider = new CustomLocalization.GermanCommonLocalizationProvider();

            }
            else
            {

                // In the English branch, the installed providers return the requested id itself
                // when the base Telerik lookup yields null or an empty string, so an unknown id
                // shows its own name rather than a blank.
                Telerik.WinForms.RichTextEditor.RichTextBoxLocalizationProvider.CurrentProvider = new EnglishRadControlsLocalization.EnglishRichTextBoxLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.ColorDialogLocalizationProvider>.CurrentProvider = new EnglishRadControlsLocalization.EnglishColorDialogLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.Localization.RadGridLocalizationProvider>.CurrentProvider = new EnglishRadControlsLocalization.EnglishRadGridLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.DataFilterLocalizationProvider>.CurrentProvider = new EnglishRadControlsLocalization.EnglishDataFilterLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.GanttViewLocalizationProvider>.CurrentProvider = new EnglishRadControlsLocalization.EnglishGanttViewLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.PivotGridLocalizationProvider>.CurrentProvider = new EnglishRadControlsLocalization.EnglishPivotGridViewLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.Localization.RadDockLocalizationProvider>.CurrentProvider = new EnglishRadControlsLocalization.EnglishRadDockLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.PrintDialogsLocalizationProvider>.CurrentProvider = new EnglishRadControlsLocalization.EnglishPrintDialogsLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.RadMessageLocalizationProvider>.CurrentProvider = new EnglishRadControlsLocalization.EnglishRadMessageLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.RadPageViewLocalizationProvider>.CurrentProvider = new EnglishRadControlsLocalization.EnglishRadPageViewLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.Localization.RadMapLocalizationProvider>.CurrentProvider = new EnglishRadControlsLocalization.EnglishRadMapLocalizationProvider();
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.Localization.PdfViewerLocalizationProvider>.CurrentProvider = new EnglishRadControlsLocalization.EnglishPdfViewerLocalizationProvider();
                // No CustomLocalization provider is assigned in this branch, so each keeps the
                // CurrentProvider it already had.
                Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.Localization.RadVirtualGridLocalizationProvider>.CurrentProvider = new EnglishRadControlsLocalization.EnglishRadVirtualGridLocalizationProvider();
              

                // English labels for Telerik controls
            }
        }
    }
}

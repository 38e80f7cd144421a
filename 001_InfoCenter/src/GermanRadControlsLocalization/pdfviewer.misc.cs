/*
 * Supplies German texts for the Telerik PDF viewer. The constructor fills dict with fixed texts
 * for the context menu, the navigator bar and the print preview. GetLocalizedString looks an id up
 * there first, then asks the base provider, and falls back to the id itself.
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

    public class GermanRadPDFViewerLocalizationProvider : PdfViewerLocalizationProvider
    {
        /// <summary>
        /// Maps the viewer's string ids to German texts; filled in the constructor and read by
        /// GetLocalizedString.
        /// </summary>
        protected Dictionary<string, string> dict;

        public GermanRadPDFViewerLocalizationProvider() : base()
        {
            this.dict = new Dictionary<string, string>();
            // An ampersand marks the next letter as the menu item's access key, so '&Kopieren'
            // shows as 'Kopieren' with K as its shortcut. The indexer assigns rather than adds, so
            // a key written twice keeps only its last text.
            this.dict["ContextMenuCopy"] = "&Kopieren";
            this.dict["ContextMenuDeselectAll"] = "Aus&wahl aufheben";
            this.dict["ContextMenuFind"] = "&Suchen";
            this.dict["ContextMenuHand"] = "&Hand-Werzkzeug";
            this.dict["ContextMenuNextPage"] = "&Nächste Seite";
            this.dict["ContextMenuPreviousPage"] = "&Vorherige Seite";
            this.dict["ContextMenuPrint"] = "&Drucken...";
            this.dict["ContextMenuSelectAll"] = "&Alles auswählen";
            this.dict["ContextMenuSelection"] = "&Auswahl-Werkzeug";
            this.dict["Find"] = "Suchen";
            this.dict["NavigatorCurrentPageTextBox"] = "Aktuelle Seite";
            this.dict["NavigatorDefaultStrip"] = "Standard Werkzeugleiste";
            this.dict["NavigatorFindNextButton"] = "Weiter";
            this.dict["NavigatorFindPreviousButton"] = "Zurück";
            this.dict["NavigatorFitToPageButton"] = "Ganze Seite anzeigen";
            this.dict["NavigatorFitToWidthButton"] = "auf Seitenbreite zoomen";
            this.dict["NavigatorHandToolButton"] = "Hand-Werkzeug";
            this.dict["NavigatorNextPageButton"] = "Nächste Seite";
            this.dict["NavigatorOpenButton"] = "Öffnen";
            this.dict["NavigatorPreviousPageButton"] = "Vorherige Seite";
            this.dict["NavigatorPrintButton"] = "Drucken";
            this.dict["NavigatorSearchTextBox"] = "Suchen";
            this.dict["NavigatorSelectToolButton"] = "Auswahl-Werkzeug";
            this.dict["NavigatorShowSignatureButton"] = "Unterschrift";
            this.dict["NavigatorTotalPagesLabel"] = "Anzahl Seiten";
            this.dict["NavigatorZoomDropDown"] = "Zoom";
            this.dict["NavigatorZoomInButton"] = "Vergrößern";
            this.dict["NavigatorZoomOutButton"] = "Verkleinern";
            this.dict["PageThumbnails"] = "Seitenminiaturen";
            this.dict["PrintPreviewButtonCancel"] = "Abbrechen";
            this.dict["PrintPreviewButtonPrint"] = "Drucken";
            this.dict["PrintPreviewButtonSettings"] = "Druckereigenschaften";
            this.dict["PrintPreviewButtonWatermark"] = "Wasserzeichen";
            this.dict["PrintPreviewFormTitle"] = "Druckvorschau";
            this.dict["PrintPreviewGroupBoxOrientation"] = "Orientierung";
            this.dict["PrintPreviewGroupBoxPreview"] = "Vorschau";
            this.dict["PrintPreviewGroupBoxSettings"] = "Einstellungen";
            // The placeholders are filled by the caller, e.g. page 3 of 10 gives 'Seite 3 von 10'.
            this.dict["PrintPreviewLabelCurrentPage"] = "Seite {0} von {1}";
            // F2 formats each size with two decimals, e.g. 21 and 29.7 give 21.00 and 29.70 in
            // front of each 'cm'.
            this.dict["PrintPreviewLabelPageSizeCm"] = "{0:F2}cm x {1:F2}cm";
            // The scale is inserted as given, e.g. 75 gives 'Maßstab: 75%'.
            this.dict["PrintPreviewLabelScale"] = "Maßstab: {0}%";
            this.dict["PrintPreviewRadioAuto"] = "Automatisch";
            this.dict["PrintPreviewRadioLandscape"] = "Querformat";
            this.dict["PrintPreviewRadioPortrait"] = "Hochformat";
            this.dict["RotateClockwiseButton"] = "Drehen im Uhrzeigersinn";
            this.dict["RotateCounterclockwiseButton"] = "Drehen gegen den Uhrzeigersinn";
            this.dict["SaveButton"] = "Speichern unter";
    }

        /// <summary>
        /// The German text for the id; otherwise the base text, or the id itself.
        /// </summary>
        public override string GetLocalizedString(string id)
        {
            // An id found in dict wins over the base provider. If neither yields text, the id is
            // returned as it is, e.g. an unknown id 'Foo' shows as 'Foo'.
            string str;
            if (!dict.TryGetValue(id, out str))
                str = base.GetLocalizedString(id);
            return string.IsNullOrEmpty(str) ? id : str;
        }
    }

    #endregion
}

/*
 * Gives German texts for the print preview, print settings and watermark dialogs. The constructor
 * fills a dictionary once, keyed by the ids the base provider uses. GetLocalizedString looks an id
 * up there first, then asks the base class, then falls back to the id itself. An id left out here
 * keeps the base text, so only the listed entries change.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls.UI;

namespace GermanRadControlsLocalization
{
   public class GermanPrintDialogsLocalizationProvider : PrintDialogsLocalizationProvider
   {
      /// <summary>
      /// The default string comparer makes keys case-sensitive, so an id must match a key exactly.
      /// The field is protected so a subclass can add or replace entries after this constructor
      /// runs.
      /// </summary>
      protected Dictionary<string, string> dict;

      public GermanPrintDialogsLocalizationProvider()
      {
         this.dict = new Dictionary<string, string>();
         // Entries are grouped by dialog through the key prefix. The indexer adds or replaces, so
         // a later assignment to the same key would overwrite the earlier one.
         this.dict["GridSettingsButtonWatermark"] = "Wasserzeichen...";
         this.dict["GridSettingsFitPageWidth"] = "Auf Seitenbreite einpassen";
         this.dict["GridSettingsLabelAlternatingRowColor"] = "Wechselnde Zeilenfarbe";
         this.dict["GridSettingsLabelBackground"] = "Hintergrund";
         this.dict["GridSettingsLabelBorderColor"] = "Rahmenfarbe";
         this.dict["GridSettingsLabelDateCells"] = "Schrift Datenzellen";
         // Trailing colons are stored as part of the text, so the dialog shows them exactly as
         // given here.
         this.dict["GridSettingsLabelFitMode"] = "Anpassen:";
         this.dict["GridSettingsLabelGroupCells"] = "Schrift Gruppen";
         this.dict["GridSettingsLabelHeaderCells"] = "Schrift Überschriften";
         this.dict["GridSettingsLabelPadding"] = "Ränder";
         this.dict["GridSettingsLabelPreview"] = "Vorschau";
         this.dict["GridSettingsLabelPrint"] = "Drucken";
         this.dict["GridSettingsLabelStyleSettings"] = "Einstellungen";
         this.dict["GridSettingsLabelSummaryCells"] = "Schrift Summen";
         this.dict["GridSettingsNoFit"] = "ohne";
         this.dict["GridSettingsNoFitCentered"] = "zentriert";
         this.dict["GridSettingsPrintGrouping"] = "Gruppierungen";
         this.dict["GridSettingsPrintHeader"] = "Kopf auf jeder Seite";
         this.dict["GridSettingsPrintHiddenColumns"] = "Ausgeblendete Spalten";
         this.dict["GridSettingsPrintHiddenRows"] = "Ausgeblendete Zeilen";
         this.dict["GridSettingsPrintSummaries"] = "Summen drucken";
         // Several ids share one German word, such as Drucken or Vorschau. Each key is looked up
         // on its own, so changing one leaves the others as they are.
         this.dict["PreviewDialogExit"] = "Exit";
         this.dict["PreviewDialogFile"] = "Datei";
         this.dict["PreviewDialogLayout"] = "Layout";
         this.dict["PreviewDialogNavigationStrip"] = "Navigation";
         this.dict["PreviewDialogNextPage"] = "Nächste Seite";
         this.dict["PreviewDialogPreviousPage"] = "Vorherige Seite";
         this.dict["PreviewDialogPrint"] = "Drucken";
         this.dict["PreviewDialogPrintSettings"] = "Druck-Einstellungen";
         this.dict["PreviewDialogTitle"] = "Vorschau";
         this.dict["PreviewDialogTools"] = "Werkzeuge";
         this.dict["PreviewDialogToolsStrip"] = "Werkzeuge";
         this.dict["PreviewDialogView"] = "Ansicht";
         this.dict["PreviewDialogWatermark"] = "Wasserzeichen";
         this.dict["PreviewDialogZoom"] = "Zoom";
         this.dict["PreviewDialogZoomIn"] = "Vergrößern";
         this.dict["PreviewDialogZoomOut"] = "Verkleinern";
         // The SettingDialog keys below cover the page setup dialog, with its buttons, margin
         // labels and orientation choices.
         this.dict["SettingDialogButtonCancel"] = "Abbrechen";
         this.dict["SettingDialogButtonCurrentDate"] = "Aktuelles Datum";
         this.dict["SettingDialogButtonCurrentTime"] = "Aktuelle Uhrzeit";
         this.dict["SettingDialogButtonLogo"] = "Logo";
         this.dict["SettingDialogButtonPageNumber"] = "Seitennummer";
         this.dict["SettingDialogButtonPreview"] = "Vorschau";
         this.dict["SettingDialogButtonPrint"] = "Drucken";
         this.dict["SettingDialogButtonTotalPages"] = "Anzahl Seiten";
         this.dict["SettingDialogButtonUserName"] = "Benutzername";
         this.dict["SettingDialogCheckboxReverse"] = "Gerade Seiten umgedreht";
         this.dict["SettingDialogLabelBottom"] = "Unten:";
         this.dict["SettingDialogLabelFooter"] = "Fuß";
         this.dict["SettingDialogLabelHeader"] = "Kopf";
         this.dict["SettingDialogLabelLeft"] = "Links:";
         this.dict["SettingDialogLabelMarginsMetric"] = "Ränder (cm)";
         this.dict["SettingDialogLabelOrientation"] = "Ausrichtung";
         this.dict["SettingDialogLabelPage"] = "Seite";
         this.dict["SettingDialogLabelPageSource"] = "Quelle";
         this.dict["SettingDialogLabelRight"] = "Rechts:";
         this.dict["SettingDialogLabelTop"] = "Oben:";
         this.dict["SettingDialogLabelType"] = "Typ";
         this.dict["SettingDialogPageFormat"] = "Format";
         this.dict["SettingDialogPageHeaderFooter"] = "Kopf/Fuß";
         this.dict["SettingDialogPagePaper"] = "Papier";
         this.dict["SettingDialogRadioLandscape"] = "Quer";
         this.dict["SettingDialogRadioPortrait"] = "Hoch";
         this.dict["SettingDialogTitle"] = "Druck-Einstellungen";
         // Watermark keys come last. Both Cancel buttons, here and at SettingDialogButtonCancel,
         // use the same word Abbrechen.
         this.dict["WatermarkDialogButtonCancel"] = "Abbrechen";
         this.dict["WatermarkDialogButtonOK"] = "OK";
         this.dict["WatermarkDialogButtonRemove"] = "Wasserzeichen entfernen";
         this.dict["WatermarkDialogCheckboxTiling"] = "Kacheln";
         this.dict["WatermarkDialogLabelColor"] = "Farbe:";
         this.dict["WatermarkDialogLabelFont"] = "Schriftart:";
         this.dict["WatermarkDialogLabelHOffset"] = "Abstand horizontal";
         this.dict["WatermarkDialogLabelLoadImage"] = "Bild verwenden:";
         this.dict["WatermarkDialogLabelOpacity"] = "Deckkraft:";
         this.dict["WatermarkDialogLabelPageRange"] = "Seitenbereich";
         // This value is a hint rather than a label: it shows a sample page list and is returned
         // as is, like any other entry.
         this.dict["WatermarkDialogLabelPagesDescription"] = "(z.B. 1,3,5-12)";
         this.dict["WatermarkDialogLabelPosition"] = "Position";
         this.dict["WatermarkDialogLabelPreview"] = "Vorschau";
         this.dict["WatermarkDialogLabelRotation"] = "Drehung";
         this.dict["WatermarkDialogLabelSize"] = "Größe:";
         this.dict["WatermarkDialogLabelText"] = "Text";
         this.dict["WatermarkDialogLabelVOffset"] = "Abstand vertikal";
         this.dict["WatermarkDialogRadioAll"] = "Alle";
         this.dict["WatermarkDialogRadioBehind"] = "hinten";
         this.dict["WatermarkDialogRadioInFront"] = "vorne";
         this.dict["WatermarkDialogRadioPages"] = "Seiten";
         this.dict["WatermarkDialogTabPicture"] = "Bild";
         this.dict["WatermarkDialogTabText"] = "Text";
         this.dict["WatermarkDialogTitle"] = "Wasserzeichen";
         this.dict["WatermarkDialogWatermarkText"] = "Wasserzeichentext";
         // Keeps the instance reachable until the dictionary is complete and has no other effect
         // on the result.
         GC.KeepAlive(this);

      }


      /// <summary>
      /// The German text for the id; otherwise the base text, or the id itself.
      /// </summary>
      public override string GetLocalizedString(string id)
      {
          // Worked case: "PreviewDialogZoomIn" hits the dictionary and returns Vergrößern. An
          // unlisted id goes to the base provider, and if that yields null or an empty string the
          // id itself is returned, so a missing text shows its id instead of a blank. A null id
          // makes TryGetValue throw ArgumentNullException before any fallback.
          string str;
          if (!dict.TryGetValue(id, out str))
              str = base.GetLocalizedString(id);
          return string.IsNullOrEmpty(str) ? id : str;
      }
   }
}

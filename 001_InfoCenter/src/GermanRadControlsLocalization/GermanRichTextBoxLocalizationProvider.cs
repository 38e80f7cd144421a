/*
 * Swaps the rich text editor's English dialog, context-menu and ribbon texts for German ones. The
 * constructor fills a lookup table once, and the GetLocalizedString override checks it before the
 * base provider. Ids without an entry keep the base provider's text.
 */
using System.Collections.Generic;
using Telerik.WinForms.RichTextEditor;

namespace GermanRadControlsLocalization
{
    /// <summary>
    /// German texts of the rich text editor's dialogs and ribbon, keyed by the editor's string ids.
    /// An id without an entry gets the base (English) text.
    /// </summary>
    public class GermanRichTextBoxLocalizationProvider : RichTextBoxLocalizationProvider
    {
        /// <summary>
        /// The table from the editor's string id to its German text. It is protected, so a derived
        /// provider can extend or overwrite it.
        /// </summary>
        protected Dictionary<string, string> dict;

        public GermanRichTextBoxLocalizationProvider()
            : base()
        {
            // Indexer assignments overwrite, so a repeated key keeps its last text. Keys must
            // match the editor's ids exactly, or the entry is never used.
            this.dict = new Dictionary<string, string>();
            this.dict["Documents_FindReplaceDialog_Header"] = "Suchen und Ersetzen";
            this.dict["Documents_FindReplaceDialog_FindNext"] = "Weitersuchen";
            this.dict["Documents_FindReplaceDialog_Replace"] = "Ersetzen";
            this.dict["Documents_FindReplaceDialog_ReplaceAll"] = "Alle ersetzen";
            this.dict["Documents_FindReplaceDialog_FindWhat"] = "Suchen nach:";
            this.dict["Documents_FindReplaceDialog_ReplaceWith"] = "Ersetzen durch:";
            this.dict["Documents_FindReplaceDialog_Cancel"] = "Abbrechen";
            this.dict["Documents_InsertHyperlinkDialog_Header"] = "Hyperlink einfügen";
            // "OK" is kept as it is, unlike the grid provider's "Bestätigen".
            this.dict["Documents_InsertHyperlinkDialog_OK"] = "OK";
            this.dict["Documents_InsertHyperlinkDialog_Cancel"] = "Abbrechen";
            this.dict["Documents_InsertTableDialog_Header"] = "Tabelle einfügen";
            this.dict["Documents_InsertTableDialog_NumberOfColumns"] = "Anzahl Spalten:";
            this.dict["Documents_InsertTableDialog_NumberOfRows"] = "Anzahl Zeilen:";
            this.dict["Documents_InsertTableDialog_OK"] = "OK";
            this.dict["Documents_InsertTableDialog_Cancel"] = "Abbrechen";
            this.dict["Documents_FontPropertiesDialog_Header"] = "Schriftart";
            this.dict["Documents_ParagraphPropertiesDialog_Header"] = "Absatz";
            this.dict["Documents_SpellCheckingDialog_Header"] = "Rechtschreibprüfung";
            this.dict["Documents_TablePropertiesDialog_Header"] = "Tabelleneigenschaften";
            this.dict["Documents_SectionColumnsDialog_Header"] = "Spalten";
            this.dict["Documents_StyleFormattingPropertiesDialog_Header"] = "Formatvorlage";
            this.dict["Documents_ContextMenu_Copy"] = "Kopieren";
            this.dict["Documents_ContextMenu_Cut"] = "Ausschneiden";
            this.dict["Documents_ContextMenu_Paste"] = "Einfügen";
            // Context-menu entries that open a dialog end in "...", the plain clipboard commands
            // do not.
            this.dict["Documents_ContextMenu_Hyperlink"] = "Hyperlink...";
            this.dict["Documents_ContextMenu_Paragraph"] = "Absatz...";
            this.dict["Documents_ContextMenu_Font"] = "Schriftart...";
            // The ribbon keys cover the tab names first, then the group names from Clipboard
            // onward.
            this.dict["Documents_RadRichTextBoxRibbonUI_Home"] = "Start";
            this.dict["Documents_RadRichTextBoxRibbonUI_Insert"] = "Einfügen";
            this.dict["Documents_RadRichTextBoxRibbonUI_PageLayout"] = "Seitenlayout";
            this.dict["Documents_RadRichTextBoxRibbonUI_References"] = "Verweise";
            this.dict["Documents_RadRichTextBoxRibbonUI_Mailings"] = "Sendungen";
            this.dict["Documents_RadRichTextBoxRibbonUI_Review"] = "Überprüfen";
            this.dict["Documents_RadRichTextBoxRibbonUI_View"] = "Ansicht";
            this.dict["Documents_RadRichTextBoxRibbonUI_Clipboard"] = "Zwischenablage";
            this.dict["Documents_RadRichTextBoxRibbonUI_Font"] = "Schriftart";
            this.dict["Documents_RadRichTextBoxRibbonUI_Paragraph"] = "Absatz";
            this.dict["Documents_RadRichTextBoxRibbonUI_Styles"] = "Formatvorlagen";
            this.dict["Documents_RadRichTextBoxRibbonUI_Editing"] = "Bearbeiten";
        }

        /// <summary>
        /// Returns the German text for a listed id, for example "Documents_ContextMenu_Copy" gives
        /// "Kopieren"; anything else goes to the base provider.
        /// </summary>
        public override string GetLocalizedString(string id)
        {
            string text;
            // The null check keeps TryGetValue from throwing ArgumentNullException; a null id is
            // passed to the base provider instead.
            if (id != null && this.dict.TryGetValue(id, out text))
                return text;
            return base.GetLocalizedString(id);
        }

    }
}

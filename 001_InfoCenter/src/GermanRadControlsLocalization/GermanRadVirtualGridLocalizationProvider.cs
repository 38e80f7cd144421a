/*
 * Supplies German display texts for the Telerik virtual grid's localization ids. The constructor
 * fills one string-to-string table once. GetLocalizedString checks that table first and uses the
 * base provider only for ids the table lacks. If the result is still null or empty, the id itself
 * is returned, so a lookup never yields an empty text. Entries can be added or replaced per id
 * without touching the base provider's texts.
 */
using Telerik.WinControls.UI.Localization;

namespace GermanRadControlsLocalization
{
    /// <summary>
    /// Inherits every text it does not override, so only ids present in the table change what the
    /// grid shows; all other ids keep whatever the base provider returns.
    /// </summary>
    public class GermanRadVirtualGridLocalizationProvider : RadVirtualGridLocalizationProvider
    {
        /// <summary>
        /// Maps a localization id to its German text. It uses the default string comparer, so keys
        /// match only with exact, case-sensitive spelling: "filteroperatorislike" would miss the
        /// "FilterOperatorIsLike" entry and fall through to the base provider. It is protected, so
        /// a derived provider can add or replace entries after this constructor has run.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, string> dict;

        /// <summary>
        /// The base constructor runs first, then the table is built; the table is complete once
        /// construction returns and is not changed again by this class.
        /// </summary>
        public GermanRadVirtualGridLocalizationProvider()
            : base()
        {
            // Entries are written through the indexer rather than Add, so an id assigned twice
            // keeps the last value instead of throwing an ArgumentException.
            this.dict = new System.Collections.Generic.Dictionary<string, string>();
            // This run of entries holds ids in Telerik's identifier style (no spaces); each key
            // must equal the id the grid requests, or the entry is never used.
            this.dict["FilterFunctionsBetween"] = "Zwischen...";
            this.dict["FilterFunctionContains"] = "Enthält...";
            this.dict["FilterFunctionDoesNotContain"] = "Enthält nicht...";
            this.dict["FilterFunctionEndsWith"] = "Endet mit...";
            this.dict["FilterFunctionEqualTo"] = "Ist gleich...";
            this.dict["FilterFunctionGreaterThan"] = "Größer als...";
            this.dict["FilterFunctionGreaterThanOrEqualTo"] = "Größer oder gleich...";
            this.dict["FilterFunctionIsEmpty"] = "Ist leer...";
            this.dict["FilterFunctionIsNull"] = "Ist null...";
            this.dict["FilterFunctionLessThan"] = "Kleiner als...";
            this.dict["FilterFunctionLessThanOrEqualTo"] = "Kleiner oder gleich...";
            this.dict["FilterFunctionNoFilter"] = "Kein Filter";
            this.dict["FilterFunctionNotBetween"] = "Nicht zwischen...";
            this.dict["FilterFunctionNotEqualTo"] = "Ist nicht gleich...";
            this.dict["FilterFunctionNotIsEmpty"] = "Ist nicht leer...";
            this.dict["FilterFunctionNotIsNull"] = "Ist nicht null...";
            this.dict["FilterFunctionStartsWith"] = "Beginnt mit...";
            this.dict["FilterFunctionsCustom"] = "Benutzerdefinierter Filter";
            this.dict["FilterOperatorBetween"] = "Zwischen";
            this.dict["FilterOperatorContains"] = "Enthält";
            this.dict["FilterOperatorDoesNotContain"] = "Enthält nicht";
            this.dict["FilterOperatorEndsWith"] = "Endet mit";
            this.dict["FilterOperatorEqualTo"] = "Ist gleich";
            this.dict["FilterOperatorGreaterThan"] = "Größer als";
            this.dict["FilterOperatorGreaterThanOrEqualTo"] = "Größer oder gleich";
            this.dict["FilterOperatorIsEmpty"] = "Ist leer";
            this.dict["FilterOperatorIsNull"] = "Ist null";
            this.dict["FilterOperatorLessThan"] = "Kleiner";
            this.dict["FilterOperatorLessThanOrEqualTo"] = "Kleiner oder gleich";
            this.dict["FilterOperatorNoFilter"] = "Kein Filter";
            this.dict["FilterOperatorNotBetween"] = "Nicht zwischen";
            this.dict["FilterOperatorNotEqualTo"] = "Ist nicht gleich";
            this.dict["FilterOperatorNotIsEmpty"] = "Ist nicht leer";
            this.dict["FilterOperatorNotIsNull"] = "Ist nicht null";
            this.dict["FilterOperatorStartsWith"] = "Beginnt mit";
            this.dict["FilterOperatorIsLike"] = "Ist ähnlich";
            this.dict["FilterOperatorNotIsLike"] = "Ist nicht ähnlich";
            this.dict["FilterOperatorIsContainedIn"] = "Ist enthalten in";
            this.dict["FilterOperatorNotIsContainedIn"] = "Ist nicht enthalten in";
            this.dict["FilterOperatorCustom"] = "Benuzterdefiniert";
            this.dict["CustomFilterMenuItem"] = "Benutzerdefinierter Filter";
            // The {0} is composite-format syntax; if a caller formats this caption with an
            // argument, the argument lands in the brackets, so a changed translation has to keep
            // the {0} for the value to appear.
            this.dict["CustomFilterDialogCaption"] = "Benutzerdefinierter Filter [{0}]";
            this.dict["CustomFilterDialogLabel"] = "Zeilen anzeigen:";
            this.dict["CustomFilterDialogRbAnd"] = "Und";
            this.dict["CustomFilterDialogRbOr"] = "Oder";
            this.dict["CustomFilterDialogBtnOk"] = "Bestätigen";
            this.dict["CustomFilterDialogBtnCancel"] = "Abbrechen";
            this.dict["CustomFilterDialogCheckBoxNot"] = "Nicht";
            this.dict["CustomFilterDialogTrue"] = "Wahr";
            this.dict["CustomFilterDialogFalse"] = "Falsch";
            this.dict["FilterMenuAvailableFilters"] = "Verfügbare Filter";
            this.dict["FilterMenuSearchBoxText"] = "Suchen...";
            this.dict["FilterMenuClearFilters"] = "Filter löschen";
            this.dict["FilterMenuButtonOK"] = "Bestätigen";
            this.dict["FilterMenuButtonCancel"] = "Abbrechen";
            this.dict["FilterMenuSelectionAll"] = "Alle";
            this.dict["FilterMenuSelectionAllSearched"] = "Alle Suchergebnisse";
            this.dict["FilterMenuSelectionNull"] = "Null";
            this.dict["FilterMenuSelectionNotNull"] = "Nicht Null";
            // Unlike the identifier-style ids around it, this key is a full English phrase. The
            // lookup needs the exact text, including the trailing colon and capitalisation.
            this.dict["Filter by specific dates:"] = "Filter nach speziellen Daten:";
            this.dict["FilterFunctionToday"] = "Heute";
            this.dict["FilterFunctionYesterday"] = "Gestern";
            this.dict["FilterFunctionDuringLast7days"] = "Während der letzten 7 Tage";
            this.dict["FilterLogicalOperatorAnd"] = "UND";
            this.dict["FilterLogicalOperatorOr"] = "ODER";
            this.dict["FilterCompositeNotOperator"] = "NICHT";
            this.dict["DeleteRowMenuItem"] = "Zeile löschen";
            this.dict["SortAscendingMenuItem"] = "Sortieren in aufsteigender Reihenfolge";
            this.dict["SortDescendingMenuItem"] = "Sortieren in absteigender Reihenfolge";
            this.dict["ClearSortingMenuItem"] = "Sortierung entfernen";
            this.dict["ConditionalFormattingMenuItem"] = "Bedingte Formatierung";
            this.dict["GroupByThisColumnMenuItem"] = "Nach dieser Spalte gruppieren";
            this.dict["UngroupThisColumn"] = "Gruppierung entfernen";
            this.dict["ColumnChooserMenuItem"] = "Spalte einblenden";
            this.dict["HideMenuItem"] = "Spalte ausblenden";
            this.dict["HideGroupMenuItem"] = "Gruppe ausblenden";
            this.dict["UnpinMenuItem"] = "Fixierung aufheben";
            this.dict["UnpinRowMenuItem"] = "Fixierung der Zeile aufheben";
            this.dict["PinMenuItem"] = "Spalte fixieren";
            this.dict["PinAtLeftMenuItem"] = "Spalte links fixieren";
            this.dict["PinAtRightMenuItem"] = "Spalte rechts fixieren";
            this.dict["PinAtBottomMenuItem"] = "Spalte unten fixieren";
            this.dict["PinAtTopMenuItem"] = "Spalte oben fixieren";
            this.dict["UnpinColumnMenuItem"] = "Fixierung aufheben";
            this.dict["BestFitMenuItem"] = "Optimale Spaltenbreite";
            this.dict["PasteMenuItem"] = "Einfügen";
            this.dict["EditMenuItem"] = "Bearbeiten";
            this.dict["ClearValueMenuItem"] = "Wert löschen";
            this.dict["CopyMenuItem"] = "Kopieren";
            this.dict["CutMenuItem"] = "Ausschneiden";
            // Shown as one sentence with its final period. Translations here are plain literals
            // with no placeholders, so they appear exactly as written.
            this.dict["AddNewRowString"] = "Klicken Sie hier, um eine neue Zeile einzufügen.";
            this.dict["ConditionalFormattingSortAlphabetically"] = "Sortiere Spalten";
            this.dict["ConditionalFormattingCaption"] = "Editor für die bedingte Formatierung";
            this.dict["ConditionalFormattingLblColumn"] = "Formatiere nur Zellen mit";
            this.dict["ConditionalFormattingLblName"] = "Regelname:";
            this.dict["ConditionalFormattingLblType"] = "Zellenwert:";
            this.dict["ConditionalFormattingLblValue1"] = "Wert1:";
            this.dict["ConditionalFormattingLblValue2"] = "Wert2:";
            this.dict["ConditionalFormattingGrpConditions"] = "Regeln";
            this.dict["ConditionalFormattingGrpProperties"] = "Eigenschaften der Regel";
            this.dict["ConditionalFormattingChkApplyToRow"] = "Regel auf ganze Zeile anwenden";
            this.dict["ConditionalFormattingChkApplyOnSelectedRows"] = "Regel auf ausgewählte Zeilen anweden";
            this.dict["ConditionalFormattingBtnAdd"] = "Neue Regel";
            this.dict["ConditionalFormattingBtnRemove"] = "Entferne Regel";
            this.dict["ConditionalFormattingBtnOK"] = "Bestätigen";
            this.dict["ConditionalFormattingBtnCancel"] = "Abbrechen";
            this.dict["ConditionalFormattingBtnApply"] = "Anwenden";
            // From here to the condition list, keys are English phrases, some with bracketed
            // tokens such as [Value1]. The brackets are part of the key text and must match
            // character for character. In the German values the tokens are written as [Wert1] and
            // [Wert2].
            this.dict["Rule applies on:"] = "Regel anwenden auf:";
            this.dict["Condition"] = "Bedingung";
            this.dict["Expression"] = "Ausdruck";
            this.dict["[Choose one]"] = "[Wähle aus]";
            this.dict["equals to [Value1]"] = "Ist gleich [Wert1]";
            this.dict["is not equal to [Value1]"] = "Ist nicht gleich [Wert1]";
            this.dict["starts with [Value1]"] = "Beginnt mit [Wert1]";
            this.dict["ends with [Value1]"] = "Endet mit [Wert1]";
            this.dict["contains [Value1]"] = "Enthält [Wert1]";
            this.dict["does not contain [Value1]"] = "Enthält nicht [Wert1]";
            this.dict["is greater than [Value1]"] = "Ist größer als [Wert1]";
            this.dict["is greater than or equal [Value1]"] = "Ist größer oder gleich [Wert1]";
            this.dict["is less than [Value1]"] = "Ist kleiner [Wert1]";
            this.dict["is less than or equal to [Value1]"] = "Ist kleiner oder gleich [Wert1]";
            this.dict["is between [Value1] and [Value2]"] = "Ist zwischen [Wert1] und [Wert2]";
            this.dict["is not between [Value1] and [Value1]"] = "Ist nicht zwischen [Wert1] und [Wert2]";
            this.dict["ConditionalFormattingLblFormat"] = "Formatierung";
            this.dict["ConditionalFormattingBtnExpression"] = "Ausdruck";
            this.dict["ConditionalFormattingTextBoxExpression"] = "Ausdruck";
            // The texts for the conditional-formatting property grid come in two groups: short
            // labels here and longer descriptions further down whose ids end in "Description".
            // Each label and its description are looked up under separate ids.
            this.dict["ConditionalFormattingPropertyGridCaseSensitive"] = "Groß-/Kleinschreibung";
            this.dict["ConditionalFormattingPropertyGridCellBackColor"] = "Zelle Hintergrundfarbe";
            this.dict["ConditionalFormattingPropertyGridCellForeColor"] = "Zelle Vordergrundfarbe";
            this.dict["ConditionalFormattingPropertyGridEnabled"] = "Eingeschaltet";
            this.dict["ConditionalFormattingPropertyGridRowBackColor"] = "Zeile Hintergrundfarbe";
            this.dict["ConditionalFormattingPropertyGridRowForeColor"] = "Zeile Vordergrundfarbe";
            this.dict["ConditionalFormattingPropertyGridRowTextAlignment"] = "Zeile Textausrichtung";
            this.dict["ConditionalFormattingPropertyGridTextAlignment"] = "Textausrictung";
            this.dict["ColumnChooserFormCaption"] = "Spaltenauswahl";
            // The \n escapes put real line breaks into the message, so it is displayed over three
            // lines wherever the text is rendered with line breaks honoured.
            this.dict["ColumnChooserFormMessage"] = "Um eine Spalte auszublenden,\nverschieben Sie diese von der Tabelle\nin dieses Fenster";
            this.dict["GroupingPanelDefaultMessage"] = "Ziehen Sie eine Spalte hierhin, um nach dieser Spalte zu gruppieren";
            this.dict["GroupingPanelHeader"] = "Gruppieren nach:";
            this.dict["NoDataText"] = "Noch keine Daten abgerufen";
            this.dict["CompositeFilterFormErrorCaption"] = "Filter Fehler";
            this.dict["CompositeFilterFormInvalidFilter"] = "Der Filter ist ungültig.";
            this.dict["ExpressionMenuItem"] = "Ausdruck";
            this.dict["ExpressionFormTitle"] = "Ausdrucks-Generator";
            this.dict["ExpressionFormFunctions"] = "Funktionen";
            this.dict["ExpressionFormFunctionsText"] = "Textfunktionen";
            this.dict["ExpressionFormFunctionsAggregate"] = "Aggregationsfunktionen";
            this.dict["ExpressionFormFunctionsDateTime"] = "Datum- und Zeitfunktionen";
            this.dict["ExpressionFormFunctionsLogical"] = "Logische Funktionen";
            this.dict["ExpressionFormFunctionsMath"] = "Mathematische Funktionen";
            this.dict["ExpressionFormFunctionsOther"] = "Sonstige Funktionen";
            this.dict["ExpressionFormOperators"] = "Operatoren";
            this.dict["ExpressionFormConstants"] = "Konstanten";
            this.dict["ExpressionFormFields"] = "Tabellenspalten";
            this.dict["ExpressionFormDescription"] = "Beschreibung";
            this.dict["ExpressionFormResultPreview"] = "Ergebnis Vorschau";
            this.dict["ExpressionFormTooltipPlus"] = "addieren";
            this.dict["ExpressionFormTooltipMinus"] = "subtrahieren";
            this.dict["ExpressionFormTooltipMultiply"] = "multiplizieren";
            this.dict["ExpressionFormTooltipDivide"] = "dividieren";
            this.dict["ExpressionFormTooltipModulo"] = "modulo";
            this.dict["ExpressionFormTooltipEqual"] = "Gleich";
            this.dict["ExpressionFormTooltipNotEqual"] = "Ungleich";
            this.dict["ExpressionFormTooltipLess"] = "Kleiner";
            this.dict["ExpressionFormTooltipLessOrEqual"] = "Kleiner oder gleich";
            this.dict["ExpressionFormTooltipGreaterOrEqual"] = "Größer oder gleich";
            this.dict["ExpressionFormTooltipGreater"] = "Größer";
            // The escaped quotes embed literal quotation marks, so the tooltip reads Logisches
            // "UND" with the operator word in quotes.
            this.dict["ExpressionFormTooltipAnd"] = "Logisches \"UND\"";
            this.dict["ExpressionFormTooltipOr"] = "Logisches \"ODER\"";
            this.dict["ExpressionFormTooltipNot"] = "Logisches \"NICHT\"";
            this.dict["ExpressionFormAndButton"] = "Und";
            this.dict["ExpressionFormOrButton"] = "Oder";
            this.dict["ExpressionFormNotButton"] = "Nicht";
            this.dict["ExpressionFormOKButton"] = "Bestätigen";
            this.dict["ExpressionFormCancelButton"] = "Abbrechen";
            this.dict["ConditionalFormattingItem"] = "Bedingung";
            // These description values are full sentences; two of them keep English fragments
            // ("case-sensitive", "can be evaluated and applied") inside the German text, and they
            // are shown as written.
            this.dict["ConditionalFormattingPropertyGridTextAlignmentDescription"] = "Ausrichtung die für die Zellenwerte verwendet werden soll.";
            this.dict["ConditionalFormattingPropertyGridRowTextAlignmentDescription"] = "Ausrichtung die für die Zellenwerte bei 'auf ganze Zeile anwenden' verwendet werden soll.";
            this.dict["ConditionalFormattingPropertyGridCaseSensitiveDescription"] = "Gibt an, ob Vergleiche zwischen Texten case-sensitive erfolgen sollen.";
            this.dict["ConditionalFormattingPropertyGridEnabledDescription"] = "Gibt an, ob die Bedingung aktiviert ist (can be evaluated and applied).";
            this.dict["ConditionalFormattingPropertyGridRowForeColorDescription"] = "Geben Sie die Vordergrundfarbe an, die für die gesamte Zeile verwendet werden soll.";
            this.dict["ConditionalFormattingPropertyGridRowBackColorDescription"] = "Geben Sie die Hintergrundfarbe an, die für die gesamte Zeile verwendet werden soll.";
            this.dict["ConditionalFormattingPropertyGridCellForeColorDescription"] = "Geben Sie die Vordergrundfarbe an, die für die einzelne Zelle verwendet werden soll.";
            this.dict["ConditionalFormattingPropertyGridCellBackColorDescription"] = "Geben Sie die Hintergrundfarbe an, die für die einzelne Zelle verwendet werden soll.";
            // From here on the keys are ids with no counterpart shown in the grid's own identifier
            // pattern. Like every other entry, they are only used when the grid asks for that
            // exact id.
            this.dict["InvalidParameters"] = "Ungültiger Parameter";
            this.dict["OptimumColumnWidthAll"] = "Optimale Spaltenbreite (alle)";
            this.dict["RemoveFilterAll"] = "Filter löschen (alle)";

            // Each key here maps to an identical value. The table entry still matters: a
            // dictionary hit returns before base.GetLocalizedString is called. So for "Summe" the
            // result is always "Summe", whatever the base provider would return for that id.
            // Without these entries, a non-empty base text would replace them.
            this.dict["keine"] = "keine";
            this.dict["Anzahl"] = "Anzahl";
            this.dict["Durchschnitt"] = "Durchschnitt";
            this.dict["Erster"] = "Erster";
            this.dict["Letzter"] = "Letzter";
            this.dict["Maximum"] = "Maximum";
            this.dict["Minimum"] = "Minimum";
            this.dict["Standardabweichung"] = "Standardabweichung";
            this.dict["Summe"] = "Summe";

            // These two texts are separate ids, so the paging panel's label and its "von"
            // connector can be changed independently.
            this.dict["PagingPanelPagesLabel"] = "Seite";
            this.dict["PagingPanelOfPagesLabel"] = "von";
            // The last entry in the table; adding an id anywhere in the constructor is enough for
            // GetLocalizedString to return it.
            this.dict["ColumnChooserFilterTextBoxNullText"] = "Filter";
        }

        /// <summary>
        /// The German text for the id; otherwise the base text, or the id itself.
        /// </summary>
        public override string GetLocalizedString(string id)
        {
            // Assigned by TryGetValue on both paths: the table value on a hit, null on a miss
            // before the base call replaces it.
            string str;
            // Table first, base second. For "FilterOperatorLessThan" the hit yields "Kleiner" and
            // the base provider is never asked. For an id not in the table, str is set to the base
            // provider's text. A null id makes TryGetValue throw ArgumentNullException, so the
            // base provider is not reached in that case.
            if (!dict.TryGetValue(id, out str))
                str = base.GetLocalizedString(id);
            // Null and empty are treated alike: if the base provider returns "" for an unknown id
            // such as "SomeId", the caller gets "SomeId" back. Table entries are all non-empty, so
            // this fallback only affects ids resolved by the base provider.
            return string.IsNullOrEmpty(str) ? id : str;
        }
    }
}

/*
 * Swaps the grid's built-in English texts for German ones. The constructor fills a lookup table
 * once, after the base provider is built, and every GetLocalizedString call checks that table
 * first. Only ids the table lacks reach the base provider, so the shown German texts can be
 * changed without touching the grid.
 */
using System.Collections.Generic;
using Telerik.WinControls.UI.Localization;

namespace GermanRadControlsLocalization
{
    /// <summary>
    /// German texts of RadGridView's menus, filter, grouping, paging and column chooser, keyed by the
    /// grid's string ids. An id without an entry gets the base (English) text.
    /// </summary>
    public class GermanRadGridViewLocalizationProvider : RadGridLocalizationProvider
    {
        /// <summary>
        /// The table from the grid's string id to its German text. It is protected, so a derived
        /// provider can add or overwrite entries after this constructor has run.
        /// </summary>
        protected Dictionary<string, string> dict;

        public GermanRadGridViewLocalizationProvider()
            : base()
        {
            // The indexer assignments below overwrite rather than add, so a key written twice
            // keeps its last text and never throws. Keys must match the grid's ids exactly and are
            // case-sensitive; an entry with a misspelled key is simply never looked up, and the
            // English text stays in place.
            this.dict = new Dictionary<string, string>();
            // FilterFunction and FilterOperator keys come in pairs for the same comparison. The
            // function texts end in "...", the operator texts do not, so changing one wording
            // usually means changing its partner too.
            this.dict["FilterFunctionBetween"] = "Zwischen...";
            this.dict["FilterFunctionContains"] = "Enthält...";
            this.dict["FilterFunctionDoesNotContain"] = "Enthält nicht...";
            this.dict["FilterFunctionEndsWith"] = "Endet mit...";
            this.dict["FilterFunctionEqualTo"] = "Ist gleich...";
            this.dict["FilterFunctionGreaterThan"] = "Größer als...";
            this.dict["FilterFunctionGreaterThanOrEqualTo"] = "Größer oder gleich...";
            this.dict["FilterFunctionIsEmpty"] = "Ist leer";
            this.dict["FilterFunctionIsNull"] = "Ist null";
            this.dict["FilterFunctionLessThan"] = "Kleiner als...";
            this.dict["FilterFunctionLessThanOrEqualTo"] = "Kleiner oder gleich...";
            this.dict["FilterFunctionNoFilter"] = "Kein Filter";
            this.dict["FilterFunctionNotBetween"] = "Nicht zwischen...";
            this.dict["FilterFunctionNotEqualTo"] = "Ist nicht gleich...";
            this.dict["FilterFunctionNotIsEmpty"] = "Ist nicht leer";
            this.dict["FilterFunctionNotIsNull"] = "Ist nicht null";
            this.dict["FilterFunctionStartsWith"] = "Beginnt mit...";
            this.dict["FilterFunctionCustom"] = "Benutzerdefinierter Filter";
            this.dict["FilterOperatorBetween"] = "Zwischen";
            this.dict["FilterOperatorContains"] = "Enthält";
            this.dict["FilterOperatorDoesNotContain"] = "Enthält nicht";
            this.dict["FilterOperatorEndsWith"] = "Endet mit";
            this.dict["FilterOperatorEqualTo"] = "Ist gleich";
            this.dict["FilterOperatorGreaterThan"] = "Größer als";
            this.dict["FilterOperatorGreaterThanOrEqualTo"] = "Größer oder gleich";
            this.dict["FilterOperatorIsEmpty"] = "Ist leer";
            this.dict["FilterOperatorIsNull"] = "Ist null";
            this.dict["FilterOperatorLessThan"] = "Kleiner als";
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
            this.dict["FilterOperatorCustom"] = "Benutzerdefiniert";
            this.dict["CustomFilterMenuItem"] = "Benutzerdefinierter Filter";
            // This text is a composite format string. The {0} placeholder must stay so the
            // inserted value still appears, and an extra placeholder such as {1} could make
            // formatting throw.
            this.dict["CustomFilterDialogCaption"] = "Benutzerdefinierter Filter [{0}]";
            this.dict["CustomFilterDialogLabel"] = "Zeilen anzeigen:";
            this.dict["CustomFilterDialogRbAnd"] = "Und";
            this.dict["CustomFilterDialogRbOr"] = "Oder";
            // OK buttons read "Bestätigen" here, in FilterMenuButtonOK and in
            // ExpressionFormOKButton, while the rich text provider keeps "OK". Change them
            // together to keep the grid consistent.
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
            this.dict["FilterFunctionToday"] = "Heute";
            this.dict["FilterFunctionYesterday"] = "Gestern";
            this.dict["FilterFunctionDuringLast7days"] = "Während der letzten 7 Tage";
            // The logical operators are written in capitals, unlike the filter operator texts
            // above.
            this.dict["FilterLogicalOperatorAnd"] = "UND";
            this.dict["FilterLogicalOperatorOr"] = "ODER";
            this.dict["FilterCompositeNotOperator"] = "NICHT";
            this.dict["DeleteRowMenuItem"] = "Zeile löschen";
            this.dict["SortAscendingMenuItem"] = "Aufsteigend sortieren";
            this.dict["SortDescendingMenuItem"] = "Absteigend sortieren";
            this.dict["ClearSortingMenuItem"] = "Sortierung entfernen";
            this.dict["ConditionalFormattingMenuItem"] = "Bedingte Formatierung";
            this.dict["GroupByThisColumnMenuItem"] = "Nach dieser Spalte gruppieren";
            this.dict["UngroupThisColumn"] = "Gruppierung entfernen";
            this.dict["ColumnChooserMenuItem"] = "Spaltenauswahl";
            this.dict["HideMenuItem"] = "Spalte ausblenden";
            this.dict["HideGroupMenuItem"] = "Gruppe ausblenden";
            this.dict["UnpinMenuItem"] = "Fixierung aufheben";
            this.dict["UnpinRowMenuItem"] = "Fixierung der Zeile aufheben";
            this.dict["PinMenuItem"] = "Fixieren";
            this.dict["PinAtLeftMenuItem"] = "Links fixieren";
            this.dict["PinAtRightMenuItem"] = "Rechts fixieren";
            this.dict["PinAtBottomMenuItem"] = "Unten fixieren";
            this.dict["PinAtTopMenuItem"] = "Oben fixieren";
            // UnpinMenuItem and UnpinColumnMenuItem share the same German text.
            this.dict["UnpinColumnMenuItem"] = "Fixierung aufheben";
            this.dict["BestFitMenuItem"] = "Optimale Spaltenbreite";
            this.dict["PasteMenuItem"] = "Einfügen";
            this.dict["EditMenuItem"] = "Bearbeiten";
            this.dict["ClearValueMenuItem"] = "Wert löschen";
            this.dict["CopyMenuItem"] = "Kopieren";
            this.dict["CutMenuItem"] = "Ausschneiden";
            this.dict["AddNewRowString"] = "Klicken Sie hier, um eine neue Zeile einzufügen.";
            this.dict["ColumnChooserFormCaption"] = "Spaltenauswahl";
            // The embedded \n characters split the message over three lines; removing them leaves
            // one long line.
            this.dict["ColumnChooserFormMessage"] = "Um eine Spalte auszublenden,\nverschieben Sie diese von der Tabelle\nin dieses Fenster";
            this.dict["ColumnChooserFilterTextBoxNullText"] = "Filter";
            this.dict["GroupingPanelDefaultMessage"] = "Ziehen Sie eine Spalte hierhin, um nach dieser Spalte zu gruppieren";
            this.dict["GroupingPanelHeader"] = "Gruppieren nach:";
            this.dict["PagingPanelPagesLabel"] = "Seite";
            // SearchRowResultsOfLabel uses the same "von" as this label.
            this.dict["PagingPanelOfPagesLabel"] = "von";
            this.dict["NoDataText"] = "Keine Daten vorhanden";
            this.dict["SearchRowChooseColumns"] = "Suchspalten";
            this.dict["SearchRowSearchFromCurrentPosition"] = "Ab aktueller Position suchen";
            this.dict["SearchRowMenuItemMasterTemplate"] = "Haupttabelle";
            this.dict["SearchRowMenuItemChildTemplates"] = "Untertabellen";
            this.dict["SearchRowMenuItemAllColumns"] = "Alle";
            this.dict["SearchRowTextBoxNullText"] = "Suchbegriff eingeben";
            this.dict["SearchRowResultsOfLabel"] = "von";
            this.dict["SearchRowMatchCase"] = "Groß-/Kleinschreibung beachten";
            this.dict["CompositeFilterFormErrorCaption"] = "Filter Fehler";
            this.dict["CompositeFilterFormInvalidFilter"] = "Der Filter ist ungültig.";
            this.dict["ExpressionMenuItem"] = "Ausdruck";
            this.dict["ExpressionFormTitle"] = "Ausdrucks-Generator";
            this.dict["ExpressionFormOKButton"] = "Bestätigen";
            this.dict["ExpressionFormCancelButton"] = "Abbrechen";
        }

        /// <summary>
        /// Finds the German text by id and falls back to the base provider on a miss. For example,
        /// "CopyMenuItem" returns "Kopieren"; an id not listed here returns the base provider's
        /// text.
        /// </summary>
        public override string GetLocalizedString(string id)
        {
            string text;
            // A null id skips the table, because Dictionary.TryGetValue throws
            // ArgumentNullException on a null key; the base provider then decides what null
            // returns.
            if (id != null && this.dict.TryGetValue(id, out text))
                return text;
            return base.GetLocalizedString(id);
        }

    }
}

/*
 * Supplies German texts for the Telerik data filter by mapping resource ids to strings in a
 * dictionary filled once in the constructor. GetLocalizedString looks an id up there first, then
 * falls back to the base provider, and finally to the id itself. The dictionary is protected and
 * per instance, so a subclass can add or replace entries after this constructor has run.
 */
using System.Collections.Generic;
using Telerik.WinControls.UI;

namespace GermanRadControlsLocalization
{
    public class GermanDataFilterLocalizationProvider : DataFilterLocalizationProvider
    {
        /// <summary>
        /// Uses the default string comparer, so ids must match exactly, including case.
        /// </summary>
        protected Dictionary<string, string> dict;

        public GermanDataFilterLocalizationProvider()
        {
            dict = new Dictionary<string, string>();
            // Entries are set with the indexer rather than Add, so a repeated key overwrites the
            // earlier text instead of throwing.
            dict["FilterFunctionNoFilter"] = "kein filter";
            dict["FilterFunctionContains"] = "enthält";
            dict["FilterFunctionDoesNotContain"] = "enthält nicht";
            dict["FilterFunctionStartsWith"] = "beginnt mit";
            dict["FilterFunctionEndsWith"] = "endet mit";
            dict["FilterFunctionIsContainedIn"] = "in Liste enthalten";
            dict["FilterFunctionIsNotContainedIn"] = "nicht in Liste enthalten";
            dict["FilterFunctionEqualTo"] = "ist gleich";
            dict["FilterFunctionNotEqualTo"] = "ist nicht gleich";
            dict["FilterFunctionIsNull"] = "ist null";
            dict["FilterFunctionNotIsNull"] = "ist nicht null";
            dict["LogicalOperatorDescription"] = "der folgenden Bedingungen treffen zu";
            dict["LogicalOperatorAnd"] = "Alle";
            dict["LogicalOperatorOr"] = "Irgendeine";
            dict["AddNewButtonText"] = "Hinzufügen";
            dict["AddNewButtonGroup"] = "Gruppe";
            dict["AddNewButtonExpression"] = "Bedingung";
            dict["DialogApplyButton"] = "Anwenden";
            dict["DialogCancelButton"] = "Abbrechen";
            dict["DialogOKButton"] = "OK";
            dict["DialogTitle"] = "Daten filtern";
            // The "\n" breaks the error message into two lines.
            dict["ErrorAddNodeDialogText"] = "Einträge können nicht zum Steuerelement hinzugefügt werden - fehlende Eigenschaftsdeskriptoren.\nDataSource ist nicht festgelegt und/oder DataFilterDescriptorItems sind nicht zur Descriptors-Auflistung des Steuerelements hinzugefügt.";
            dict["ErrorAddNodeDialogTitle"] = "RadDataFilter Fehler";
            dict["FieldNullText"] = "Feld wählen";
            dict["FilterFunctionsBetween"] = "zwischen";
            dict["FilterFunctionsCustom"] = "Benutzerdefinierter Filter";
            dict["FilterFunctionGreaterThan"] = "Größer als";
            dict["FilterFunctionGreaterThanOrEqualTo"] = "Größer oder gleich";
            dict["FilterFunctionIsEmpty"] = "Ist leer";
            dict["FilterFunctionLessThan"] = "Kleiner als";
            dict["FilterFunctionLessThanOrEqualTo"] = "Kleiner oder gleich";
            dict["FilterFunctionNotBetween"] = "Nicht zwischen";
            dict["FilterFunctionNotIsEmpty"] = "Ist nicht leer";
            dict["ValueElementNullText"] = "Wert eingeben";
        }

        /// <summary>
        /// The German text for the id; otherwise the base text, or the id itself.
        /// </summary>
        public override string GetLocalizedString(string id)
        {
            string str;
            // A null id makes TryGetValue throw ArgumentNullException before any fallback is
            // tried.
            if (!dict.TryGetValue(id, out str))
                str = base.GetLocalizedString(id);
            // An empty or null result from either source yields the id. For example,
            // "DialogOKButton" gives "OK", while an unknown id "Foo" with no base text gives
            // "Foo".
            return string.IsNullOrEmpty(str) ? id : str;
        }
    }
}

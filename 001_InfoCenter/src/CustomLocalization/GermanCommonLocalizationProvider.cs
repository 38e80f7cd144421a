/*
 * Supplies German text for general messages by filling a dictionary that maps each English source
 * string to its German form. The language is set to "German" and every pair is written once in the
 * constructor, so the table is complete as soon as an instance exists and stays unchanged
 * afterwards.
 */
using System.Collections.Generic;
using Telerik.WinControls.UI;
using Telerik.WinControls.Localization;
using CustomLocalization;


namespace CustomLocalization
{
    /// <summary>
    /// German localization provider for common texts.
    /// </summary>
    public class GermanCommonLocalizationProvider : CommonLocalizationProvider
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GermanCommonLocalizationProvider()
            : base()
        {
            // Every entry below goes into this newly created dictionary, so the table holds
            // exactly the pairs listed here and nothing that existed before this line.
            dict = new System.Collections.Generic.Dictionary<string, string>();
            base.Language = "German";


            // Keys containing {0} keep the placeholder in the German value, so a caller that
            // formats the looked-up text with one argument, such as a script name, gets it
            // inserted in either language.
            dict["SQL script '{0}' can't be loaded!"] = "Das SQL-Skript '{0}' kann nicht geladen werden!";
            dict["This action requires the not installed component 'infraMail'."] = "Die für diese Aktion notwendige Komponente 'infraMail' ist nicht installiert.";
            dict["Document of {0}"] = "Dokument zu {0}";
            dict["Loading data - please wait..."] = "Daten werden abgerufen - bitte warten...";
            dict["Error"] = "Fehler";
            dict["Error occured on action!"] = "Bei der Aktion ist ein Fehler aufgetreten!";
            dict["Error occured on request!"] = "Bei der Abfrage ist ein Fehler aufgetreten!";
            dict["Export to '{0}'..."] = "Export nach '{0}'...";
            dict["Error occured during the export of '{0}'!"] = "Beim Export in '{0}' ist ein Fehler aufgetreten!";
            dict["Export to Excel..."] = "Export nach Excel...";
            dict["Export to excel successful"] = "Daten erfolgreich nach Excel exportiert.";
            dict["export data..."] = "exportiere Daten...";
            dict["Export was aborted"] = "Export wurde abgebrochen";
            dict["'{0}' was saved"] = "'{0}' wurde gespeichert";
            dict["Info: A warning might be shown when openening this file with Excel."] = "Hinweis: Beim Öffnen der Datei mit Excel wird u.U. eine Warnung ausgegeben.";
            dict["Output"] = "Ausgabe";

        }
    }

}

/*
 * Holds German texts for the main infoCenter control: caption and menu words such as document,
 * clipboard, print and selection, plus the messages shown when configuration tables or connection
 * details are missing or the database connection fails. All pairs are loaded into a new dictionary
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls.UI;
using Telerik.WinControls.Localization;
using CustomLocalization;

namespace CustomLocalization
{
    /// <summary>
    /// German localization provider for infoCenter control.
    /// </summary>
    public class GermaninfoCenterControlLocalizationProvider : infoCenterControlLocalizationProvider
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GermaninfoCenterControlLocalizationProvider():
            base()
        {
             // Creating the dictionary first is required, because every indexer write below
             // targets it.
             dict = new System.Collections.Generic.Dictionary<string, string>();
             base.Language = "German";

            dict["Document"] = "Dokument";
            
 

            // The key must equal the English text passed in character for character, or the lookup
            // finds no entry; {0} carries the missing table information into the German text.
            dict["InfoCenter can't load a confiuration! At least one configuration table is missing({0})."] = "InfoCenter kann keine Konfiguration laden! Es fehlt mindestens eine Konfigurationstabelle ({0}).";
            dict["Clipboard"] = "Zwischenablage";
            dict["Connection error"] = "Verbindungsfehler";
            dict["This application requires a connection to the database of the ERP system infra:NET."] = "Diese Anwendung setzt eine Verbindung zur Datenbank des ERP-Systems infra:NET voraus.";
            // The trailing space is part of the key, so a lookup for the text without it finds no
            // entry.
            dict["Error information: "] = "Fehlerhinweis: ";
            dict["New Action"] = "Neue Auswertung";
             dict["infra.infocenter can't build a connection - plase verify the configuration of the connection!"] = "infra.infocenter kann keine Verbindung herstellen - bitte überprüfen Sie die Verbindungsangaben!";
             dict["InfoCenter can't find connection information! Settings can't be loaded!"] = "InfoCenter findet keine Verbindungsangaben! Einstellungen können nicht geladen werden!";

             dict["Print"] = "Drucken";
             dict["Selection"] = "Auswahl";
                    
        }
    }

}

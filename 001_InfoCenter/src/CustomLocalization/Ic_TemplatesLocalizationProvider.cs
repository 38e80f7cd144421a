/*
 * Supplies the display names for the template record fields in English and German. The English
 * provider maps each key to itself, so the keys in Ic_TemplatesStringId are also its English text.
 * The German subclass replaces that whole dictionary with translated values. Callers read the
 * static CurrentProvider, which starts as the English provider and can be swapped for the German
 * one or set to null.
 */
using System;
using System.Collections.Generic;

namespace CustomLocalization
{
    /// <summary>
    /// This is standard english. Localizable string as static constants @see <see cref="Ic_TemplatesStringId"/>
    /// </summary>
    public class Ic_TemplatesLocalizationProvider : LocalizationProviderBase
    {
        public Ic_TemplatesLocalizationProvider()
        {
            // Each provider fills its own fresh dictionary, so a subclass can replace every entry
            // by assigning a new one.
            dict = new Dictionary<string, string>();
            Language = string.Empty;
            // Type is only set here, but the German constructor runs after this one, so the German
            // provider also carries "Ic_Templates".
            Type = "Ic_Templates";
            // Key and value are the same string, so the English output for "IsStandard" is
            // "IsStandard" itself, not a spaced label.
            dict["Name"] = "Name";
            dict["IsStandard"] = "IsStandard";
            dict["IsDisabled"] = "IsDisabled";
            dict["ForceLoad"] = "ForceLoad";
            dict["Text"] = "Text";
            dict["Description"] = "Description";
            dict["Theme"] = "Theme";
            dict["Template"] = "Template";
            dict["Station"] = "Station";
            dict["UserOrGroup"] = "UserOrGroup";
            dict["DeviceType"] = "DeviceType";
            dict["Version"] = "Version";
            dict["CreateUser"] = "CreateUser";
            dict["ModifyUser"] = "ModifyUser";
            dict["CreateTimeStamp"] = "CreateTimeStamp";
            dict["ModifyTimeStamp"] = "ModifyTimeStamp";
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Set Localization provider for the library for <see cref="Ic_TemplatesStringId"/> to a value other than null
        /// to enable localization.
        /// </summary>
        public static Ic_TemplatesLocalizationProvider CurrentProvider = new Ic_TemplatesLocalizationProvider();
    }

    /// <summary>
    /// German.
    /// </summary>
    public class GermanIc_TemplatesLocalizationProvider : Ic_TemplatesLocalizationProvider
    {
        public GermanIc_TemplatesLocalizationProvider()
        {
            // This discards the English entries filled in by the base constructor, which has
            // already run. Any key not added below is missing from the German provider rather than
            // falling back to English.
            dict = new Dictionary<string, string>();
            Language = "German";
            dict["Name"] = "Name";
            dict["IsStandard"] = "Ist standard";
            dict["IsDisabled"] = "Ist deaktiviert";
            dict["ForceLoad"] = "Laden erzwingen";
            dict["Text"] = "Text";
            dict["Description"] = "Beschreibung";
            dict["Theme"] = "Theme";
            dict["Template"] = "Template";
            dict["Station"] = "Station";
            dict["UserOrGroup"] = "Benutzer oder Gruppe";
            dict["DeviceType"] = "Gerätetyp";
            dict["Version"] = "Version";
            dict["CreateUser"] = "Benutzer Erstellung";
            dict["ModifyUser"] = "Benutzer letzte Bearbeitung";
            dict["CreateTimeStamp"] = "Zeitstempel Erstellung";
            dict["ModifyTimeStamp"] = "Zeitstempel letzte Bearbeitung";
            // GC.KeepAlive(this) keeps the new instance reachable up to this point of the
            // constructor.
            GC.KeepAlive(this);
        }
    }

}

using CustomLocalization;
using System.Collections.Generic;

namespace CustomLocalization
{
    public class SaveDashboardFormStringId
    {
        public const string WindowTitle = "Save dashboard";
        public const string NameLabel = "Name";
        public const string TextLabel = "Text";
        public const string DescriptionLabel = "Description";
        public const string SaveDashboardForGroupBox = "Save dashboard for";
        public const string GlobalRadioButton = "Global";
        public const string UserRadioButton = "User";
        public const string StationRadioButton = "Station";
        public const string UserAndStationRadioButton = "User and Station";
        public const string SaveButton = "Save";
        public const string SavingFailedFallbackMessage = "Writing to database failed!";
        public const string SavingFailedHeadline = "Saving Error";
        public const string ValidateNameNotSet = "Name must contain a value";
        public const string ValidateTextNotSet = "Text must contain a value";
        public const string ValidateNothingSelectedForSaveDashboardFor = "Nothing selected for \"Save dashboard for\"";
        public const string SaveSuccessMessage = "Dashboard saved to database";
        public const string SaveSuccessHeadline = "Saving Success";
    }

    /// <summary>
    /// Localization Files from infoCenter "SaveDashboardControl.LocalizationProvider.Designer.cs"
    /// </summary>
    public class SaveDashboardFormLocalizationProvider : LocalizationProviderBase
    {
        public static SaveDashboardFormLocalizationProvider CurrentProvider = new SaveDashboardFormLocalizationProvider();

        public SaveDashboardFormLocalizationProvider()
        {
            dict = new Dictionary<string, string>();
            Language = string.Empty;
            Type = "SaveDashboard";
            dict[SaveDashboardFormStringId.WindowTitle] = SaveDashboardFormStringId.WindowTitle;
            dict[SaveDashboardFormStringId.NameLabel] = SaveDashboardFormStringId.NameLabel;
            dict[SaveDashboardFormStringId.TextLabel] = SaveDashboardFormStringId.TextLabel;
            dict[SaveDashboardFormStringId.DescriptionLabel] = SaveDashboardFormStringId.DescriptionLabel;
            dict[SaveDashboardFormStringId.SaveDashboardForGroupBox] = SaveDashboardFormStringId.SaveDashboardForGroupBox;
            dict[SaveDashboardFormStringId.GlobalRadioButton] = SaveDashboardFormStringId.GlobalRadioButton;
            dict[SaveDashboardFormStringId.UserRadioButton] = SaveDashboardFormStringId.UserRadioButton;
            dict[SaveDashboardFormStringId.StationRadioButton] = SaveDashboardFormStringId.StationRadioButton;
            dict[SaveDashboardFormStringId.UserAndStationRadioButton] = SaveDashboardFormStringId.UserAndStationRadioButton;
            dict[SaveDashboardFormStringId.SaveButton] = SaveDashboardFormStringId.SaveButton;
            dict[SaveDashboardFormStringId.SavingFailedFallbackMessage] = SaveDashboardFormStringId.SavingFailedFallbackMessage;
            dict[SaveDashboardFormStringId.SavingFailedHeadline] = SaveDashboardFormStringId.SavingFailedHeadline;
            dict[SaveDashboardFormStringId.ValidateNameNotSet] = SaveDashboardFormStringId.ValidateNameNotSet;
            dict[SaveDashboardFormStringId.ValidateTextNotSet] = SaveDashboardFormStringId.ValidateTextNotSet;
            dict[SaveDashboardFormStringId.ValidateNothingSelectedForSaveDashboardFor] = SaveDashboardFormStringId.ValidateNothingSelectedForSaveDashboardFor;
            dict[SaveDashboardFormStringId.SaveSuccessMessage] = SaveDashboardFormStringId.SaveSuccessMessage;
            dict[SaveDashboardFormStringId.SaveSuccessHeadline] = SaveDashboardFormStringId.SaveSuccessHeadline;
        }
    }

    /// <summary>
    /// Localization Files from infoCenter "SaveDashboardControl.LocalizationProvider.de.Designer.cs"
    /// </summary>
    public class GermanSaveDashboardFormLocalizationProvider : SaveDashboardFormLocalizationProvider
    {
        public GermanSaveDashboardFormLocalizationProvider()
        {
            dict = new Dictionary<string, string>();
            Language = "German";
            dict[SaveDashboardFormStringId.WindowTitle] = "Dashboard speichern";
            dict[SaveDashboardFormStringId.NameLabel] = "Name";
            dict[SaveDashboardFormStringId.TextLabel] = "Text";
            dict[SaveDashboardFormStringId.DescriptionLabel] = "Beschreibung";
            dict[SaveDashboardFormStringId.SaveDashboardForGroupBox] = "Dashboard speichern für";
            dict[SaveDashboardFormStringId.GlobalRadioButton] = "Global";
            dict[SaveDashboardFormStringId.UserRadioButton] = "Benutzer";
            dict[SaveDashboardFormStringId.StationRadioButton] = "Station";
            dict[SaveDashboardFormStringId.UserAndStationRadioButton] = "Benutzer und Station";
            dict[SaveDashboardFormStringId.SaveButton] = "Speichern";
            dict[SaveDashboardFormStringId.SavingFailedFallbackMessage] = "Speichern in Datenbank fehlgeschlagen!";
            dict[SaveDashboardFormStringId.SavingFailedHeadline] = "Fehler beim Speichern";
            dict[SaveDashboardFormStringId.ValidateNameNotSet] = "Name darf nicht leer sein";
            dict[SaveDashboardFormStringId.ValidateTextNotSet] = "Text darf nicht leer sein";
            dict[SaveDashboardFormStringId.ValidateNothingSelectedForSaveDashboardFor] = "Nichts ist ausgewählt für \"Dashboard speichern für\"";
            dict[SaveDashboardFormStringId.SaveSuccessMessage] = "Dashboard wurde in Datenbank gepeichert";
            dict[SaveDashboardFormStringId.SaveSuccessHeadline] = "Speichern erfolgreich.";
        }
    }
}

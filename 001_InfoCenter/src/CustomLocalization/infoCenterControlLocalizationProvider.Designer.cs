using CustomLocalization;
using System.Collections.Generic;

namespace CustomLocalization
{
    public class infoCenterControlLocalizationProvider : LocalizationProviderBase
    {
        public static infoCenterControlLocalizationProvider CurrentProvider = new infoCenterControlLocalizationProvider();

        public infoCenterControlLocalizationProvider()
        {
            dict = new Dictionary<string, string>();
            Language = string.Empty;
            Type = "infoCenterControl";
            dict[infoCenterControlStringId.ButtonCreateDoc] = infoCenterControlStringId.ButtonCreateDoc;
            dict[infoCenterControlStringId.CantLoadConfiguration] = infoCenterControlStringId.CantLoadConfiguration;
            dict[infoCenterControlStringId.Clipboard] = infoCenterControlStringId.Clipboard;
            dict[infoCenterControlStringId.ConnectionError] = infoCenterControlStringId.ConnectionError;
            dict[infoCenterControlStringId.ConnectionToinfraDBRequired] = infoCenterControlStringId.ConnectionToinfraDBRequired;
            dict[infoCenterControlStringId.ErrorInformation] = infoCenterControlStringId.ErrorInformation;
            dict[infoCenterControlStringId.NewAction] = infoCenterControlStringId.NewAction;
            dict[infoCenterControlStringId.NoConnection_CheckConnectionInformation] = infoCenterControlStringId.NoConnection_CheckConnectionInformation;
            dict[infoCenterControlStringId.NoConnectionInformation] = infoCenterControlStringId.NoConnectionInformation;
            dict[infoCenterControlStringId.Selection] = infoCenterControlStringId.Selection;
        }
    }
}

/*
 * Holds the two refresh-error messages of the info center control base as identity key/value
 * pairs, in a provider typed 'infoCenterControlBase' with a shared instance in CurrentProvider.
 * Both texts carry a {0} slot for the action name. For example, 'Orders' yields: Error (refresh of
 * action 'Orders').
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;

namespace CustomLocalization
{
    public class infoCenterControlBaseStringId
    {
        public const string DataBaseErrorRefreshAction = "Data base error (refresh of action '{0}')";
        public const string ErrorRefreshAction = "Error (refresh of action '{0}')";
    }

    public class infoCenterControlBaseLocalizationProvider : LocalizationProviderBase
    {
        public static infoCenterControlBaseLocalizationProvider CurrentProvider
            = new infoCenterControlBaseLocalizationProvider();

        public infoCenterControlBaseLocalizationProvider()
        {
            dict = new Dictionary<string, string>();

            Language = string.Empty;
            Type = "infoCenterControlBase";
            
	        dict[infoCenterControlBaseStringId.DataBaseErrorRefreshAction] =	 infoCenterControlBaseStringId.DataBaseErrorRefreshAction;
            dict[infoCenterControlBaseStringId.ErrorRefreshAction] =	 infoCenterControlBaseStringId.ErrorRefreshAction;
        }
    }
}

using CustomLocalization;

namespace CustomLocalization
{
    public class infoCenterControlStringId
    {
        public const string ButtonCreateDoc = "Document";
        public const string CantLoadConfiguration = "InfoCenter can't load a confiuration! At least one configuration table is missing({0}).";
        public const string Clipboard = "Clipboard";
        public const string ConnectionError = "Connection error";
        public const string ConnectionToinfraDBRequired = "This application requires a connection to the database of the ERP system infra:NET.";
        public const string ErrorInformation = "Error information: ";
        public const string NewAction = "New Action";
        public const string NoConnection_CheckConnectionInformation = "infra.infocenter can't build a connection - plase verify the configuration of the connection!";
        public const string NoConnectionInformation = "InfoCenter can't find connection information! Settings can't be loaded!";
        public const string Print = "Print";
        public const string Selection = "Selection";
    }
}

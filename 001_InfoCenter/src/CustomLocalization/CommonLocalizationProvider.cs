/*
 * Supplies the shared message texts in an untranslated form. Each CommonStringId constant is both
 * a dictionary key and its own English value, and the constructor fills the provider with these
 * identity pairs. Callers read one process-wide instance through CurrentProvider.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;

namespace CustomLocalization
{
    /// <summary>
    /// The constants double as keys and default text, so editing the wording of a constant also
    /// changes the key under which it is stored.
    /// </summary>
    public class CommonStringId
    {
        /// <summary>
        /// Entries containing {0} are composite format strings whose slot the caller fills. For
        /// example, formatting this one with 'orders.sql' gives: SQL script 'orders.sql' can't be
        /// loaded!
        /// </summary>
        public const string CantLoadSQLScript = "SQL script '{0}' can't be loaded!";
        public const string ComponentInfraMailNotInstalled = "This action requires the not installed component 'infraMail'.";
        public const string CreateDocumentTitle = "Document of {0}";
        public const string DataLoadingMessage = "Loading data - please wait...";
        public const string Error = "Error";
        public const string ErrorOnAction = "Error occured on action!";
        public const string ErrorOnRequest = "Error occured on request!";
        public const string ExportToFile = "Export to '{0}'...";
        public const string ExportToFileError = "Error occured during the export of '{0}'!";
        public const string ExportToExcel = "Export to Excel...";
        public const string ExportToExcelSuccess = "Export to excel successful";
        public const string ExportData = "export data...";
        public const string ExportAborted = "Export was aborted";
        public const string FileNameWasSaved = "'{0}' was saved";
        public const string InfoExcelWarning = "Info: A warning might be shown when openening this file with Excel.";
        public const string Output = "Output";
    }

    public class CommonLocalizationProvider : LocalizationProviderBase
    {
        /// <summary>
        /// Created once when the class is first used. Because it is a public static field, it can
        /// be replaced with another provider instance.
        /// </summary>
        public static CommonLocalizationProvider CurrentProvider
            = new CommonLocalizationProvider();

        public CommonLocalizationProvider()
        {
            // A fresh dictionary is created for each instance. The indexer assignments below
            // overwrite rather than throw on a repeated key, and with identity pairs both ways
            // give the same text.
            dict = new Dictionary<string, string>();

            // An empty Language plus the Type 'Common' labels this provider; the texts it holds
            // are the plain English constants.
            Language = string.Empty;
            Type = "Common";
            
	        dict[CommonStringId.CantLoadSQLScript] =	 CommonStringId.CantLoadSQLScript;
            dict[CommonStringId.ComponentInfraMailNotInstalled] =	 CommonStringId.ComponentInfraMailNotInstalled;
            dict[CommonStringId.CreateDocumentTitle] =	 CommonStringId.CreateDocumentTitle;
            dict[CommonStringId.DataLoadingMessage] =	 CommonStringId.DataLoadingMessage;
            dict[CommonStringId.Error] =	 CommonStringId.Error;
            dict[CommonStringId.ErrorOnAction] =	 CommonStringId.ErrorOnAction;
            dict[CommonStringId.ErrorOnRequest] =	 CommonStringId.ErrorOnRequest;
            dict[CommonStringId.ExportToFile] =	 CommonStringId.ExportToFile;
            dict[CommonStringId.ExportToFileError] =	 CommonStringId.ExportToFileError;
            dict[CommonStringId.ExportToExcel] =	 CommonStringId.ExportToExcel;
            dict[CommonStringId.ExportToExcelSuccess] =	 CommonStringId.ExportToExcelSuccess;
            dict[CommonStringId.ExportData] =	 CommonStringId.ExportData;
            dict[CommonStringId.ExportAborted] =	 CommonStringId.ExportAborted;
            dict[CommonStringId.FileNameWasSaved] =	 CommonStringId.FileNameWasSaved;
            dict[CommonStringId.InfoExcelWarning] =	 CommonStringId.InfoExcelWarning;
            dict[CommonStringId.Output] =	 CommonStringId.Output;
        }
    }
}

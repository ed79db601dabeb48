/*
 * Fluent helpers that fill a backup configType with one configuration string and tag it with its
 * kind. Each public Add method stores its argument in configFile and calls SetConfigType, which
 * writes the Description text of a private configFileType value into configType1. The method then
 * returns the same instance for chaining. Calling a second Add method on the same object replaces
 * both fields.
 */
using AACE;
using System.ComponentModel;

namespace FENROREX.Fiskalizator.Common.Api.Backup
{
    public static class configTypeExtensions
    {
        #region Private enums

        /// <summary>
        /// The Description strings, not the member names or numbers, are what end up in
        /// configType1.
        /// </summary>
        enum configFileType
        {
            [Description("config_db")] DbConfig = 0,
            [Description("config_program")] ProgramConfig = 1,
            [Description("config_fiscal_printers")] FiscalPrintersConfig = 2,
            [Description("config_document_printers")] DocumentsPrintersProgramConfig = 3
        }

        #endregion

        #region Methods

        public static ApplicationsConfigurationBackup.configType AddDbConfigFile(this ApplicationsConfigurationBackup.configType config, string configFile)
        {
            config.configFile = configFile;
            config.SetConfigType(configFileType.DbConfig);
            return config;
        }

        public static ApplicationsConfigurationBackup.configType AddProgramConfigFile(this ApplicationsConfigurationBackup.configType config, string programConfigFile)
        {
            config.configFile = programConfigFile;
            config.SetConfigType(configFileType.ProgramConfig);
            return config;
        }

        public static ApplicationsConfigurationBackup.configType AddDocumentsPrintersProgramConfigFile(this ApplicationsConfigurationBackup.configType config, string configFile)
        {
            config.configFile = configFile;
            config.SetConfigType(configFileType.DocumentsPrintersProgramConfig);
            return config;
        }

        public static ApplicationsConfigurationBackup.configType AddFiscalPrintersConfigFile(this ApplicationsConfigurationBackup.configType config, string programConfigFile)
        {
            config.configFile = programConfigFile;
            config.SetConfigType(configFileType.FiscalPrintersConfig);
            return config;
        }

        static void SetConfigType(this ApplicationsConfigurationBackup.configType config, configFileType type)
        {
            config.configType1 = type.GetEnumDescription();
        }

        #endregion
    }
}

/*
 * Encrypts the three settings files and uploads them to the panel API in one call, then records
 * the time of a successful upload. When the client id used by the encryption is not yet known, it
 * is fetched from shop data first. Every exception is logged and swallowed, so callers never see a
 * failure. The timestamp simply stays old, and BackupTimerHelper's day-old check sends again.
 */
using AACE.Encryption;
using EventLogger;
using FENROREX.BridgeCommon.PanelApi;
using System;

namespace FENROREX.Fiskalizator.Common.Backup
{
    public class SettingsBackupHelper
    {
        public static void SendBackup()
        {
            try
            {
                // A missing shop result or client id leaves the id at 0, and encryption still
                // proceeds with that value.
                if (Config.ClientPanelId <= 0)
                {
                    var shopsResult = Config.GetShopsData();
                    Config.ClientPanelId = shopsResult?.client_id ?? 0;
                }

                var clientEncrypt = new ClientDataEncrypt(Config.ClientPanelId, EncryptionFactory.EncyptType.SHA256);

                var appConf = Convert.ToBase64String(clientEncrypt.EncryptFile(Config.ConfigFilePath));
                var printerConf =
                    Convert.ToBase64String(clientEncrypt.EncryptFile(Config.PrintersConfigFilePath));
                var documentPrinterConf =
                    Convert.ToBase64String(clientEncrypt.EncryptFile(Config.DocumentPrintersConfigPath));

                var apiHelper = new ApiApplicationConfigHelper();
                var result = apiHelper.SendBackup(appConf, printerConf, documentPrinterConf);

                // Only a true result moves the timestamp; a false result is not logged.
                if (result)
                {
                    Config.LastBackupApplicationConfig = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.FullMessage());
            }
        }
    }
}

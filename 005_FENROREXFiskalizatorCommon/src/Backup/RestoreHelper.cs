/*
 * Drives a user-started restore of one of three configuration files. From the ConfigType, the
 * constructor picks the file name in the common application data folder and the name for its
 * safety copy. RestoreWithClientInfo asks for confirmation, lets the user pick a file and copies
 * the current file to the safety name. Restore then hands the picked file to the matching
 * RestoreBase subclass and uploads a fresh backup. Errors end in a message box and a log entry,
 * with a separate explanation when the version check failed.
 */
using AACE.Localization;
using AACE.WinForms;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using EventLogger;

namespace FENROREX.Fiskalizator.Common.Backup
{
    public class RestoreHelper
    {
        /// <summary>
        /// Selects which settings file is restored; each value maps to its own RestoreBase
        /// subclass, file names and dialog title.
        /// </summary>
        public enum ConfigType
        {
            Program,
            Printers,
            DocumentsPrinters
        }

        private ConfigType _config;
        private string _fileLocation;
        private string _fileBackupName;
        private string _originFile;

        /// <summary>
        /// The wait cursor stays for the whole call; an exception from the restore skips
        /// SendBackup, so nothing is uploaded after a failed restore.
        /// </summary>
        public void Restore(string filePath)
        {
            using (new CursorWait())
            {
                switch (_config)
                {
                    case ConfigType.Program:
                        new RestoreProgramConfig().Restore(filePath);
                        break;
                    case ConfigType.Printers:
                        new RestorePrintersSettings().Restore(filePath);
                        break;
                    case ConfigType.DocumentsPrinters:
                        new RestorePrintersDocumentsSettings().Restore(filePath);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(_config), _config, null);
                }

                // Uploads the newly written settings so the server copy matches what was just
                // restored.
                SettingsBackupHelper.SendBackup();
            }
        }

        public RestoreHelper(ConfigType config)
        {
            _config = config;
            SetFilePath();
        }

        /// <summary>
        /// There is no default branch, so a ConfigType outside the three values leaves both names
        /// null.
        /// </summary>
        private void SetFilePath()
        {
            _fileLocation = Config.GetCommonAppDataDir();

            switch (_config)
            {
                case ConfigType.Program:
                    _fileBackupName = Config.BackupConfigFileName(Config.ConfigNameExtNo);
                    _originFile = Config.ConfigName;
                    break;
                case ConfigType.Printers:
                    _fileBackupName = Config.BackupConfigFileName(Config.PrintersConfigNameExtNo);
                    _originFile = Config.PrintersConfigName;
                    break;
                case ConfigType.DocumentsPrinters:
                    _fileBackupName = Config.BackupConfigFileName(Config.DocumentPrintersConfigNameExtNo);
                    _originFile = Config.DocumentPrintersConfigName;
                    break;
            }
        }

        /// <summary>
        /// Returns true only when the user confirmed, picked a non-empty path, and both the safety
        /// copy and the restore succeeded. Cancelling at either prompt returns false without
        /// touching any file.
        /// </summary>
        public bool RestoreWithClientInfo()
        {
            if (MsgBox.ShowBox(GetAskInfoMessage(), GetTitleMessage(_config), MsgBox.MsgType.INFO, MsgBox.MsgButtons.YESNO) == DialogResult.Yes)
            {
                var dialog = new OpenFileDialog();

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    var path = dialog.FileName;

                    if (!string.IsNullOrEmpty(path))
                    {
                        try
                        {
                            // The copy is made before Restore overwrites the file, so the previous
                            // settings remain under the name shown in the confirmation prompt.
                            BackupFile();
                            Restore(path);

                            MsgBox.ShowBox(GetOkMessage(), GetTitleMessage(_config));

                            return true;
                        }
                        catch (Exception ex)
                        {
                            // Matches the exact message thrown by RestoreBase.Validate; if either
                            // text changes, this case falls through to the generic error box.
                            if (ex.Message == "Wrong config version")
                            {
                                // The explanation inserts the running program's version, taken
                                // from Application.ProductVersion.
                                MsgBox.ShowBox("OperacjaPrzywracaniaWybranejKonfiguracjiNieZostalaWykonana".TranslateKey() +
                                               ". " +
                                               "NieMozeszPrzywrocicUstawienPochodzacychZInnejWersjiProgramuNizWersjaKtorejObecnieUzywasz".TranslateKey() +
                                               "." + Environment.NewLine +
                                               Environment.NewLine +
                                               "WersjaUruchomionegoProgramuToX".TranslateKey().SafeFormat(Application.ProductVersion) +
                                               Environment.NewLine + Environment.NewLine +
                                               "AbyPrzywrocicUstawieniaPobierzPlikKonfiguracjiDlaWersjiProgramuZKtoregoKorzystaszLubZaktualizujProgramDoWersjiDlaKtorejUstawieniaChceszPrzywrocic".TranslateKey() +
                                               ".",
                                    GetTitleMessage(_config),
                                    MsgBox.MsgType.WARNING);
                            }
                            else
                            {
                                MsgBox.ShowBox(GetErrorMessage() + Environment.NewLine + ex.Message, GetTitleMessage(_config),
                                    MsgBox.MsgType.ERROR);
                            }

                            // Logged in both branches, after the user has seen the message.
                            Log.WriteError(ex.FullMessage());

                            return false;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Joins folder and names with a backslash; the source is the current file and the
        /// destination is the safety copy named in the prompt.
        /// </summary>
        private void BackupFile()
        {
            File.Copy(_fileLocation + "\\" + _originFile, _fileLocation + "\\" + _fileBackupName);
        }

        /// <summary>
        /// The SafeFormat calls fill the folder and safety copy name, then the original file name,
        /// into the localized text.
        /// </summary>
        private string GetAskInfoMessage()
        {
            var sb = new StringBuilder();
            sb.Append("PrzywrocenieKonfiguracjiMozeSpowodowacZmianeBiezacychUstawienProgramu".TranslateKey() + ". " +
                      Environment.NewLine);
            sb.AppendLine("DlaBezpieczenstwaWLokalizacjiSZostanieUtworzonaKopiaZapasowaAktualnegoPlikuKonfiguracjiONazwieS"
                              .TranslateKey()
                              .SafeFormat(_fileLocation, _fileBackupName) + ". ");
            sb.AppendLine("WPrzypadkuWystapieniaNieprawidlowosciWDzialaniuProgramuMozeszSamodzielniePrzywrocicKonfiguracjeProgramuSprzedInstalacjiPoprzezZamkniecieAplikacjiZmianeNazwyWczesniejUtworzonejKopiiZapasowejPlikuKonfiguracyjnegoNaSIPonowneUruchomienieAplikacji".TranslateKey()
                .SafeFormat(_originFile));
            sb.Append(
                "PrzywrocenieKonfiguracjiBedzieWymagaloPonownegoUruchomieniaProgramu".TranslateKey() + ". " +
                "CzyChceszPrzywrocicKonfiguracje".TranslateKey() + "?");
            return sb.ToString();
        }

        /// <summary>
        /// Takes the type as a parameter, but every call here passes _config.
        /// </summary>
        private string GetTitleMessage(ConfigType type)
        {
            switch (type)
            {
                case ConfigType.Program:
                    return "PrzywracanieKonfiguracjiProgramu".TranslateKey();
                case ConfigType.Printers:
                    return "PrzywracanieKonfiguracjiDrukarekFiskalnych".TranslateKey();
                case ConfigType.DocumentsPrinters:
                    return "PrzywracanieKonfiguracjiDrukarekDokumentow".TranslateKey();
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        private string GetOkMessage()
        {
            return "KonfiguracjaZostalaPrzywroconaNacisnijOKWCeluPonownegoUruchomieniaProgramu".TranslateKey() + ". ";
        }

        private string GetErrorMessage()
        {
            return "PrzywrocenieKonfiguracjiNiePowiodloSieSkontaktujSieZDzialemWsparciaAbyUzyskacDalszaPomoc".TranslateKey() + ". ";
        }
    }
}

/*
 * Builds a hardware fingerprint for subscription checks and a short system summary for the user.
 * GetDeviceId hashes WMI serials of the processor, BIOS and baseboard together with the device
 * file's content, and caches the result for the process; in diagnostic mode it adds a prefix.
 * GetOldDeviceId hashes the same serials without the file. Each WMI lookup and file read appends a
 * line to a shared static builder, which is logged whenever the new id differs from the one last
 * stored in Config. SetForceCheckSubscription must run before the first GetDeviceId call for the
 * prefix to take effect.
 */
using AACE;
using AACE.Localization;
using EventLogger;
using System;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace FENROREX.Fiskalizator.Common
{
    public class AppSubscriptionHelper
    {
        public const string SALT_DEVICE_ID = "<DEVICE_ID_SALT>";
        private static bool isForceCheckSubscription = false;
        private static string _deviceId = "";
        /// <summary>
        /// Collects one line per identifier read across all calls, including reads made by
        /// GetOldDeviceId and GetOsName. It is only read when a changed id is logged.
        /// </summary>
        private static System.Text.StringBuilder _deviceIdParametersString = new System.Text.StringBuilder();
        private static DeviceIdentifierFile _deviceIdIdentifierFile = new DeviceIdentifierFile();

        public static string GetDeviceId()
        {
            // An empty result is not cached, so if fingerprinting fails outside diagnostic mode
            // the next call tries again. In diagnostic mode the prefix alone makes the value
            // non-empty, so even a failed hash is cached as just the prefix.
            if (string.IsNullOrEmpty(_deviceId))
            {
                if (isForceCheckSubscription)
                {
                    //w diagnostyce dodajemy specjalny prefix, aby móc później wyszukać konta na podstawie tego col przy diagnostyce
                    _deviceId = "force_check_subscription_support_";
                }
                _deviceId += GetDeviceIdValue();
            }
            return _deviceId;
        }

        public static void SetForceCheckSubscription(string[] mainArgs)
        {
            try
            {
                // Only an exact first argument "check_subscription" turns the mode on. A null
                // array throws and is caught, which leaves the flag at its previous value.
                isForceCheckSubscription = mainArgs.Length > 0 && mainArgs[0] == "check_subscription";
            }
            catch (Exception ex)
            {
                //ignorujemy, jak nie ma argumentu check_subscription, to tak jakby wywolano false
            }
        }



        public static string GetAppSubscriptionInfo()
        {
            // Each line has the form "translated key: value". The product name is also passed
            // through translation as a key, and the last line computes the fingerprint if it is
            // not cached yet.
            var text = GetInfoForNote("System", Environment.OSVersion.VersionString) + Environment.NewLine;
            text += GetInfoForNote("NazwaKomputera", Environment.MachineName) + Environment.NewLine;
            text += GetInfoForNote(Application.ProductName, Assembly.GetExecutingAssembly().GetName().Version.ToString()) + Environment.NewLine;
            text += GetInfoForNote("KluczSprzetowy", GetDeviceId()) + Environment.NewLine;

            return text;
        }

        private static string GetInfoForNote(string key, string value)
        {
            return $"{key.TranslateKey()}: {value}";
        }

        #region Device id

        public static string GetDate(bool useCache = false)
        {
            // Takes the date from the server time reported for the configured shop rather than the
            // local clock, and keeps only year, month and day.
            DateTime currentServerTime = PanelHelper.GetCurrentServerTime(Config.ShopName, useCache);
            return string.Format("{0:yyyy-MM-dd}", currentServerTime);
        }

        public static string GetOsName()
        {
            // The WMI caption is preferred. An empty result, including a WMI failure swallowed by
            // GetIdentifier, falls back to the runtime's OS version string.
            var osName = GetIdentifier("Win32_OperatingSystem", "Caption");
            if (string.IsNullOrEmpty(osName))
            {
                osName = Environment.OSVersion.VersionString;
            }
            return osName;
        }

        private static string GetDeviceIdValue()
        {
            string deviceId = "";
            try
            {
                string cpu = GetCpuId();
                string bios = GetBiosId();
                string _base = GetBaseId();
                string deviceIdentifierFile = GetDeviceIdentifierFile();

                // The hash covers this exact text, so reordering the parts or changing a label or
                // a newline separator gives a different id for the same machine.
                string device = $"CPU >> {cpu}\nBIOS >> {bios}\nBASE >> {_base}\nRegistryPOSValue >> {deviceIdentifierFile}"; //KRYTYCZNE - nie modyfikować, bo od tego id zależy zarejestrowanie licencji i odczyt configu

                deviceId = GetHash(device);
                LogDeviceIdParameters(deviceId);
            }
            catch
            {
                // Any exception makes the id empty instead of failing the caller. Logging is
                // skipped as well, so Config keeps its previous id.
                deviceId = "";
            }
            return deviceId;
        }

        private static string GetStringToHash()
        {
           
            string cpu = GetCpuId();
            string bios = GetBiosId();
            string _base = GetBaseId();
            string deviceIdentifierFile = GetDeviceIdentifierFile();

            string device = $"CPU >> {cpu}\nBIOS >> {bios}\nBASE >> {_base}\nRegistryPOSValue >> {deviceIdentifierFile}";

            return device;
        }

        private static string GetDeviceIdentifierFile()
        {
            string deviceIdentifierFile = "";
            try
            {
                deviceIdentifierFile = _deviceIdIdentifierFile.GetData();
                _deviceIdParametersString.AppendLine($"deviceIdentifierFile = {deviceIdentifierFile}");
            }
            catch (Exception)
            {
            }

            return deviceIdentifierFile;
        }

        private static void LogDeviceIdParameters(string deviceId)
        {
            try { 
            var log = $"deviceId: {deviceId}"; //KRYTYCZNE - nie modyfikować, bo od tego id zależy zarejestrowanie licencji i odczyt configu

            // The parameter dump is written only when the id differs from the stored one, so a
            // machine with a stable id logs it once. The stored value is updated either way.
            if (deviceId != Config.LastGeneratedDeviceId)
            {
                Log.WriteError($"{log} ({_deviceIdParametersString?.ToString()})");

            }

            Config.LastGeneratedDeviceId = deviceId;
            }
            catch (Exception ex)
            {
                //BUGTRACKER-1534, na starszych komputerach zdarza sie, ze settingsów nie mozna zapisac, ignorujemy ten hash, nie ma zależności, mozemy go wysyłać na kazdy request
            }
        }


        static string GetHash(string inputString)
        {
            if (string.IsNullOrEmpty(inputString))
                return (inputString);

            MD5 md5 = new MD5CryptoServiceProvider();
            // ASCII encoding turns every non-ASCII character into '?', so serials that differ only
            // in such characters hash alike.
            ASCIIEncoding encoding = new ASCIIEncoding();

            byte[] bytes = encoding.GetBytes(inputString);
            return GetHexString(md5.ComputeHash(bytes));
        }
        /// <summary>
        /// Renders bytes as uppercase hex with a dash after every second byte, so AB 01 CD EF
        /// becomes "AB01-CDEF" and a 16-byte MD5 gives eight groups of four characters. For byte
        /// 0xAB, the high nibble y is 10 and is written as char 65 ('A'); the low nibble x is 11
        /// and is written as 'B'.
        /// </summary>
        static string GetHexString(byte [] bytesTable)
        {
            string k = string.Empty;
            var sb = new StringBuilder();

            for (int i = 0; i < bytesTable.Length; i++)
            {
                byte b = bytesTable[i];
                int value = (int)b;
                int x = (value & 0x0F);
                int y = ((value >> 4) & 0x0F);

                if (y > 9)
                    sb.Append(((char)(y - 10 + 65)).ToString());
                else
                    sb.Append(y.ToString());

                if (x > 9)
                    sb.Append(((char)(x - 10 + 65)).ToString());
                else
                    sb.Append(x.ToString());

                if ((i + 1 != bytesTable.Length) && ((i + 1) % 2 == 0))
                    sb.Append("-");
            }
            return sb.ToString();
        }

        public static string GetOldDeviceId()
        {
            try
            {
                string cpu = GetCpuId();
                string bios = GetBiosId();
                string _base = GetBaseId();

                // This is the same text as the current fingerprint, minus the device-file line and
                // without the diagnostic prefix, so it depends only on the hardware serials.
                string device = "CPU >> " + cpu + "\nBIOS >> " + bios + "\nBASE >> " + _base;

                string deviceId = GetHash(device);
                return deviceId;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        private static string GetIdentifier(string wmiClass, string wmiProperty)
        {
            string result = "";
            try
            {
                ManagementClass mc = new ManagementClass(wmiClass);
                ManagementObjectCollection moc = mc.GetInstances();
                // Takes the first instance whose property can be read. A null property makes
                // ToString throw; that is swallowed and the next instance is tried.
                foreach (ManagementObject mo in moc)
                {
                    if (result == "")
                    {
                        try
                        {
                            result = mo[wmiProperty].ToString();

                            break;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }

            _deviceIdParametersString.AppendLine($"{wmiClass.Replace("Win32_","")}({wmiProperty}) = {result}");
            return result;
        }

        private static string GetCpuId()
        {
            string prop = GetIdentifier("Win32_Processor", "UniqueId");
            // ProcessorId is read only when UniqueId is empty, and in that case both lookups
            // appear in the parameter dump.
            if (prop == "")
            {
                prop = GetIdentifier("Win32_Processor", "ProcessorId");
            }

            return prop;
        }
        private static string GetBiosId()
        {
            return GetIdentifier("Win32_BIOS", "SerialNumber");
        }
        private static string GetBaseId()
        {
            return GetIdentifier("Win32_BaseBoard", "SerialNumber");
        }

        #endregion
    }
}

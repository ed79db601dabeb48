/*
 * Stores the time of the last successful licence check in Config, together with a SHA-256 hash
 * tied to the licence key, shop name and the creation time of the user's desktop folder. Reading
 * recomputes the hash and returns DateTime.MinValue when it differs, so an edited entry counts as
 * never verified.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FENROREX.Fiskalizator.Common
{
    public static class LicenceInfoHelper
    {
        public static void UpdateValidLicenceInfo()
        {
            LicenceInfoEntry entry = new LicenceInfoEntry();
            entry.lastLicenceVerified = DateTime.Now;
            entry.lastLicenceVerifiedHash = CalculteHash(entry.lastLicenceVerified);
            SaveCurrentEntry(entry);
        }

        public static DateTime GetLastLicenceVeryfication()
        {
            LicenceInfoEntry entry = GetCurrentEntry();
            var lastLicenceVerifiedHashRegitry = entry.lastLicenceVerifiedHash;
            var lastLicenceVerifiedHashActual = CalculteHash(entry.lastLicenceVerified);
            if (lastLicenceVerifiedHashRegitry != lastLicenceVerifiedHashActual)
            {
                return DateTime.MinValue;
            }

            return entry.lastLicenceVerified;
        }

        #region Prywatne

        private static LicenceInfoEntry GetCurrentEntry()
        {
            LicenceInfoEntry entry = new LicenceInfoEntry();

            DateTime date = DateTime.Now;
            // Unparsable or missing text becomes MinValue, so the result of
            // GetLastLicenceVeryfication is MinValue whether or not the hash matches.
            if (DateTime.TryParse(Config.LastLicenceVerified, out date))
            {
                entry.lastLicenceVerified = date;
            }
            else
            {
                entry.lastLicenceVerified = DateTime.MinValue;
            }

            entry.lastLicenceVerifiedHash = Config.LastLicenceVerifiedHash;
            return entry;
        }

        private static void SaveCurrentEntry(LicenceInfoEntry licenceEntry)
        {

            // Stored in the current culture's default format, which drops milliseconds. The hash
            // also uses dt.ToString(), so the parsed value reproduces the same text and hash as
            // long as the culture does not change.
            Config.LastLicenceVerified = licenceEntry.lastLicenceVerified.ToString();
            Config.LastLicenceVerifiedHash = licenceEntry.lastLicenceVerifiedHash;
        }

        private class LicenceInfoEntry
        {
            public DateTime lastLicenceVerified { get; set; }
            public string lastLicenceVerifiedHash { get; set; }
        }

        private static string CalculteHash(DateTime dt)
        {
            //prosty prowizoryczny hash zabezpieczający przed manipulacją 
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            DirectoryInfo dInfo = new DirectoryInfo(desktopPath);
            // Milliseconds are appended because ToString omits them, which makes the value
            // specific to this profile's desktop folder.
            string creation = dInfo.CreationTime.ToString() + dInfo.CreationTime.Millisecond;


            string licenceKay = Config.LicenceKey;
            if (String.IsNullOrEmpty(licenceKay))
            {
                licenceKay = FENROREX.Fiskalizator.Common.AppSubscriptionHelper.GetDeviceId();
            }

            var toHash = Config.LicenceKey + "<LICENCE_HASH_SALT_1>" + Config.ShopName + "www.vendor.example" + dt.ToString() + "<LICENCE_HASH_SALT_2>" + creation;
            toHash = CalculteHash(toHash);

            return toHash;
        }

        private static string CalculteHash(string input)
        {
            SHA256Managed crypt = new SHA256Managed();
            string hash = string.Empty;
            byte[] crypto = crypt.ComputeHash(Encoding.UTF8.GetBytes(input), 0, Encoding.UTF8.GetByteCount(input));
            foreach (byte theByte in crypto)
            {
                // Each byte becomes two lowercase hex digits, giving 64 characters for the 32-byte
                // digest.
                hash += theByte.ToString("x2");
            }
            return hash;
        }

        #endregion

    }
}

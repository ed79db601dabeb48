using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using FENROREX.Fiskalizator.Common.Api;
using FENROREX.Fiskalizator.Common.ApiGetLatestCertificateService;
using EventLogger;

namespace FENROREX.Fiskalizator.Common.Certificate
{
    /// <summary>
    /// Keeps the HTTPS certificate named by the ICertificate in the LocalMachine personal store
    /// current and binds it to the printer service ports.
    /// </summary>
    public class CertificateManager
    {
        readonly ICertificate _cert;
        readonly CertificateAttach _attacher;

        X509Certificate2 latestCert;

        public CertificateManager(ICertificate cert)
        {
            _cert = cert;
            _attacher = new CertificateAttach(cert);
        }
        
        /// <summary>
        /// Sprawdza aktualność certyfikatów we wszystkich systemowych magazynach Windows i dodaje nowe certyfikaty do magazynu.
        /// </summary>
        public void Check()
        {
            // With SSL off nothing is checked or fetched, so no panel or store access happens.
            if (IsNotRequired())
                return;

            // Only when no stored certificate has 90 or more days left is a renewal requested from
            // the panel.
            if (IsNotCertificateUpdateRequired())
                return;

            UpdateCertificate();
        }

        /// <summary>
		/// Odświeża servera HTTPS dla aktualnego pliku certyfikatu
		/// </summary>
        public void Attach()
        {
            if (IsNotRequired())
                return;

            // Each printer with its own HTTP service port is bound separately; printers without a
            // port are skipped.
            foreach (var p in Config.PrintersSettings)
            {
                if (p.HTTPServicePort.HasValue)
                    _attacher.Run(p.HTTPServicePort.Value);
            }

            // The shared printer port is bound only when it is positive; zero means it is not
            // used.
            if (Config.PortPrinter > 0)
            {
                _attacher.Run(Config.PortPrinter);
            }

            Config.SavePrintersSettings();
        }
        /// <summary>
        /// Sprawdza czy aktualny certyfikat nie kończy się za 90 dni
        /// </summary>
        /// <returns>Wynikit testu daty: True - ważny, False - nie ważny.</returns>
        private bool IsNotCertificateUpdateRequired()
        {
            // The latest certificate is kept in a field so a valid one can become CurrentCert
            // without a second store read.
            latestCert = GetLatestCertificateFromWindowsStore();

            // No certificate in the store forces an update.
            if (latestCert == null)
                return false;

            // Expiry is measured against the panel's time, not the local clock, so a wrong PC
            // clock does not skip or force renewal.
            var serverTime = FENROREX.Fiskalizator.Common.PanelHelper.GetCurrentServerTime(Config.ShopName, true);
            var expireDays = (latestCert.NotAfter - serverTime).TotalDays;

            // Example: NotAfter 100 days after server time gives 100, no update; 89.5 days
            // triggers one.
            if (expireDays < 90)
                return false;

            _cert.CurrentCert = latestCert;
            return true;
        }
        /// <summary>
		/// Odczytuje certyfikat SSL z magazynu.
		/// </summary>
		/// <returns>Certyfikat zwrócony przez GetCertificate.</returns>
        private X509Certificate2 GetLatestCertificateFromWindowsStore()
        {
            DateTime expire = DateTime.MinValue;
            X509Certificate2 latest = null;

            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);

            // The last argument true returns only certificates that pass chain validation, so an
            // untrusted one is never picked.
            var certCollection = store.Certificates.Find(X509FindType.FindBySubjectName, _cert.Name, true);
            if (certCollection.Count > 0)
            {
                var enumerator = certCollection.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var cert = enumerator.Current;

                    // Picks the certificate with the furthest NotAfter; on equal dates the first
                    // one found stays.
                    if (cert.NotAfter > expire)
                    {
                        latest = cert;
                        expire = cert.NotAfter;
                    }
                }                    
            }

            // Null when no valid certificate matches the subject name.
            return latest;
        }
        /// <summary>
		/// Sprawdza czy certyfikat znajduje się w magazynie Windows.
		/// </summary>
		/// <param name="thumbprint">Odcisk certyfikatu.</param>
		/// <returns>True - cert istnieje w magazynie. False - cert nie istnieje w magazynoe.</returns>
        private bool CertificateExistsInWindowsStore(string thumbprint)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);

            // Only valid certificates are matched here too, so an invalid copy with the same
            // thumbprint still counts as absent.
            var certCollection = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, true);
            return certCollection.Count > 0;
        }
        /// <summary>
		/// Dodaje certyfikat do systemowego magazynu używanego przez Innovax Fiskalizator.
		/// </summary>
		/// <param name="cert">Certyfikat.</param>
        private void AddCertificateToWindowsStore(X509Certificate2 cert)
        {
            // Null is ignored so callers can pass optional results.
            if (cert == null)
                return;

            // Skipping existing thumbprints keeps repeated runs from adding duplicates.
            if (CertificateExistsInWindowsStore(cert.Thumbprint))
                return;

            var serverTime = FENROREX.Fiskalizator.Common.PanelHelper.GetCurrentServerTime(Config.ShopName, true);

            // Certificates already expired by server time are never stored.
            if (cert.NotAfter < serverTime)
                return;

            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);

            store.Add(cert);
            store.Close();
        }

        /// <summary>
        /// Keys go to the machine store and persist, so the HTTPS service can use them after this
        /// process ends.
        /// </summary>
        private X509KeyStorageFlags GetCertificateFlags() => X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet;

        /// <summary>
		/// Dodaje certyfikat zwrócony przez SvcFiskalizator do magazynu Windows.
		/// </summary>
        private void UpdateCertificate()
        {
            X509Certificate2 newCert = null;
            X509Certificate2 newCert2 = null;

            // A local certificate file is imported first so it is considered alongside
            // certificates from the panel.
            if (File.Exists(_cert.FilePath))
            {
                AddCertificateToWindowsStore(new X509Certificate2(_cert.FilePath, _cert.Password, GetCertificateFlags()));
            }

            _cert.CurrentCert = GetLatestCertificateFromWindowsStore();

            // The panel public key wraps a fresh AES key and IV; only this run can decrypt the
            // reply.
            var key = GetLatestPublicKey();
            var myKey = GenerateRandomKey();
            var myIV = GenerateRandomIV();

            var encryptedKey = EncryptDataByPublicKey(myKey, key);
            var encryptedIv = EncryptDataByPublicKey(myIV, key);

            ResponseType result = ApiGetLatestCertificate.GetPanelLatestCertificate(Convert.ToBase64String(encryptedKey), Convert.ToBase64String(encryptedIv));

            // Any non-zero fault aborts before touching the store.
            if (result.errors.faultCode != 0)
                throw new Exception($"{AACE.Localization.LocExtensions.TranslateKey("Blad")} {result.errors.faultCode}: {result.errors.faultString}");

            // The current certificate is loaded only when both certificate and passphrase came
            // back.
            if (!string.IsNullOrEmpty(result.result?.certificate) && !string.IsNullOrEmpty(result.result?.passphrase))
            {
                // The field is Base64 of a Base64 string: decode once to text, then again to AES
                // ciphertext.
                var passBase64 = Encoding.UTF8.GetString(Convert.FromBase64String(result.result.passphrase));
                // AES256
                var passphrase = Encoding.UTF8.GetString(DecryptData(Convert.FromBase64String(passBase64), myKey, myIV));

                var certBase64 = Encoding.UTF8.GetString(Convert.FromBase64String(result.result.certificate));
                // AES256
                var certRaw = DecryptData(Convert.FromBase64String(certBase64), myKey, myIV);

                newCert = LoadCertificate(certRaw, passphrase);
            }

            // The renewed certificate is optional and handled the same way as the current one.
            if (!string.IsNullOrEmpty(result.result?.new_certificate) && !string.IsNullOrEmpty(result.result?.new_passphrase))
            {
                var passBase64_2 = Encoding.UTF8.GetString(Convert.FromBase64String(result.result.new_passphrase));
                // AES256
                var passphrase_2 = Encoding.UTF8.GetString(DecryptData(Convert.FromBase64String(passBase64_2), myKey, myIV));

                var certBase64_2 = Encoding.UTF8.GetString(Convert.FromBase64String(result.result.new_certificate));
                // AES256
                var certRaw_2 = DecryptData(Convert.FromBase64String(certBase64_2), myKey, myIV);

                newCert2 = LoadCertificate(certRaw_2, passphrase_2);
            }

            // Both are added only after decryption succeeds, so a decrypt failure leaves the store
            // untouched.
            if (newCert != null)
                AddCertificateToWindowsStore(newCert);
            if (newCert2 != null)
                AddCertificateToWindowsStore(newCert2);

            // CurrentCert becomes the longest-lived valid certificate, which may be the one just
            // added.
            _cert.CurrentCert = GetLatestCertificateFromWindowsStore();
        }
        /// <summary>
        /// Pobieranie publicznego klucza do szyfrowania hasła certyfikatu i jego binarnego kodu.
        /// Pobieranie klucza z jsona w internecie
        /// </summary>
        /// <returns>PublicKey</returns>
        private PublicKey GetLatestPublicKey()
        {

            var keysetRaw = ApiGetLatestCertificate.GetPublicKeyset();
            var keyset = JsonConvert.DeserializeObject<KeySet>(keysetRaw);

            // The key with the newest date is used; an empty key list throws here.
            return keyset.keys.OrderByDescending(x => x.date).First();
        }
        /// <summary>
		/// Genreuje losową tablice bajtów o wielkości 32 znaków.
		/// </summary>
		/// <returns>Tablica bajtów.</returns>
        private byte[] GenerateRandomKey()
        {
            // 32 bytes give an AES-256 key, matching KeySize in DecryptData.
            byte[] key = new byte[32];

            using (var provider = new RNGCryptoServiceProvider())
            {
                provider.GetBytes(key);
            }

            return key;
        }
        /// <summary>
        /// Generuje losową tablicę bajtów o wielkości 16 znaków.
        /// </summary>
        /// <returns>Tablicę bajtów.</returns>
        private byte[] GenerateRandomIV()
        {
            byte[] key;

            // AesManaged has a 128-bit block, so the IV is 16 bytes.
            using (var provider = new AesManaged())
            {
                provider.GenerateIV();
                key = provider.IV;
            }

            return key;
        }
        /// <summary>
		/// * RSA 2048bit
		/// Szyfruje dane przy użyciu klucza publicznego certyfikatu, wykorzystywana do szyfrowania binarnego certyfikatu i hasła certyfikatu.
		/// </summary>
		/// <param name="data">Dane.</param>
		/// <param name="publicKey">Klucz publiczny</param>
		/// <returns>Tablica bajtów.</returns>
        private byte[] EncryptDataByPublicKey(byte[] data, PublicKey publicKey)
        {
            var rsaProvider = new RSACryptoServiceProvider();

            RSAParameters rsaKeyInfo = new RSAParameters();
            rsaKeyInfo.Modulus = Convert.FromBase64String(publicKey.n);
            rsaKeyInfo.Exponent = Convert.FromBase64String(publicKey.e);
            rsaProvider.ImportParameters(rsaKeyInfo);

            // false selects PKCS#1 v1.5 padding, which the panel must use to unwrap the key.
            return rsaProvider.Encrypt(data, false);
        }
        /// <summary>
		/// * AES 256bit
		/// Deszyfruje dane.
		/// </summary>
		/// <param name="data">Dane do deszyfrowania.</param>
		/// <param name="key">Klucz.</param>
		/// <param name="iv">Wektor iv.</param>
		/// <returns>Tablica bajtów.</returns>
        private byte[] DecryptData(byte[] data, byte[] key, byte[] iv)
        {            
            byte[] decrypted = null;

            using (MemoryStream stream = new MemoryStream())
            {
                using (AesManaged provider = new AesManaged())
                {
                    provider.KeySize = 256;
                    provider.BlockSize = 128;
					provider.Key = key;
                    provider.IV = iv;
                    provider.Padding = PaddingMode.PKCS7;
                    provider.Mode = CipherMode.CBC;

                    // Closing the CryptoStream flushes the last block and strips PKCS7 padding;
                    // reading the buffer before that would lose data.
                    using (CryptoStream cStream = new CryptoStream(stream, provider.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cStream.Write(data, 0, data.Length);
                        cStream.Close();
                    }

                    // MemoryStream.ToArray still works after the stream has been closed.
                    decrypted = stream.ToArray();
                }
            }

            return decrypted;
        }
        /// <summary>
		/// Pakuje binarną reprezentację certyfikatu i hasła w obiekt certyfikatu.
		/// </summary>
		/// <param name="data">Binarna reprezentacja certyfikatu.</param>
		/// <param name="pass">Hasło.</param>
		/// <returns>Certyfikat.</returns>
        private X509Certificate2 LoadCertificate(byte[] data, string pass)
        {
            // Throws when the passphrase does not match the PFX data.
            X509Certificate2 cert = new X509Certificate2(data, pass, GetCertificateFlags());

            return cert;
        }
        /// <summary>
		/// Sprawdza czy połączenia HTTPS nie są używane.
		/// </summary>
		/// <returns>True - połączenia HTTPS nie są używane. False - połączenia HTTPS są używane.</returns>
        private bool IsNotRequired() => Config.SSL == false;
    }
}

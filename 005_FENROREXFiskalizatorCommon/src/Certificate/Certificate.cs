/*
 * Describes the fixed SSL certificate the program binds: its subject name, its file name and
 * location under the common application data folder, and a thumbprint taken from the loaded
 * X509Certificate2.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace FENROREX.Fiskalizator.Common.Certificate
{
    public class Certificate : ICertificate
    {
        private string _hash = string.Empty;
        private const string _pass = "<CERTIFICATE_PASSWORD>";
        private const string _fileName = "printer.garverel.example.pfx";
        private const string _name = "*.printer.garverel.example";

        public string Password => _pass;
        public string FileName => _fileName;

        /// <summary>
        /// Cached once a non-empty thumbprint is read; while CurrentCert is null the value is empty
        /// and is looked up again on each access.
        /// </summary>
        public string Hash
        {
            get
            {
                if (string.IsNullOrEmpty(_hash))
                {
                    _hash = this.GetCertThumbprint();
                }
                return _hash;
            }
        }

        public string Name => _name;
        public string FilePath
        {
            get
            {
                return Config.GetCommonAppDataDir() + Path.DirectorySeparatorChar + _fileName;
            }
        }

        public X509Certificate2 CurrentCert { get; set; }
    }
}

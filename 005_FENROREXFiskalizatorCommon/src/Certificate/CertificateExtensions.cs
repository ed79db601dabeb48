/*
 * Helpers over ICertificate. They look up matching certificates in the local machine's personal
 * store and read the thumbprint of the loaded certificate.
 */
using System.Security.Cryptography.X509Certificates;

namespace FENROREX.Fiskalizator.Common.Certificate
{
    public static class CertificateExtensions
    {
        /// <summary>
        /// True when at least one certificate in LocalMachine\My has a subject name containing
        /// cert.Name.
        /// </summary>
        public static bool Exists(this ICertificate cert)
        {
            X509Certificate2Collection certCollection = GetCertificateCollectionByName(cert.Name);

            if (certCollection.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string rather than null when no certificate is loaded; Certificate.Hash
        /// relies on that to look the thumbprint up again later.
        /// </summary>
        public static string GetCertThumbprint(this ICertificate cert)
        {
            if (cert.CurrentCert != null)
            {
                return cert.CurrentCert.Thumbprint;
            }
            else
            {
                return string.Empty;
            }
        }

        private static X509Certificate2Collection GetCertificateCollectionByName(string name)
        {
            StoreName storeName = StoreName.My;
            StoreLocation storeLocation = StoreLocation.LocalMachine;
            X509Store store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.ReadOnly);
            // Passing true for validOnly drops certificates that fail validation, so an invalid
            // certificate with the right name counts as absent.
            return store.Certificates.Find(X509FindType.FindBySubjectName, name, true);
        }
    }
}

/*
 * Exposes read-only certificate file details and credentials alongside a settable loaded
 * certificate.
 */
namespace FENROREX.Fiskalizator.Common.Certificate
{
    using System.Security.Cryptography.X509Certificates;

    public interface ICertificate
    {
        string Password { get; }
        string FileName { get; }
        string Hash { get; }
        string Name { get; }
        string FilePath { get; }

        /// <summary>
        /// The only settable member, holding the loaded certificate.
        /// </summary>
        X509Certificate2 CurrentCert { get; set; }
    }
}

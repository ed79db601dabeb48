/*
 * Ensures the certificate is bound to a port for HTTP.sys by way of netsh. Run first queries the
 * current binding. It adds a binding when none carries the program's GUID, or deletes and re-adds
 * it when the bound hash differs from the certificate's Hash. ValidateNetsh turns a reported
 * failure into an exception, which reaches the caller.
 */
using FENROREX.Fiskalizator.Common.Command.Validate;

namespace FENROREX.Fiskalizator.Common.Certificate
{
    public class CertificateAttach
    {
        private readonly ICertificate _cert;

        public CertificateAttach(ICertificate cert)
        {
            _cert = cert;
        }

        /// <summary>
        /// Example: a binding with the program's GUID but another hash gives Any true and Current
        /// false, so the binding is deleted and added again with the current hash.
        /// </summary>
        public void Run(int port)
        {
            var cert = CheckCertAttached(port);
            
            if (!cert.IsAnyCertificateAttached)
                AttachToPort(port);
            else
            {
                if (!cert.IsCurrentCertificateAttached)
                {
                    RemoveFromPort(port);
                    AttachToPort(port);
                }
            }
        }

        private void AttachToPort(int port)
        {
            string command =
                string.Format("netsh http add sslcert ipport=0.0.0.0:{0} certhash={1} ", port,
                    _cert.Hash) +
                "appid={" + Config.GUID + "}";

            WindowsCommand.Run(command, new ValidateNetsh());
        }

        private void RemoveFromPort(int port)
        {
            string command =
                string.Format("netsh http delete sslcert ipport=0.0.0.0:{0}", port);

            WindowsCommand.Run(command, new ValidateNetsh());
        }

        private ValidateNetshShow CheckCertAttached(int port)
        {
            string command =
                string.Format("netsh http show sslcert ipport=0.0.0.0:{0}", port);
           
            var validate = new ValidateNetshShow(_cert.Hash);
            WindowsCommand.Run(command, validate);
            return validate;
        }
    }
}

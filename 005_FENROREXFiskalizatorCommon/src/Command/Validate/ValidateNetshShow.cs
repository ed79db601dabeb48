/*
 * Records from netsh show output whether a binding carries the program's GUID and whether it also
 * carries the expected certificate hash. CertificateAttach reads both flags after the command has
 * run.
 */
namespace FENROREX.Fiskalizator.Common.Command.Validate
{
    public class ValidateNetshShow : IValidateCommand
    {
        private string certHash;
        public bool IsAnyCertificateAttached { get; private set; }
        public bool IsCurrentCertificateAttached { get; private set; }

        public ValidateNetshShow(string certHash)
        {
            this.certHash = certHash;
        }

        public void Validate(string command)
        {
            IsAnyCertificateAttached = command.Contains(Config.GUID);
            // The GUID match is case-sensitive while the hash match ignores case; Current can be
            // true only when Any is.
            IsCurrentCertificateAttached = command.Contains(Config.GUID) && command.ToLower().Contains(this.certHash.ToLower());
        }
    }
}

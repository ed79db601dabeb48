/*
 * Restores the main program configuration file, which must contain a configuration element.
 */
namespace FENROREX.Fiskalizator.Common.Backup
{
    public class RestoreProgramConfig : RestoreBase
    {
        public override string GetFileElement()
        {
            return "configuration";
        }

        public override string GetFileName()
        {
            return Config.ConfigFilePath;
        }
    }
}

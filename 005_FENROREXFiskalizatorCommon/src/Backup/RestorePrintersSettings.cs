/*
 * Restores the fiscal printers settings file, which must contain an ArrayOfPrinterSettings
 * element.
 */
namespace FENROREX.Fiskalizator.Common.Backup
{
    public class RestorePrintersSettings : RestoreBase
    {
        public override string GetFileElement()
        {
            return "ArrayOfPrinterSettings";
        }

        public override string GetFileName()
        {
            return Config.PrintersConfigFilePath;
        }
    }
}

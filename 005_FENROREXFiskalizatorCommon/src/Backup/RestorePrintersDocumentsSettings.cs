/*
 * Restores the document printers settings file, which must contain an
 * ArrayOfDocumentPrinterSettings element.
 */
namespace FENROREX.Fiskalizator.Common.Backup
{
    public class RestorePrintersDocumentsSettings : RestoreBase
    {
        public override string GetFileElement()
        {
            return "ArrayOfDocumentPrinterSettings";
        }

        public override string GetFileName()
        {
            return Config.DocumentPrintersConfigPath;
        }
    }
}

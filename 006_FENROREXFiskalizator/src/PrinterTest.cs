using System.Windows.Forms;
using FENROREX.Fiskalizator.Common.PrinterServer;
using FENROREX.Fiskalizator.Common.Service;

namespace FENROREX.Fiskalizator
{
    /// <summary>
    /// Prints the A4 test page on a system printer through the chosen PDF reader and shows the
    /// outcome.
    /// </summary>
    public class PrinterTest
    {
        public ErrorsCode PrintTestPDF(ReaderType readerType, string readerPath, string printerName)
        {
            var result = new HttpWorker(null).PrintTestPDF(System.Convert.ToBase64String(Common.Properties.Resources.tmp), readerType, readerPath, printerName);
            MessageBox.Show(result.Success ? "OK" : result.GetFullErrorCode().ToString(), Common.Config.ApplicationTitle);
            return result;
        }
    }
}

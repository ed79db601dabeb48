/*
 * Turns base64 print jobs into files and sends them to printers. Each document is decoded into a
 * new file in the common app data directory by a save helper, which also clears out older job
 * files with the same extension. A PDF then goes to an external reader process started with
 * reader-specific print arguments, after a registry check that a reader of the chosen type is
 * installed. An XPS file is added as a job to a print queue. Failures are reported as ErrorCode
 * values: 901 for a missing reader, 903 for a PDF that could not be saved, 904 for a reader that
 * could not be started, and 905 for XPS failures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows.Forms;

using AACE.Localization;
using FENROREX.Fiskalizator.Common.Service;
using FENROREX.Fiskalizator.Common.FiscalPrinters;

using Microsoft.Win32;

namespace FENROREX.Fiskalizator.Common.PrinterServer
{
    /// <summary>
    /// Prints documents for the print server: PDFs by starting an installed PDF reader with print
    /// arguments, XPS by adding a job straight to a print queue. Documents arrive as base64 and are
    /// written to a temporary file of their own before printing.
    /// </summary>
    public static class PrinterServerHelper
    {
        /// <summary>
        /// Lists the names of local and connected print queues. Any exception while enumerating
        /// yields an empty list, so callers cannot tell "no printers" apart from a failure.
        /// </summary>
        public static List<String> GetAllSystemPrinters()
        {
            try
            {
                var systemPrinters = new List<String>();
                var printServer = new PrintServer();
                PrintQueueCollection printQueuesOnLocalServer =
                    printServer.GetPrintQueues(new[]
                    { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });

                systemPrinters = (from printer in printQueuesOnLocalServer select printer.Name).ToList();

                // Reading the default queue throws when no default printer is set; the name is
                // never used, so that does not lose the list.
                var server = new LocalPrintServer();
                try { string defaultPrinter = server.DefaultPrintQueue.Name; } catch { }

                return systemPrinters;
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Looks up the reader's executable under the machine-wide App Paths registry key and
        /// returns that key's default value, which is the path registered for the program. It
        /// returns an empty string when the key is absent, and both Check methods treat that as "no
        /// reader installed".
        /// </summary>
        public static string GetReaderPath(ReaderType reader)
        {
            string acrobat = string.Empty;

            switch (reader)
            {
                case ReaderType.Adobe:
                    acrobat = "AcroRd32.exe";
                    break;

                case ReaderType.Foxit:
                    acrobat = "foxitreader.exe";
                    break;
            }

            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + acrobat);

            if (key == null)
            {
                return String.Empty;
            }

            return key.GetValue("").ToString();
        }

        /// <summary>
        /// Prints each PDF numberOfCopies times by starting the reader once per copy, adding one
        /// entry per launch to the returned Errors list. A PDF that cannot be decoded or saved adds
        /// a single 903 entry and the loop moves on, so one bad document does not stop the rest.
        /// With zero or negative copies nothing is printed and only save failures are recorded. The
        /// installation check looks in the registry, while the launch uses the reader path from
        /// printerSettings.
        /// </summary>
        public static ErrorsCode PrintPDFs(List<string> pdfsBase64, DocumentPrinterSettings printerSettings, int numberOfCopies)
        {
            ErrorsCode errors = CheckReaders(printerSettings.PDFReaderType);

            if (!errors.Success)
            {
                return errors;
            }

            foreach (string pdfBase64 in pdfsBase64)
            {
                ErrorCode error = new ErrorCode();
                // Every PDF is written to a file of its own, so a reader still reading an earlier
                // one keeps it.
                PrinterServerSaveResult result = SavePdfFile(pdfBase64);

                // Both a non-empty Error and an empty Path count as a failed save; the save helper
                // sets Path only after the write has succeeded.
                if (result.Error != String.Empty || result.Path == String.Empty)
                {
                    errors.Errors.Add(new ErrorCode(903, result.Error));
                }
                else
                {
                    for (int i = 0; i < numberOfCopies; i++)
                    {
                        error = PrintPDF(result.Path, printerSettings.PDFReaderPath, printerSettings.PrinterName, printerSettings.PDFReaderType);
                        errors.Errors.Add(error);
                    }
                }
            }

            return errors;

        }

        /// <summary>
        /// Prints one copy of a single PDF. The reader type for the check comes from the PDFReader
        /// string, which Enum.Parse must match to a ReaderType name, or it throws instead of
        /// returning an error code. The launch itself uses PDFReaderType and PDFReaderPath from the
        /// same settings.
        /// </summary>
        public static ErrorCode PrintPDF(string pdfBase64, DocumentPrinterSettings documentPrinterSettings)
        {
            ErrorCode errors = CheckReader((ReaderType)Enum.Parse(typeof(ReaderType), documentPrinterSettings.PDFReader));

            if (!errors.Success)
            {
                return errors;
            }

            PrinterServerSaveResult result = SavePdfFile(pdfBase64);

            if (result.Error != String.Empty || result.Path == String.Empty)
            {
                return new ErrorCode(903, result.Error);
            }

            errors = PrintPDF(result.Path, documentPrinterSettings.PDFReaderPath, documentPrinterSettings.PrinterName, documentPrinterSettings.PDFReaderType);

            return errors;
        }

        /// <summary>
        /// Prints one copy using explicit reader and printer values instead of saved settings. When
        /// the reader check passes, the returned Errors list gets exactly one entry: either the 903
        /// save error or the launch result.
        /// </summary>
        public static ErrorsCode PrintTestPDF(string pdfBase64, ReaderType readerType, string readerPath, string printer)
        {
            ErrorsCode errors = CheckReaders(readerType);

            if (!errors.Success)
            {
                return errors;
            }

            ErrorCode error = new ErrorCode();
            PrinterServerSaveResult result = SavePdfFile(pdfBase64);

            if (result.Error != String.Empty || result.Path == String.Empty)
            {
                error = new ErrorCode(903, result.Error);
            }
            else
            {
                error = PrintPDF(result.Path, readerPath, printer, readerType);
            }

            errors.Errors.Add(error);

            return errors;
        }

        /// <summary>
        /// Decodes the XPS and adds it to the named print queue once per copy. If the named queue
        /// cannot be opened, the local default queue is used instead, so a stale printer name still
        /// prints somewhere. Success returns a fresh ErrorCode with code 0 and an empty message,
        /// not ErrorCode.None with its "OK" message.
        /// </summary>
        public static ErrorCode PrintXPS(string xps, string name, int numberOfCopies, DocumentPrinterSettings documentPrinterSettings)
        {
            ErrorCode error = new ErrorCode();
            try
            {
                PrinterServerSaveResult result = SaveXpsFile(xps);

                if (result.Error != String.Empty || result.Path == String.Empty)
                {
                    return new ErrorCode(905, result.Error);
                }
                PrintDialog pd = new PrintDialog();
                LocalPrintServer defaultPS = new LocalPrintServer();
                PrintQueue defaultPrintQueue = null;
                try
                {
                    defaultPrintQueue = defaultPS.GetPrintQueue(documentPrinterSettings.PrinterName);
                }
                catch
                {
                    defaultPrintQueue = LocalPrintServer.GetDefaultPrintQueue();
                }
                try
                {
                    for (int i = 0; i < numberOfCopies; i++)
                    {
                        // Success here only means each copy was queued under the given job name,
                        // not that it printed.
                        var res = defaultPrintQueue.AddJob(name, result.Path, false);
                    }

                }
                catch (Exception ex)
                {
                    return new ErrorCode(905, ex);
                }
            }
            catch (Exception ex)
            {
                return new ErrorCode(905, ex);
            }
            return error;
        }

        /// <summary>
        /// Returns code 901 with a localized message formatted with the application title when no
        /// reader of this type is registered. Otherwise it returns the ErrorsCode as freshly
        /// constructed.
        /// </summary>
        static ErrorsCode CheckReaders(ReaderType type)
        {
            ErrorsCode errors = new ErrorsCode();

            string readerPath = GetReaderPath(type);

            if (readerPath == String.Empty)
            {
                errors.Code = 901;
                errors.Success = false;
                errors.ErrorMessage = LocExtensions.TranslateKey("BrakZdefiniowanegoProgramuDoOdczytuPlikowPDFNalezyWskazacAplikacjeKtoraOtwieracBedzieWydrukiZIAIPOSWFormaciePDFPrzedIchWydrukowaniemDokonaszTegoWAplikacjiXWMenuUstawieniaSerwerWydrukow").SafeFormat(Config.ApplicationTitle);
            }

            return errors;
        }

        /// <summary>
        /// Single-result twin of CheckReaders, used by the PrintPDF overload that returns one
        /// ErrorCode.
        /// </summary>
        static ErrorCode CheckReader(ReaderType type)
        {
            ErrorCode errors = new ErrorCode();

            string readerPath = GetReaderPath(type);

            if (readerPath == String.Empty)
            {
                errors.Code = 901;
                errors.Success = false;
                errors.ErrorMessage = LocExtensions.TranslateKey("BrakZdefiniowanegoProgramuDoOdczytuPlikowPDFNalezyWskazacAplikacjeKtoraOtwieracBedzieWydrukiZIAIPOSWFormaciePDFPrzedIchWydrukowaniemDokonaszTegoWAplikacjiXWMenuUstawieniaSerwerWydrukow").SafeFormat(Config.ApplicationTitle);
            }

            return errors;
        }

        static ErrorCode CheckPrinter()
        {
            ErrorCode errors = new ErrorCode();

            if (Config.PrinterServerPrinterName == String.Empty || Config.PrinterServerPrinterName == null)
            {
                errors.Code = 900;
                errors.Success = false;
                errors.ErrorMessage = LocExtensions.TranslateKey("BrakZdefiniowanegoUrzadzeniaDlaWydrukowNalezyWskazacUrzadzenieNaKtorymDrukowaneBedaWydrukiZIAIPOSDokonaszTegoWAplikacjiXWMenuUstawieniaSerwerWydrukow").SafeFormat(Config.ApplicationTitle);
            }

            return errors;
        }

        /// <summary>
        /// Starts the reader with print arguments, waits at most 10 seconds, then releases the
        /// process handle. Close does not end the reader, so a slow reader keeps running. Success
        /// means only that the process started: ErrorCode.None is returned whatever the reader does
        /// afterwards, and a failure to start gives 904.
        /// </summary>
        static ErrorCode PrintPDF(string filePath, string readerPath, string printer, ReaderType readerType)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = readerPath;
                info.Verb = "print";
                info.Arguments = GenerateArguments(filePath, printer, readerType);
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardOutput = true;
                info.WindowStyle = ProcessWindowStyle.Hidden;

                Process p = new Process();
                p.StartInfo = info;
                p.Start();

                p.WaitForExit(10000);
                p.Close();
            }
            catch (Exception ex)
            {
                return new ErrorCode(904, ex);
            }

            return ErrorCode.None;
        }

        /// <summary>
        /// Builds the reader command line: the file path and printer name are each wrapped in
        /// double quotes, preceded by the switches for the chosen reader type. Double quotes are
        /// stripped from the printer name so it stays a single argument; for example, Office "B"
        /// becomes Office B. Any other reader type yields an empty argument string.
        /// </summary>
        static string GenerateArguments(string filePath, string printer, ReaderType readerType)
        {
            string args = string.Empty;
            string safePrinter = (printer ?? string.Empty).Replace("\"", string.Empty);

            switch (readerType)
            {
                case ReaderType.Adobe:
                    args = "/n /t /s /o /h \"" + filePath + "\" \"" + safePrinter + "\"";
                    break;

                case ReaderType.Foxit:
                    args = "/t \"" + filePath + "\" \"" + safePrinter + "\"";
                    break;
            }

            return args;
        }

        /// <summary>
        /// Decodes base64 into a new tmp*.pdf in the common app data directory, one file per job.
        /// Any exception, including bad base64, is returned in Error with an empty Path.
        /// </summary>
        static PrinterServerSaveResult SavePdfFile(string pdfBase64)
        {
            // The constructor order is (path, error). Both start empty, which callers read as "no
            // file yet, no error".
            var result = new PrinterServerSaveResult(String.Empty, String.Empty);

            string pdfPath = String.Empty;

            try
            {
                // Decoding comes before the file is created, so bad base64 throws a
                // FormatException and leaves no file behind.
                var printData = Convert.FromBase64String(pdfBase64);

                pdfPath = NewJobFile(".pdf");

                // CreateNew would throw on an existing file; the name is new for every job.
                var fs = new FileStream(pdfPath, FileMode.CreateNew);
                var bw = new BinaryWriter(fs);
                bw.Write(printData, 0, printData.Length);
                // Closing the writer also closes the FileStream, flushing the bytes before the
                // path is handed to the reader.
                bw.Close();

            }
            catch (Exception e)
            {
                result.Error = e.FullMessage();
                return result;
            }

            result.Path = pdfPath;
            return result;
        }

        /// <summary>
        /// A new tmp*-file path with the given extension in the common app data directory. Files of
        /// earlier jobs with that extension are removed once their reader has had a minute with them.
        /// </summary>
        static string NewJobFile(string extension)
        {
            // A file that is still locked, for instance by a reader printing it, raises
            // IOException and is left for a later call. Other errors, such as denied access,
            // propagate to the save helper and become its Error.
            foreach (string old in Directory.GetFiles(Config.GetCommonAppDataDir(), "tmp*" + extension))
            {
                if (File.GetLastWriteTime(old) < DateTime.Now.AddMinutes(-1))
                {
                    try { File.Delete(old); } catch (IOException) { }
                }
            }

            // The GUID in "N" format is 32 hex digits without hyphens. Each call therefore gets a
            // distinct name, such as tmp followed by those digits and the extension, so concurrent
            // jobs do not collide.
            return Config.GetCommonAppDataDir() + Path.DirectorySeparatorChar + "tmp" + Guid.NewGuid().ToString("N") + extension;
        }

        /// <summary>
        /// Same as SavePdfFile but writes a new tmp*.xps.
        /// </summary>
        static PrinterServerSaveResult SaveXpsFile(string pdfBase64)
        {
            var result = new PrinterServerSaveResult(String.Empty, String.Empty);

            string xpsPath = String.Empty;

            try
            {
                var printData = Convert.FromBase64String(pdfBase64);

                xpsPath = NewJobFile(".xps");

                var fs = new FileStream(xpsPath, FileMode.CreateNew);
                var bw = new BinaryWriter(fs);
                bw.Write(printData, 0, printData.Length);
                bw.Close();

            }
            catch (Exception e)
            {
                result.Error = e.FullMessage();
                return result;
            }

            result.Path = xpsPath;
            return result;
        }
    }

    /// <summary>
    /// Outcome of a save. Callers compare both fields with String.Empty, so a null in either field
    /// also counts as failure.
    /// </summary>
    public class PrinterServerSaveResult
    {
        public String Error;
        public String Path;
        public PrinterServerSaveResult(string path, string error)
        {
            Path = path;
            Error = error;
        }
    }
}

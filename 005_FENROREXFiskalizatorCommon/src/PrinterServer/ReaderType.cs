/*
 * Lists reader choices, with uppercase spellings kept as aliases.
 */
namespace FENROREX.Fiskalizator.Common.PrinterServer
{
    public enum ReaderType
    {
        Adobe,
        Foxit,
        None,
        /// <summary>
        /// These aliases share the values 0 and 1 of Adobe and Foxit.
        /// </summary>
        ADOBE = Adobe,
        FOXIT = Foxit,
        AUTODETECT
    }
}

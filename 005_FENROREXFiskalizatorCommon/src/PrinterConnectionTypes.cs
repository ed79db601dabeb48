/*
 * Serial or network connection, and SerialConnection is 0, so it is the default.
 */
using FENROREX.Fiskalizator.Common.Service;

namespace FENROREX.Fiskalizator.Common
{
    public enum PrinterConnectionTypes : int
    {
        SerialConnection,

        InternetConnection
    }
}

/*
 * Two branch values, and Printer and WFirma are aliases equal to 0 and 1.
 */
namespace FENROREX.Fiskalizator.Common
{
    public enum ApplicationBranch
    {
        FENROREX = 0,
        CalroTix = 1,
        Printer = FENROREX,
        WFirma = CalroTix
    }
}

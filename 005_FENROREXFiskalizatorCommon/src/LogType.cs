/*
 * Int-based enum with Request as 0 and Response as 1.
 */
namespace FENROREX.Fiskalizator.Common
{
    public enum LogType : int
    {
        Request,
        Response
    }
}

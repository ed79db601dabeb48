/*
 * Mutable result record with a numeric code, message, success flag and integer timestamp.
 */
namespace FENROREX.Fiskalizator.Common.Service
{
    public interface IErrorCode
    {
        int Code { get; set; }
        string ErrorMessage { get; set; }
        bool Success { get; set; }

        int Timestamp { get; set; }
    }
}

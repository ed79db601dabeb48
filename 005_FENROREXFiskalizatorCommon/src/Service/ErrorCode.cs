/*
 * Serializable outcome of an operation: a numeric code, a message, a success flag and a timestamp.
 * The parameterless constructor and None describe success with code 0. The other constructors mark
 * failure and build the message from text, an exception's full message chain via FullMessage, or
 * both, optionally followed by a driver name. From derives an error with a new code while keeping
 * the original Success flag.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
namespace FENROREX.Fiskalizator.Common.Service
{
    [DataContract]
    public class ErrorCode : IErrorCode
    {
        [DataMember]
        public int Code { get; set; }
        [DataMember]
        public string ErrorMessage { get; set; }
        [DataMember]
        public bool Success { get; set; }
        [DataMember]
        public Int32 Timestamp { get; set; }

        public ErrorCode()
        {
            Success = true;
            Code = 0;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// DriverName is appended with no separator, so ("Timeout", "P1") gives "TimeoutP1".
        /// </summary>
        public ErrorCode(int errorCode, string errorMessage, string DriverName = "")
        {
            Success = false;
            Code = errorCode;
            ErrorMessage = errorMessage + DriverName;
        }

        public ErrorCode(int errorCode, Exception exception) :
            this(errorCode, exception.FullMessage())
        {
        }

        /// <summary>
        /// Each part that is present ends with a line break, so DriverName lands after the last
        /// line. With neither text nor exception, the message is just DriverName.
        /// </summary>
        public ErrorCode(int errorCode, string errorMessage, Exception exception, string DriverName="")
        {
            Success = false;
            Code = errorCode;

            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(errorMessage))
            {
                sb.AppendLine(errorMessage);
            }

            if (exception != null)
            {
                sb.AppendLine(exception.FullMessage());
            }

            ErrorMessage = sb?.ToString() + DriverName;
        }

        /// <summary>
        /// Returns a new instance on every read, so a caller changing it does not affect others.
        /// Unlike the default constructor, its message is "OK".
        /// </summary>
        public static ErrorCode None
        {
            get
            {
                return new ErrorCode
                {
                    Code = 0,
                    Success = true,
                    ErrorMessage = "OK"
                };
            }
        }

        /// <summary>
        /// prependMessage is added after the existing message with one space: ("Paper out", 10,
        /// "retry") gives "Paper out retry" with code 10. Success is copied but Timestamp is not,
        /// so it stays 0. A null error throws.
        /// </summary>
        public static ErrorCode From(ErrorCode error, int newCode, string prependMessage)
        {
            string message = error.ErrorMessage ?? string.Empty;

            if (!string.IsNullOrEmpty(prependMessage))
            {
                if (message.Length > 0)
                {
                    message = message + " " + prependMessage;
                }
                else
                {
                    message = prependMessage;
                }
            }

            var newError = new ErrorCode
            {
                Code = newCode,
                ErrorMessage = message,
                Success = error.Success
            };

            return newError;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", Code, ErrorMessage);
        }
    }
}

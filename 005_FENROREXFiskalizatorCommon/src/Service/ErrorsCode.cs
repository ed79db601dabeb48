/*
 * Holds a serializable operation result: a primary code, message and success flag, plus a list of
 * nested ErrorCode entries. Merge folds another result in, with the first non-zero code becoming
 * the primary and later ones going into the list. GetFullErrorCode collapses everything into one
 * ErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FENROREX.Fiskalizator.Common.Service
{
    [DataContract]
    public class ErrorsCode : IErrorCode
    {
        [DataMember]
        public int Code { get; set; }
        [DataMember]
        public string ErrorMessage { get; set; }
        [DataMember]
        public List<ErrorCode> Errors { get; set; }
        [DataMember]
        public bool Success { get; set; }
        [DataMember]
        public int Timestamp { get; set; }

        public ErrorsCode()
        {
            Success = true;
            Code = 0;
            ErrorMessage = string.Empty;
            Errors = new List<ErrorCode>();

        }

        public ErrorsCode(ErrorCode errorCode)
        {
            Success = errorCode.Success;
            Code = errorCode.Code;
            ErrorMessage = errorCode.ErrorMessage;
            // The nested list starts empty; only the given code's own values are copied.
            Errors = new List<ErrorCode>();
        }
        public ErrorsCode(bool pSuccess, int pErrorCode, string pErrorMessage, List<ErrorCode> pErrors)
        {
            Success = pSuccess;
            Code = pErrorCode;
            ErrorMessage = pErrorMessage;
            Errors = pErrors;
        }

        public bool IsErrors()
        {
            foreach (ErrorCode err in Errors)
            {
                // Only nested entries count here, so a non-zero primary Code alone still returns
                // false.
                if (err.Code != 0)
                    return true;
            }
            return false;
        }

        public ErrorCode GetFullErrorCode()
        {
            if (!IsErrors())
                return new ErrorCode(Code, ErrorMessage, string.Empty) { Success = Success };

            string msg = ErrorMessage;
            foreach (ErrorCode err in Errors)
                msg += Environment.NewLine + err.ErrorMessage;

            // Every nested message is appended, including those with code 0. For example, primary
            // "A" plus a nested code 5 "B" gives code 100 with message "A", newline, "B".
            return new ErrorCode(100, msg, string.Empty) { Success = false };
        }

        public void Merge(ErrorsCode errorsCode)
        {
            // A zero Code means the primary slot is unfilled, so the incoming primary takes it;
            // otherwise the incoming primary becomes a nested entry.
            if (Code == 0)
            {
                Code = errorsCode.Code;
                ErrorMessage = errorsCode.ErrorMessage;
                Success = errorsCode.Success;
            }
            else
            {
                Errors.Add(new ErrorCode(errorsCode.Code, errorsCode.ErrorMessage, string.Empty) { Success = errorsCode.Success });
            }
            // The incoming nested entries are appended in either case.
            Errors.AddRange(errorsCode.Errors);
        }
    }
}

/*
 * Writes failed ErrorCode results to the event log, with any extra values numbered underneath.
 * AndLog lets a caller log and return the same error in one expression.
 */
using System;
using System.Linq;
using AACE.Localization;
using FENROREX.Fiskalizator.Common.Service;
using EventLogger;

namespace FENROREX.Fiskalizator.Common
{
    public static class ErrorLogger
    {
        public static ErrorCode AndLog(this ErrorCode error, params object[] extraData)
        {
            LogErrorCode(error, extraData);
            return error;
        }

        public static void LogErrorCode(ErrorCode error, params object[] extraData)
        {
            if (error == null)
            {
                throw new ArgumentNullException("error");
            }
            else if (!error.Success)
            {
                // Successful codes are not logged. Extra values get a translated header and are
                // numbered from 1, with null written as "null": extras ("a", null) add "1. a" and
                // "2. null".
                string errorMessage = error.ErrorMessage;
                if (extraData != null && extraData.Any())
                { 
                    errorMessage += Environment.NewLine + "DodatkoweDane".TranslateKey() + ":";
                    int i = 1;
                    foreach (object data in extraData)
                    {
                        errorMessage += Environment.NewLine + (i++).ToString() + ". " + (data != null ? data.ToString() : "null");
                    }
                }
                
                Log.WriteError(errorMessage);
            }
        }
    }
}

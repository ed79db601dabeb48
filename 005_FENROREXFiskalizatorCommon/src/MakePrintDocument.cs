/*
 * Decodes a JSON array of print jobs into a list of MakePrintDocument objects using
 * Newtonsoft.Json. Each job names a printer, a document type, a document body and an error block.
 */
using EventLogger;
using FENROREX.Fiskalizator.Common.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using AACE;
using System.Runtime.Serialization.Json;
using System.Web;

namespace FENROREX.Fiskalizator.Common
{
    public class MakePrintDocument
    {
        public ErrorsType Error { get; set; }
        public string Printer { get; set; }
        public string DocumentType { get; set; }
        public string DocumentBody { get; set; }

        public static List<MakePrintDocument> FromJson(string json, out ErrorCode result)
        {
            Log.WriteWarning(json);
            // Only null is rejected here, with code 107. An empty array decodes to an empty list
            // and returns ErrorCode.None.
            if (json == null)
            {
                result = ErrorLogger.AndLog(new ErrorCode(107, "Incorrect JSON Message: \"" + (json ?? "null") + "\""));
                return null;
            }
            try
            {
                var maker = (List<MakePrintDocument>)JsonConvert.DeserializeObject(json, typeof(List<MakePrintDocument>));
                // A JSON literal null deserializes to null and is reported as logged code 105, the
                // same code used for any thrown exception.
                if (maker == null)
                {
                    result = ErrorLogger.AndLog(new ErrorCode(105, "Error while decoding JSON"));
                    return null;
                }

                result = ErrorCode.None;
                return (List<MakePrintDocument>)maker;
            }
            catch (Exception ex)
            {
                result = ErrorLogger.AndLog(new ErrorCode(105, "Error while decoding JSON", ex));
                return null;
            }
        }
    }

    public class ErrorsType  
    {
         public int faultCode { get; set; }
        public string faultString { get; set; }
    }
}

/*
 * Decodes a print-server request from JSON into a MakeSoap. The result holds the server address,
 * the SOAP method name and its parameters, which are a unique key plus a list of Base64 PDFs.
 * FromJson cleans the text, deserializes it into an intermediate wrapper and converts that in two
 * GetItem steps. Failures come back as error code 107, 105 or 108 with a null result.
 */
using EventLogger;
using FENROREX.Fiskalizator.Common.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using AACE;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;

namespace FENROREX.Fiskalizator.Common
{
    /// <summary>
    /// print server CalroTix request
    /// </summary>
    [DataContract]
    public class MakeSoap
    {
        /// <summary>
        /// The backing field is excluded from data-contract serialization; the SoapMethodParameters
        /// property is the serialized member.
        /// </summary>
        [IgnoreDataMember]
        SoapMethodParameters _soapMethodParameters;

        /// <summary>
        /// http address for print server
        /// </summary>
        [DataMember]
        public string PrinterAddress { get; set; }

        /// <summary>
        /// print server api method name
        /// </summary>
        [DataMember]
        public string SoapMethodName { get; set; }

        /// <summary>
        /// print server api method parameters like pdf Base64 and unique key
        /// </summary>
        [DataMember]
        public SoapMethodParameters SoapMethodParameters
        {
            get
            {
                return _soapMethodParameters;
            }
            set
            {
                if (value == null)
                {
                    _soapMethodParameters = null;
                }
                else
                    _soapMethodParameters = value;
            }
        }

        public static MakeSoap FromJson(string json, out ErrorCode result)
        {
            Log.WriteWarning(json);
            // Inputs under 8 characters are rejected before any parsing, for example an empty
            // object string "{}".
            if (json == null || json.Length < 8)
            {
                result = ErrorLogger.AndLog(new ErrorCode(107, "Incorrect JSON Message: \"" + (json ?? "null") + "\""));
                return null;
            }

            // Strips every backslash so that escaped quotes inside a JSON payload carried as a
            // string become plain quotes. Any backslash that belongs to a value is removed as
            // well.
            json = json.Replace(@"\", string.Empty);

            HttpRequestParameters.MakeSoap.StringWrapper soapMessagePrint;
            try
            {
                // HTML entities such as &quot; are decoded before Newtonsoft.Json parses the text.
                soapMessagePrint = JsonConvert.DeserializeObject<HttpRequestParameters.MakeSoap.StringWrapper>(HttpUtility.HtmlDecode(json));

                if (soapMessagePrint == null)
                {
                    result = ErrorLogger.AndLog(new ErrorCode(105, "Error while decoding JSON"));
                }
            }
            catch (Exception ex)
            {
                result = new ErrorCode(105, "Error while decoding JSON", ex);
                return null;
            }

            try
            {
                MakeSoap p = soapMessagePrint.GetItem().GetItem();
                result = ErrorCode.None;
                return p;
            }
            catch (Exception ex)
            {
                result = new ErrorCode(108, "Error while parsing JSON MakeSoap.", ex);
                return null;
            }
        }
    }

    /// <summary>
    /// Sets the data contract namespace to the literal "empty" for serialized parameters.
    /// </summary>
    [DataContract(Namespace = "empty")]
    public class SoapMethodParameters
    {
        [DataMember]
        public string UniqueKey { get; set; }

        [DataMember]
        public List<string> pdfsBase64 { get; set; }
    }
}

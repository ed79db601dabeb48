using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using EventLogger;
using Newtonsoft.Json;
using FENROREX.Fiskalizator.Common.Service;
using AACE;
using FENROREX.Fiskalizator.Common.Api;

namespace FENROREX.Fiskalizator.Common
{
    /// <summary>
    /// Contains sales invoice information.
    /// </summary>
    [DataContract()]
    public class Invoice
    {
        /// <summary>
        /// Sale Date
        /// </summary>
        [DataMember]
        public string SaleDate { get; set; }

        /// <summary>
        /// Number of printed copies.
        /// </summary>
        [DataMember]
        public int CopyCount { get; set; }


        /// <summary>
        /// Receipt in business receipt format.
        /// </summary>
        [DataMember]
        public Receipt Receipt { get; set; }

        /// <summary>
        /// Sales company name.
        /// </summary>
        [DataMember]
        public string CompanyName { get; set; }

        /// <summary>
        /// Sales payment date.
        /// </summary>
        [DataMember]
        public string PaymentDate { get; set; }

        /// <summary>
        /// Additional text of the invoice.
        /// </summary>
        [DataMember]
        public string Comment { get; set; }

        /// <summary>
        /// Sales Invoice Number
        /// </summary>
        [DataMember]
        public string InvoiceNr { get; set; }

        /// <summary>
        /// Purchaser NIP
        /// </summary>
        [DataMember]
        public string NIP { get; set; }

        /// <summary>
        /// Decode fiscal data from JSON format.
        /// </summary>
        public static Invoice FromJson(string data, out ErrorCode result)
        {
            // Decodes the invoice fields first. A null here means the message was rejected, and
            // result already holds that error.
            Invoice invoice = FromInvoiceJson(data, out result);
            if (invoice == null)
            {
                return null;
            }
            // The same string is decoded a second time, as a receipt, and result is overwritten by
            // that decode. On return it reports the receipt outcome rather than the invoice one,
            // and the invoice is returned even when the receipt part fails.
            invoice.Receipt = Receipt.FromJson(data, out result);
            if (invoice.Receipt != null)
            {
                // Copies the invoice number and purchaser NIP onto the receipt, so both objects
                // hold the same values.
                invoice.Receipt.SystemNumber = invoice.InvoiceNr;
                invoice.Receipt.purchaserNip = invoice.NIP;
            }
            return invoice;
        }

        /// <summary>
        /// Class to decode the json.
        /// With property, the additional elemets can be converted.
        /// </summary>
        public class StringWrapper
        {
            /// <summary>
            /// Property names follow the JSON keys as sent. Newtonsoft matches them ignoring case,
            /// but any other rename stops that key from being read.
            /// </summary>
            public string SaleDate { get; set; }
            public int CopyCount { get; set; }
            public string clientNip { get; set; }
            public string invoiceNr { get; set; }
            public string paymentDate { get; set; }
            public string clientData { get; set; }
            public string additionalText { get; set; }

            /// <summary>
            /// Maps wire names onto Invoice names, e.g. clientData becomes CompanyName and
            /// additionalText becomes Comment.
            /// </summary>
            public Invoice GetItem()
            {
                Invoice invoice = new Invoice();
                invoice.SaleDate = this.SaleDate;
                invoice.CopyCount = this.CopyCount;
                invoice.CompanyName = this.clientData;
                invoice.PaymentDate = this.paymentDate;
                invoice.NIP = this.clientNip;
                invoice.InvoiceNr = this.invoiceNr;
                invoice.Comment = this.additionalText;
                return invoice;
            }
        }

        /// <summary>
        /// Decode the given Json message into fiscal data.
        /// </summary>
        private static Invoice FromInvoiceJson(string json, out ErrorCode result)
        {
            Log.WriteWarning(json);

            // Anything under 8 characters is rejected with 107. The next step then drops the first
            // and last character whatever they are, e.g. "\"{...}\"" becomes {...}.
            if (json == null || json.Length < 8)
            {
                result = ErrorLogger.AndLog(new ErrorCode(107, "Incorrect JSON Message: \"" + (json ?? "null") + "\""));
                return null;
            }

            // Cut off leading and trailing double quotes.
            json = json.Substring(1, json.Length - 2);
            result = new ErrorCode(768, "Error in DecodeReceipt - 768");


            StringWrapper invoiceWrapper;
            try
            {
                // The JSON literal null deserializes to null and is reported as 105. A parse
                // exception also yields 105, carrying the exception.
                invoiceWrapper = JsonConvert.DeserializeObject<StringWrapper>(json);
                if (invoiceWrapper == null)
                {
                    result = ErrorLogger.AndLog(new ErrorCode(105, "Error while decoding JSON"));
                    return null;
                }
            }
            catch (Exception ex)
            {
                result = new ErrorCode(105, "Error while decoding JSON", ex);
                return null;
            }

            try
            {
                // GetItem only copies properties; any exception from it becomes 108.
                Invoice _invoice = invoiceWrapper.GetItem();
                result = ErrorCode.None;
                return _invoice;
            }
            catch (Exception ex)
            {
                result = new ErrorCode(108, "Error while parsing JSON receipt.", ex);
                return null;
            }
        }
    }

}

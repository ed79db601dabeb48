/*
 * Data-contract model of a print order: its number, the document kinds to print and an
 * alternative-print value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FENROREX.Fiskalizator.Common
{
    [Serializable]
    [DataContract]
    public class Order
    {
        [DataMember]
        public int Sn { get; set; }
        [DataMember]
        public List<DocumentType> DocumentsToPrint { get; set; }
        [DataMember]
        public int AlternativePrint { get; set; }

        /// <summary>
        /// Supported document types
        /// </summary>
        public enum DocumentType
        {
            /// <summary>
            /// OrderDocuments prints FiscalReceipt through the fiscal printer and every other kind
            /// as a PDF.
            /// </summary>
            [EnumMember]
            VatInvoice = 1,

            [EnumMember]
            SalesConfirmation = 2,

            [EnumMember]
            FiscalReceipt = 3,

            [EnumMember]
            Courier = 4
        };
    }
}

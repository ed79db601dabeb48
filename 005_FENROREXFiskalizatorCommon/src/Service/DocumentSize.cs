/*
 * Data-contract result pairing a document's Height and Width with an ErrorCode for the outcome.
 */
using System.Runtime.Serialization;

namespace FENROREX.Fiskalizator.Common.Service
{
    [DataContract]
    public class DocumentSize
    {
        [DataMember]
        public ErrorCode Error;
        [DataMember]
        public double Height;
        [DataMember]
        public double Width;
    }
}

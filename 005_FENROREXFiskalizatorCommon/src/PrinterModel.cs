/*
 * XML-serialized description of one printer model, mapping each field to an attribute, as a model
 * name, producer, ID and the driver that serves it.
 */
using System.Xml.Serialization;

namespace FENROREX.Fiskalizator.Common
{
	[XmlType("PrinterModel")]
	public class PrinterModel
	{
		[XmlAttribute("DriverId")]
		public string DriverId;

		[XmlAttribute("DriverInfo")]
		public string DriverInfo;

		[XmlAttribute("ModelName")]
		public string ModelName;

		[XmlAttribute("Producer")]
		public string Producer;

		[XmlAttribute("UniqueId")]
		public string UniqueId;

		[XmlAttribute("SupportNetworkConnection")]
		public bool SupportNetworkConnection;

		public PrinterModel() { }

		/// <summary>
		/// DriverInfo and SupportNetworkConnection are not set here. They keep null and false
		/// unless deserialization or the caller fills them.
		/// </summary>
		public PrinterModel(string name, string producer, string uniqueId, string driverId)
		{
			ModelName = name;
			Producer = producer;
			UniqueId = uniqueId;
			DriverId = driverId;
		}

		public string DriverIDValue
		{
			get { return DriverId; }
		}

		public string GetModel
		{
			get { return this.ModelName; }
		}
	}
}

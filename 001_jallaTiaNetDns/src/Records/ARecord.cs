/*
 * Holds an A record address in two forms, an IPAddress and its string, and each setter keeps the
 * two in step. Only the string form is serialized to XML, as element IP, and setting it parses the
 * text back into the IPAddress.
 */
using System;
using System.Xml.Serialization;
using jallaTia.Net.Dns.Utils;
using System.Net;

namespace jallaTia.Net.Dns.Records
{
	public class ARecord : ResourceRecord
	{
		/// <summary>
		/// Starts as address 0, while ipAddr stays null until a setter or ParseResourceData runs.
		/// </summary>
		internal IPAddress ip = new IPAddress(0);
		internal string ipAddr;
		public ARecord() {}

		[XmlIgnore()]
		public IPAddress IP {
			get {
				return ip;
			}
			set {
				ip = value;
				ipAddr = value.ToString();
			}
		}

		[XmlElement("IP")]
		public string IPAddress {
			get {
				return ipAddr;
			}
			set {
				ipAddr = value;
				ip = System.Net.IPAddress.Parse(value);
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				ip = Codec.ExtractIPAddress(resource, ref position);
				ipAddr = ip.ToString();
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing A Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} A IP {1}"), Name, IP.ToString());
		}
	}
}

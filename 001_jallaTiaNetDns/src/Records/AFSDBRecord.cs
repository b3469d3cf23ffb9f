/*
 * Parses an AFSDB record as a 16-bit subtype followed by a host name, read in that order from
 * where the base call left position. Any failure is rethrown with a record-specific message and
 * the original as inner exception.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class AFSDBRecord : ResourceRecord
	{
		private int subtype;
		private string hostname;

		public int SubType {
			get {
				return subtype;
			}
			set {
				subtype = value;
			}
		}

		public string Hostname {
			get {
				return hostname;
			}
			set {
				hostname = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				subtype = Codec.ExtractInt16(resource, ref position);
				hostname = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing AFSDB Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} AFSDB SubType {1} Hostname {2}"), Name, subtype, hostname);
		}
	}
}

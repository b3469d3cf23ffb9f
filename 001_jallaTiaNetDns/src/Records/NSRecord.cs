/*
 * Parses an NS record as one name-server domain name, read from the data start that the base call
 * leaves in place. Any failure is rethrown with a record-specific message and the original as
 * inner exception.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class NSRecord : ResourceRecord
	{
		internal string nsname = null;

		public NSRecord() {}

		public string NameServer {
			get {
				return nsname;
			}
			set {
				nsname = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				nsname = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing NS Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} NS NSName {1}"), Name, nsname);
		}
	}
}

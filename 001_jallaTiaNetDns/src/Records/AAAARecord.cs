/*
 * Parses an AAAA record: the base copies the data into rdata and moves position past it, and that
 * copy is then turned into the address string.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class AAAARecord : ResourceRecord
	{
		private string ipv6;

		public string IPv6Address {
			get {
				return ipv6;
			}
			set {
				ipv6 = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, true);
			try {
				ipv6 = Codec.GetIPv6Address(rdata);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing AAAA Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} AAAA IPv6Address {1}"), Name, ipv6);
		}
	}
}

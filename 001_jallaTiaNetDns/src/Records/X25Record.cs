/*
 * Holds an X25 record, whose RDATA is one character string, the PSDN address; a read failure is
 * rethrown as an Exception with the original as its inner exception.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class X25Record : ResourceRecord
	{
		private string psdnAddress;

		public X25Record() {}

		public string PSDNAddress {
			get {
				return psdnAddress;
			}
			set {
				psdnAddress = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				psdnAddress = Codec.ExtractString(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing X25 Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} X25 PSDNAddress {1}"), Name, psdnAddress);
		}
	}
}

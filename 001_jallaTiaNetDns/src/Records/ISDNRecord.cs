/*
 * Parses an ISDN record as an address string, optionally followed by a subaddress string, reading
 * from the data start.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class ISDNRecord : ResourceRecord
	{
		private string isdnAddress;
		private string subaddress;

		public string ISDNAddress {
			get {
				return isdnAddress;
			}
			set {
				isdnAddress = value;
			}
		}

		public string SubAddress {
			get {
				return subaddress;
			}
			set {
				subaddress = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			// Position is still at the data start here, so this marks its end. The subaddress is
			// read only if bytes remain after the address; otherwise it stays null.
			int end = position + length;
			try {
				isdnAddress = Codec.ExtractString(resource, ref position);
				if (position < end)
					subaddress = Codec.ExtractString(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing ISDN Record"), ex);
			}
		}
		
		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} ISDN Address {1} Subaddress {2}"),
				Name, isdnAddress, subaddress);
		}
	}
}

/*
 * Parses an MX record as a 16-bit preference followed by the exchange domain name. Both are read
 * in sequence from the data start the base call leaves unmoved, with position carried between
 * reads by reference. The preference is held as an int, and failures are wrapped with a
 * record-specific message.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class MXRecord : ResourceRecord
	{
		internal int preference = 0;
		internal string exchange = null;

		public MXRecord() { }

		public int Preference {
			get {
				return preference;
			}
			set {
				preference = value;
			}
		}

		public string Exchange {
			get {
				return exchange;
			}
			set {
				exchange = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {				
				preference = Codec.ExtractInt16(resource, ref position);
				exchange = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing MX Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} MX Preference {1} Exchange {2}"), Name, preference, exchange);
		}
	}
}

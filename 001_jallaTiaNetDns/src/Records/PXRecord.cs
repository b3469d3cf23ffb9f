/*
 * Parses a PX record as a 16-bit preference, then an 822 domain name, then an X.400 domain name.
 * All three are read in sequence from the data start left by the base call, with position carried
 * between reads by reference. Any failure is rethrown with a record-specific message and the
 * original kept as inner exception.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class PXRecord : ResourceRecord
	{
		internal string map822, mapx400;
		internal int preference = 0;

		public PXRecord() {}

		public int Preference {
			get {
				return preference;
			}
			set {
				preference = value;
			}
		}

		public string Map822 {
			get {
				return map822;
			}
			set {
				map822 = value;
			}
		}

		public string MapX400 {
			get {
				return mapx400;
			}
			set {
				mapx400 = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				preference = Codec.ExtractInt16(resource, ref position);
				map822 = Codec.ExtractDomain(resource, ref position);
				mapx400 = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing PX Record"), ex);
			}
		}
		
		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} PX Preference {1} 822 {2} X400 {3}"), Name, preference, map822, mapx400);
		}
	}
}

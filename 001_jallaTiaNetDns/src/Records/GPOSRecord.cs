/*
 * Parses a GPOS record as three strings read in the order longitude, latitude, altitude. Each read
 * continues from where the previous one left position, since position is passed by reference. The
 * values stay as the text read and are not converted to numbers. Any failure is rethrown wrapped
 * in a record-specific message.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class GPOSRecord : ResourceRecord
	{
		private string longitude;
		private string latitude;
		private string altitude;

		public GPOSRecord() {}

		public string Longitude {
			get {
				return longitude;
			}
			set {
				longitude = value;
			}
		}

		public string Latitude {
			get {
				return latitude;
			}
			set {
				latitude = value;
			}
		}

		public string Altitude {
			get {
				return altitude;
			}
			set {
				altitude = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				longitude = Codec.ExtractString(resource, ref position);
				latitude = Codec.ExtractString(resource, ref position);
				altitude = Codec.ExtractString(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing GPOS Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} GPOS Longitude {1} Latitude {2} Altitude {3}"),
				Name, longitude, latitude, altitude);
		}
	}
}

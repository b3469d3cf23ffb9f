/*
 * Parses a LOC record into four single-byte fields followed by three 32-bit values, keeping every
 * value raw with no conversion to degrees or metres. Fields are read straight from the message
 * buffer at the data start, where the base call leaves position. Any failure is wrapped in a
 * record-specific message.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class LOCRecord : ResourceRecord
	{
		private byte version;
		private byte size;
		private byte horizontalPrecision;
		private byte verticalPrecision;
		private uint longitude;
		private uint latitude;
		private uint altitude;

		public LOCRecord() {}

		public byte Version {
			get {
				return version;
			}
			set {
				version = value;
			}
		}

		public byte Size {
			get {
				return size;
			}
			set {
				size = value;
			}
		}

		public byte HorizontalPrecision {
			get {
				return horizontalPrecision;
			}
			set {
				horizontalPrecision = value;
			}
		}

		public byte VerticalPrecision {
			get {
				return verticalPrecision;
			}
			set {
				verticalPrecision = value;
			}
		}

		[CLSCompliant(false)]
		public uint Longitude {
			get {
				return longitude;
			}
			set {
				longitude = value;
			}
		}

		[CLSCompliant(false)]
		public uint Latitude {
			get {
				return latitude;
			}
			set {
				latitude = value;
			}
		}

		[CLSCompliant(false)]
		public uint Altitude {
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
				version = resource[position++];
				size = resource[position++];
				horizontalPrecision = resource[position++];
				verticalPrecision = resource[position++];
				// On the wire latitude comes before longitude, the reverse of the property and
				// ToString order. Swapping these two lines would exchange the two values.
				latitude = Codec.ExtractUInt32(resource, ref position);
				longitude = Codec.ExtractUInt32(resource, ref position);
				altitude = Codec.ExtractUInt32(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing LOC Record"), ex);
			}
		}

		/// <summary>
		/// Prints the raw unsigned values, longitude first.
		/// </summary>
		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} LOC Longitude {1} Latitude {2} Altitude {3}"), 
				Name, longitude, latitude, altitude);
		}
	}
}

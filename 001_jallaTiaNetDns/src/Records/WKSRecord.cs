/*
 * Holds a WKS record: an address, a protocol byte and a bitmap that takes the rest of the RDATA,
 * read in that order. Failures are wrapped in an Exception with the original inside.
 */
using System;
using System.Net;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class WKSRecord : ResourceRecord
	{
		internal IPAddress address = new IPAddress(0);
		internal byte protocol;
		internal byte[] bitmap = new byte[0];

		public WKSRecord() {}

		public IPAddress Address {
			get {
				return address;
			}
			set {
				address = value;
			}
		}

		public byte Protocol {
			get {
				return protocol;
			}
			set {
				protocol = value;
			}
		}

		public byte[] BitMap {
			get {
				return bitmap;
			}
			set {
				bitmap = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				address = Codec.ExtractIPAddress(resource, ref position);
				protocol = resource[position++];
				// The bitmap is whatever remains after the 4-byte address and the protocol byte,
				// so an RDATA length of 9 gives a 4-byte bitmap.
				bitmap = new byte[length - 5];
				Buffer.BlockCopy(resource, position, bitmap, 0, bitmap.Length);
				position += bitmap.Length;
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing WKS Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} WKS Address {1} Protocol {2} BitMap {3}"),
				Name, address, protocol, Codec.ToHexBinary(bitmap));
		}
	}
}

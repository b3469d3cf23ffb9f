/*
 * Parses an A6 record: a one-byte prefix length, then only as many address bytes as the suffix
 * needs, then a prefix name when the prefix length is non-zero. The base call copies the data but
 * leaves position at its start, so these fields are read straight from the message buffer.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class A6Record : ResourceRecord
	{
		private string ipv6Suffix;
		private int prefixlength;
		private string prefix;

		public string IPv6AddressSuffix {
			get {
				return ipv6Suffix;
			}
			set {
				ipv6Suffix = value;
			}
		}

		public int PrefixLength {
			get {
				return prefixlength;
			}
			set {
				prefixlength = value;
			}
		}

		public string Prefix {
			get {
				return prefix;
			}
			set {
				prefix = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			byte[] prefixsuffix;
			try {
				prefixlength = resource[position++];
				// Bytes needed for the 128 minus prefix-length suffix bits, rounded up. For
				// example, 64 gives 8, 65 gives ceil(7.875) = 8, 0 gives 16 and 128 gives 0. Above
				// 128 the size is negative, so the array allocation throws and the catch below
				// wraps the exception.
				int suffixlen = Convert.ToInt32(Math.Ceiling((128d - prefixlength) / 8.0));
				prefixsuffix = new byte[suffixlen];
				Buffer.BlockCopy(resource, position, prefixsuffix, 0, suffixlen);

				position += suffixlen;
				ipv6Suffix = Codec.GetIPv6Address(prefixsuffix);

				if (prefixlength > 0) {
					prefix = Codec.ExtractDomain(resource, ref position);
				} else {
					prefix = String.Empty;
				}
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing A6 Record"), ex);
			}
			
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} A6 {1} IPv6Address {2}"), Name,
				prefix, ipv6Suffix);
		}
	}
}

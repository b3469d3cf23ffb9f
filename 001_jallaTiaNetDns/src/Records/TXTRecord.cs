/*
 * Holds a TXT record as the list of character strings in its RDATA, and Text joins them with no
 * separator.
 */
using System;
using System.Collections;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class TXTRecord : ResourceRecord
	{
		internal string[] strings = new string[0];

		public TXTRecord() {}

		public string[] Strings {
			get {
				return strings;
			}
			set {
				strings = value;
			}
		}

		public string Text {
			get {
				return String.Join(String.Empty, strings);
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				ArrayList list = new ArrayList();
				// Strings are read until the offset reaches the end of the RDATA, so an RDATA of
				// length 0 leaves strings as an empty array.
				int end = position + length;
				while (position < end) {
					list.Add(Codec.ExtractString(resource, ref position));
				}
				strings = (string[]) list.ToArray(typeof(string));
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing TXT Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} TXT {1}"), Name, Text);
		}
	}
}

/*
 * Parses an NSAP record: the base copies the data into rdata and advances position past it, and
 * that copy is rendered as a hex string. Failures are wrapped with a record-specific message.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class NSAPRecord : ResourceRecord
	{
		private string nsapAddr;

		public string NSAPAddress {
			get {
				return nsapAddr;
			}
			set {
				nsapAddr = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, true);
			try {
				nsapAddr = Codec.ToHexBinary(rdata);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing NSAP Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} NSAP NSAPAddress {1}"), 
				Name, nsapAddr);
		}
	}
}

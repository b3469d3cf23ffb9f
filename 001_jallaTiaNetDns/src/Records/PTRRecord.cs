/*
 * Parses a PTR record whose data is one domain name, read from the message buffer at the data
 * start because the base call does not advance position. Errors are wrapped with a record-specific
 * message.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class PTRRecord : ResourceRecord
	{
		internal string dname = null;

		public PTRRecord() { }

		public string PointerDomainName {
			get {
				return dname;
			}
			set {
				dname = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				dname = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing PTR Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} PTR PointerDName {1}"), Name, dname);
		}
	}
}

/*
 * Parses a CNAME record whose data is one domain name, read at the data start because the base
 * call leaves position unmoved. Errors are rethrown with a record-specific message.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class CNAMERecord : ResourceRecord
	{
		internal string cname = null;
		public CNAMERecord() { }

		public string CanonicalName {
			get {
				return cname;
			}
			set {
				cname = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				cname = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing CNAME Record"), ex);
			}

		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} CNAME {1}"), Name, cname);
		}
	}
}

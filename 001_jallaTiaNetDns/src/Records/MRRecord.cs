/*
 * Parses an MR record as a single domain name read at the data start, which the base call leaves
 * in place. Any failure is rethrown with a record-specific message and the original as inner
 * exception.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class MRRecord : ResourceRecord
	{
		internal string newname;

		public string Newname {
			get {
				return newname;
			}
			set {
				newname = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				newname = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing MR Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} MR Newname {1}"),
				Name, newname);
		}
	}
}

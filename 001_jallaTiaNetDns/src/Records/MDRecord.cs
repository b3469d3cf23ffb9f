/*
 * Parses an MD record as one domain name read from the message buffer at the data start. The base
 * call copies the bytes without moving position, and errors are wrapped with a record-specific
 * message.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class MDRecord : ResourceRecord
	{
		internal string madname;

		public string Madname {
			get {
				return madname;
			}
			set {
				madname = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				madname = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing MD Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} MD Madname {1}"), Name, madname);
		}


	}
}

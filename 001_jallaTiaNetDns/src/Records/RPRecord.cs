/*
 * Holds an RP record, whose RDATA is two domain names read in order: a mailbox, then a domain
 * holding TXT records. Any read failure is rethrown as one Exception that keeps the original as
 * its inner exception.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class RPRecord : ResourceRecord
	{
		internal string mbox, txtdname;

		public RPRecord() {}

		public string Mailbox {
			get {
				return mbox;
			}
			set {
				mbox = value;
			}
		}

		public string TxtDomainName {
			get {
				return txtdname;
			}
			set {
				txtdname = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				mbox = Codec.ExtractDomain(resource, ref position);
				txtdname = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing RP Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} RP Mailbox {1} TxtDName {2}"), Name, mbox, txtdname);
		}
	}
}

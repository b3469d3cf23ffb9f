/*
 * Parses an MINFO record as two domain names in order: responsible mailbox, then error mailbox.
 * The second read starts where the first ended, because position is passed by reference from the
 * data start the base call left. Errors are wrapped with a record-specific message.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class MINFORecord : ResourceRecord
	{
		internal string rmailbx, emailbx;

		public MINFORecord() {}

		public string ResponsibleMailbox {
			get {
				return rmailbx;
			}
			set {
				rmailbx = value;
			}
		}

		public string ErrorMailbox {
			get {
				return emailbx;
			}
			set {
				emailbx = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				rmailbx = Codec.ExtractDomain(resource, ref position);
				emailbx = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing MINFO Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} MINFO RMailBX {1} EMailBX {2}"),
				Name, rmailbx, emailbx);
		}
	}
}

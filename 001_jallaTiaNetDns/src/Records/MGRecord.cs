/*
 * Parses an MG record whose data holds one domain name, read directly from the message buffer
 * because the base call does not advance position. Failures are wrapped with a record-specific
 * message.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class MGRecord : ResourceRecord
	{
		internal string mgmname;

		public string MgmName {
			get {
				return mgmname;
			}
			set {
				mgmname = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				mgmname = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing MG Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} MG MgmName {1}"), 
				Name, mgmname);
		}
	}
}

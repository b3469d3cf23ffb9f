/*
 * Parses an NSAP-PTR record whose data is a single domain name, stored in the owner field and
 * exposed as NSAPPointer. It is read at the data start left by the base call, and errors are
 * wrapped with a record-specific message.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class NSAPPTRRecord : ResourceRecord
	{
		internal string owner;

		public NSAPPTRRecord(){}

		public string NSAPPointer {
			get {
				return owner;
			}
			set {
				owner = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				owner = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing NSAP-PTR Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} NSAP-PTR NSAPPointer {1}"), 
				Name, owner);
		}
	}
}

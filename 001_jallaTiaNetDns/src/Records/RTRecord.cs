/*
 * Holds an RT record, whose RDATA is a 16-bit preference followed by an intermediate host domain
 * name, read in that order from the shared offset. Read failures are wrapped in an Exception that
 * carries the original as its inner exception.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class RTRecord : ResourceRecord
	{
		internal int preference = 0;
		internal string intermediateHost = null;

		public RTRecord() {}

		public int Preference {
			get {
				return preference;
			}
			set {
				preference = value;
			}
		}

		public string IntermediateHost {
			get {
				return intermediateHost;
			}
			set {
				intermediateHost = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				preference = Codec.ExtractInt16(resource, ref position);
				intermediateHost = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing RT Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} RT Preference {1} IntermediateHost {2}"), Name, preference, intermediateHost);
		}
	}
}

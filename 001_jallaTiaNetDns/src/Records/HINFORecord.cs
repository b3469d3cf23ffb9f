/*
 * Parses an HINFO record as two consecutive strings, CPU then OS, starting at the data start that
 * the base call leaves in place. Order matters because the second read begins where the first
 * ended. Failures are rethrown with a record-specific message.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class HINFORecord : ResourceRecord
	{
		internal string cpu = null;
		internal string os = null;

		public HINFORecord() {}

		public string CPU {
			get {
				return cpu;
			}
			set {
				cpu = value;
			}
		}

		public string OS {
			get {
				return os;
			}
			set {
				os = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				cpu = Codec.ExtractString(resource, ref position);
				os = Codec.ExtractString(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing HINFO Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} HINFO CPU {1} OS {2}"),
				Name, cpu, os);
		}
	}
}

/*
 * Holds an SRV record: ParseResourceData reads priority, weight and port as three 16-bit values,
 * then the target domain name, in wire order from the shared offset. Any failure is wrapped in an
 * Exception that keeps the original as its inner exception.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class SRVRecord : ResourceRecord
	{
		internal int priority, weight, port;
		internal string target = null;

		public SRVRecord() {}

		public int Priority {
			get {
				return priority;
			}
			set {
				priority = value;
			}
		}

		public int Weight {
			get {
				return weight;
			}
			set {
				weight = value;
			}
		}

		public int Port {
			get {
				return port;
			}
			set {
				port = value;
			}
		}

		public string Target {
			get {
				return target;
			}
			set {
				target = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				priority = Codec.ExtractInt16(resource, ref position);
				weight = Codec.ExtractInt16(resource, ref position);
				port = Codec.ExtractInt16(resource, ref position);
				target = Codec.ExtractDomain(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing SRV Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} SRV Priority {1} Weight {2} Port {3} Target {4}"),
				Name, priority, weight, port, target);
		}
	}
}

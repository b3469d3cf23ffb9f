/*
 * Holds an SOA record. ParseResourceData reads two domain names, the primary server and the
 * responsible mailbox, then five unsigned 32-bit values in the order serial, refresh, retry,
 * expire, minimum. Reordering these reads would shift every later field, and any failure becomes
 * one Exception wrapping the original.
 */
using System;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class SOARecord : ResourceRecord
	{
		internal string mname = null;
		internal string rname = null;
		internal uint serial, refresh, retry, expire, minimum;

		public SOARecord() { }

		public string PrimaryNameServer {
			get {
				return mname;
			}
			set {
				mname = value;
			}
		}

		public string ResponsibleMailbox {
			get {
				return rname;
			}
			set {
				rname = value;
			}
		}

		/// <summary>
		/// uint is not a CLS type, so each uint property is marked as outside the CLS, and
		/// languages without unsigned integers may be unable to use it.
		/// </summary>
		[CLSCompliant(false)]
		public uint Serial {
			get {
				return serial;
			}
			set {
				serial = value;
			}
		}

		[CLSCompliant(false)]
		public uint Refresh {
			get {
				return refresh;
			}
			set {
				refresh = value;
			}
		}

		[CLSCompliant(false)]
		public uint Retry {
			get {
				return retry;
			}
			set {
				retry = value;
			}
		}

		[CLSCompliant(false)]
		public uint Expire {
			get {
				return expire;
			}
			set {
				expire = value;
			}
		}

		[CLSCompliant(false)]
		public uint Minimum {
			get {
				return minimum;
			}
			set {
				minimum = value;
			}
		}

		protected internal override void ParseResourceData(byte[] resource, ref int position, int length) {
			base.ParseResourceData(resource, ref position, length, false);
			try {
				mname = Codec.ExtractDomain(resource, ref position);
				rname = Codec.ExtractDomain(resource, ref position);
				serial = Codec.ExtractUInt32(resource, ref position);
				refresh = Codec.ExtractUInt32(resource, ref position);
				retry = Codec.ExtractUInt32(resource, ref position);
				expire = Codec.ExtractUInt32(resource, ref position);
				minimum = Codec.ExtractUInt32(resource, ref position);
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing SOA Record"), ex);
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText(@"{0} SOA MName {1} RName {2} Serial {3} Refresh {4} Retry {5} Expire {6} Minimum {7}"),
				Name, mname, rname, serial, refresh, retry, expire, minimum);
		}
	}
}

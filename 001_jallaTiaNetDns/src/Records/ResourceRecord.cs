/*
 * Base for every record type: it holds the common header values and the raw data bytes, and tracks
 * expiry against the local clock. Subclasses override the three-argument ParseResourceData and
 * call the four-argument form. Passing increment false keeps position at the data start for their
 * own reads, and true lets them parse from the rdata copy. CalculateExpirationDate must run before
 * Expired, TimeToRefresh and CalculateTimeToLive give meaningful results, because expires starts
 * at DateTime.MinValue.
 */
using System;
using System.Xml.Serialization;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns.Records
{
	public class ResourceRecord
	{
		internal QueryType queryType;
		internal QueryClass queryClass;
		internal string name = null;
		internal uint ttl = 0;
		internal int rdatalength = 0;
		internal byte[] rdata = null;
		internal DateTime expires = DateTime.MinValue;

		public ResourceRecord()
		{
		}

		[XmlAttribute("QType")]
		public QueryType QueryType {
			get {
				return queryType;
			}
			set {
				queryType = value;
			}
		}

		[XmlAttribute("QClass")]
		public QueryClass QueryClass {
			get {
				return queryClass;
			}
			set {
				queryClass = value;
			}
		}

		[XmlAttribute]
		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}


		[XmlAttribute, CLSCompliant(false)]
		public uint TTL {
			get {
				return ttl;
			}
			set {
				ttl = value;
			}
		}

		[XmlAttribute("Length")]
		public int DataLength {
			get {
				return rdatalength;
			}
			set {
				rdatalength = value;
			}
		}

		[XmlElement(ElementName = "Data", DataType = "hexBinary")]
		public byte[] ResourceData {
			get {
				return rdata;
			}
			set {
				rdata = value;
			}
		}

		public TimeSpan TimeToLive {
			get {
				// One tick is 100 ns, so a second is 10,000,000 ticks. A TTL of 300 gives
				// 3,000,000,000 ticks, which is five minutes.
				return new TimeSpan(ttl * 10000000L);
			}
		}

		[XmlAttribute(AttributeName = "Expires", DataType = "dateTime")]
		public DateTime Expires {
			get {
				return expires;
			}
			set {
				expires = value;
			}
		}

		public TimeSpan TimeToRefresh {
			get	{
				if (expires > DateTime.Now) {
					return expires.Subtract(DateTime.Now);
				}
				return new TimeSpan(0);
			}
		}

		public bool Expired {
			get {
				return DateTime.Now >= expires;
			}
		}

		/// <summary>
		/// Record types that do not override this, such as NullRecord, keep the raw bytes and skip
		/// past them.
		/// </summary>
		protected internal virtual void ParseResourceData(byte[] resource, ref int position, int length) { ParseResourceData(resource, ref position, length, true); }
		protected internal virtual void ParseResourceData(byte[] resource, ref int position, int length, bool increment) {
			try {
				rdata = new byte[length];
				Buffer.BlockCopy(resource, position, rdata, 0, length);
				if (increment) position += length;
			}
			catch (Exception ex) {
				throw new Exception(Locale.GetText("Error parsing resource record"), ex);
			}
		}

		public void CalculateExpirationDate() { expires = DateTime.Now.Add(TimeToLive); }
		public void CalculateTimeToLive() {
			if (DateTime.Now < expires) {
				TimeSpan delta = expires.Subtract(DateTime.Now);
				// The cast drops the fraction, so 299.7 seconds left becomes a TTL of 299.
				ttl = (uint) delta.TotalSeconds;
			} else {
				ttl = 0;
			}
		}

		public override string ToString() {
			return String.Format(Locale.GetText("{0} - Type {1}, TTL {2} - "), Name,
				queryType, ttl);
		}
	}
}

/*
 * Holds the list of MXServer results for one domain, together with facts about the lookup: a
 * success flag, a count of exchangers, the DNS request time and the DNS servers used. ToString and
 * FromString round-trip the collection as text through Serializer. DNSRequestTimeSpan and
 * DNSServers carry XmlIgnore, so they are lost on that round trip. Sort orders entries by
 * exchanger host name through MXServerNameComparer.
 */
namespace jallaTia.Net.Mail.MXValidate
{
	using System;
    using System.Collections;
	using System.Xml.Serialization;
  using jallaTia.Net.Dns;
  using jallaTia.Net.Dns.Records;
  using jallaTia.Net.Net;

  public class MXServerCollection:CollectionBase
	{
		
        public MXServerCollection()
		{
		}


		public MXServer this[int index]
		{
			get
			{
				return (MXServer) base.InnerList[index];
			}
			set
			{
				base.InnerList[index] = value;
			}
		}


		[XmlAttribute("name")]
		public string Domain
		{
			get
			{
				return m_strDomain;
			}
			set
			{
				m_strDomain = value;
			}
		}

    [XmlAttribute("success")]
    public bool Success
    {
      get
      {
        return m_bSuccessful;
      }
      set
      {
        m_bSuccessful = value;
      }
    }

    [XmlAttribute("exchange-count")]
    public int ExchangeCount
    {
      get
      {
        // Reports the larger of the stored count and the actual list size. A stored 0 with 3
        // servers reports 3, and a stored 5 with 2 servers reports 5.
        return  Math.Max(m_iExchangeCount, this.InnerList.Count);
      }
      set
      {
        m_iExchangeCount = value;
      }
    }

    [XmlIgnore]
    public TimeSpan DNSRequestTimeSpan
    {
      get
      {
        return m_tsDNSRequestTimeSpan;
      }
      set
      {
        m_tsDNSRequestTimeSpan = value;
      }
    }


    [XmlIgnore]
    public DNSServer[] DNSServers
    {
      get
      {
        return m_DNSServers;
      }
      set
      {
        m_DNSServers = value;
      }
    }


		public int Add(MXServer value)
		{
			return base.InnerList.Add(value);
		}
    
    /// <summary>
    /// Builds one MXServer per record, all resolving addresses through the same resolver. Unlike
    /// the single-item Add, it returns the number of records, not an index. A null array throws in
    /// the foreach.
    /// </summary>
    public int Add(MXRecord[] mxRecords, DnsResolver dnsResolver, bool issueIPAddressResolve)
    {
      foreach (MXRecord mxRec in mxRecords)
        this.Add(new MXServer(mxRec, dnsResolver, issueIPAddressResolve));
     
      return mxRecords.Length;
    }

		/// <summary>
		/// Determines whether the specified value is in the MXServerCollection.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool Contains(MXServer value)
		{
			return base.InnerList.Contains(value);
		}

		/// <summary>
		/// Deserializes a string into a MXServerCollection.
		/// </summary>
		/// <param name="s">String representation of an MXServerCollection.</param>
		/// <returns></returns>
		public static MXServerCollection FromString(string s)
		{
			// The result of Serializer.Deserialize is cast, so text that does not describe an
			// MXServerCollection fails at the cast.
			return (MXServerCollection) Serializer.Deserialize(typeof(MXServerCollection), s);
		}

		/// <summary>
		/// Returns MXServerCollection object index value if value is found within the MXServerCollection.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public int IndexOf(MXServer value)
		{
			return base.InnerList.IndexOf(value);
		}

    public void Sort()
    {
      // The sort is in place and goes by host name, ignoring case, not by preference; null entries
      // come first.
      base.InnerList.Sort(MXServerNameComparer.GetInstance());
    }

		/// <summary>
		/// Serializes this MXServerCollection into a string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Returns the serialized text rather than a readable summary, which makes it the
			// counterpart of FromString.
			return Serializer.Serialize(this);
		}


		private string m_strDomain;
    private int m_iExchangeCount;
    private TimeSpan m_tsDNSRequestTimeSpan;
    private bool m_bSuccessful;
    /// <summary>
    /// Starts as an empty array, so reading DNSServers on a fresh or deserialized collection does
    /// not yield null.
    /// </summary>
    private DNSServer[] m_DNSServers = new DNSServer[]{};
	}
}

using System;
using System.Collections;
using jallaTia.Net.Dns.Records;

namespace jallaTia.Net.Dns
{
	/// <summary>
	/// The resource records of one section of a dns response.
	/// </summary>
	public class RecordCollection : CollectionBase
	{
		private DnsResolver resolver;

		/// <summary>
		/// initializes a new collection owned by the given resolver
		/// </summary>
		public RecordCollection(DnsResolver resolver)
		{
			this.resolver = resolver;
		}

		/// <summary>
		/// Gets the resolver that filled this collection
		/// </summary>
		public DnsResolver Resolver {get{return this.resolver;}}

		/// <summary>
		/// Gets or sets the record at the given index
		/// </summary>
		public ResourceRecord this[int index]
		{
			get{return (ResourceRecord)InnerList[index];}
			set{InnerList[index] = value;}
		}

		/// <summary>
		/// Adds a record
		/// </summary>
		public int Add(ResourceRecord record)
		{
			return InnerList.Add(record);
		}

		/// <summary>
		/// Gets the records of the given type
		/// </summary>
		public ArrayList SelectRecordsOf(QueryType queryType)
		{
			ArrayList records = new ArrayList();

			foreach(ResourceRecord record in InnerList)
			{
				if(queryType == QueryType.ALL || record.QueryType == queryType)
				{
					records.Add(record);
				}
			}

			return records;
		}
	}
}

/*
 * Maps string keys to Guid values in a hashtable, with lookup by key or by value.
 */
using System;
using System.Collections;

namespace BRIRATOR.Utilities.Collections
{
	public class GuidDictionary : DictionaryBase
	{
		public void Add(string key, Guid guid)
		{
			// Throws on a duplicate key, whereas the indexer setter overwrites.
			InnerHashtable.Add(key, guid);
		}

		public Guid this[string key]
		{
			get
			{
				object o = InnerHashtable[key];
				// A missing key reads as Guid.Empty instead of throwing, so use Contains to tell
				// it from a stored Guid.Empty.
				if (o == null)
					return Guid.Empty;
				else
					return (Guid)o;
			}
			set
			{
				InnerHashtable[key] = value;
			}
		}

		public bool Contains(string key)
		{
			return InnerHashtable.Contains(key);
		}

		public bool Contains(Guid guid)
		{
			return InnerHashtable.ContainsValue(guid);
		}

		public void Remove(string key)
		{
			InnerHashtable.Remove(key);
		}
	}
}

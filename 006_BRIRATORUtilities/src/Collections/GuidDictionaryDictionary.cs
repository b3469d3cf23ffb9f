/*
 * Maps string keys to GuidDictionary instances, giving a two-step lookup from a key to an inner
 * key to a Guid.
 */
using System;
using System.Collections;

namespace BRIRATOR.Utilities.Collections
{
	public class GuidDictionaryDictionary : System.Collections.DictionaryBase
	{
		public void Add(string key, GuidDictionary guidDictionary)
		{
			// Throws on a duplicate key.
			this.InnerHashtable.Add(key, guidDictionary);
		}

		public GuidDictionary this[string key]
		{
			get
			{
				// The as cast yields null for a missing key, unlike GuidDictionary, which yields
				// Guid.Empty.
				return this.InnerHashtable[key] as GuidDictionary;
			}
			set
			{
				this.InnerHashtable[key] = value;
			}
		}

		public bool Contains(string key)
		{
			return this.InnerHashtable.Contains(key);
		}

		public void Remove(string key)
		{
			this.InnerHashtable.Remove(key);
		}
	}
}

/*
 * A list of Guid values built on CollectionBase, with a typed indexer, lookup and export to an
 * array.
 */
using System;
using System.Collections;

namespace BRIRATOR.Utilities.Collections
{
	public class GuidCollection : System.Collections.CollectionBase
	{
		public void Add(Guid guid)
		{
			this.InnerList.Add(guid);
		}

		public Guid this[int index]
		{
			get
			{
				return (Guid)this.InnerList[index];
			}
			set
			{
				this.InnerList[index] = value;
			}
		}

		public bool Contains(Guid guid)
		{
			return this.InnerList.Contains(guid);
		}

		public int IndexOf(Guid guid)
		{
			return this.InnerList.IndexOf(guid);
		}

		public void Remove(Guid guid)
		{
			// Goes through RemoveAt so that CollectionBase's remove hooks run. A Guid that is not
			// in the list leaves it unchanged.
			int i = IndexOf(guid);
			if (i != -1)
				this.RemoveAt(i);
		}

		public Guid[] ToArray()
		{
			// An empty collection yields an empty array.
			return (Guid[])this.InnerList.ToArray(typeof(Guid));
		}
	}
}

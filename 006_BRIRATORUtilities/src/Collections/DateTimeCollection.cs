/*
 * Stores DateTime values, boxed, in the inner list; Contains and Remove match them by DateTime
 * equality.
 */
using System;
using System.Collections;

namespace BRIRATOR.Utilities.Collections
{
	public class DateTimeCollection : System.Collections.CollectionBase
	{
		public void Add(DateTime dateTime)
		{
			this.InnerList.Add(dateTime);
		}

		public bool Contains(DateTime dateTime)
		{
			return this.InnerList.Contains(dateTime);
		}

		public void Remove(DateTime dateTime)
		{
			// Removes only the first equal entry, and an absent value is ignored.
			this.InnerList.Remove(dateTime);
		}
	}
}

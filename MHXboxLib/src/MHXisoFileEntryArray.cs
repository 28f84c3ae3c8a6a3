/*
 * Typed list of MHXisoFileEntry objects built on CollectionBase, which casts entries when they are
 * read and sorts them in place.
 */
using System;
using System.Collections;

namespace MHXboxLib
{
	public class MHXisoFileEntryArray : CollectionBase
	{
		public MHXisoFileEntryArray()
		{
		}

		public int Add(MHXisoFileEntry value)
		{
			return(InnerList.Add(value));
		}

		public MHXisoFileEntry this[int index]
		{
			get { return((MHXisoFileEntry)(InnerList[index])); }
			set { InnerList[index] = value; }
		}

		public void Sort(IComparer comparer)
		{
			// Reorders the shared inner list directly, so the comparer receives MHXisoFileEntry
			// objects.
			InnerList.Sort(comparer);
		}
	}
}

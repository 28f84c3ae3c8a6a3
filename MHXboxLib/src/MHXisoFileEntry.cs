/*
 * Plain record for one entry in a tree of entries. The constructor creates an empty SubItems, so
 * callers can add children without a null check.
 */
namespace MHXboxLib
{
	public class MHXisoFileEntry
	{
		public string Name;
		public string FullName;
		public long RecordSize;
		public MHXisoFileEntryArray SubItems;

		public long RNode; //right node
		public long LNode; //left node
		public int Attributes;
		public long Size;

		public MHXisoFileEntry()
		{
			this.SubItems = new MHXisoFileEntryArray();
		}
	}
}

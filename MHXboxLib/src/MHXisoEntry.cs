/*
 * Holds the fields of one directory record; countfileiniso fills every field except RecordSize and
 * FileName.
 */
namespace MHXboxLib;

public class MHXisoEntry
{
    public long RecordSize;

    public long RNode;

    public long LNode;

    public long EntrySize;

    public long EntrySector;

    public byte FileNameLength;

    public int Attributes;

    public byte[] FileName;

    public string FileNameString;
}

/*
 * Reads an Xbox disc image: it checks a 20-byte ASCII signature at byte 65536, then walks the
 * directory tree to count files and folders, sum file sizes and, when xbe is set, take the title
 * name and region from a default.xbe. FileIsAXboxFile only checks the signature of a given path,
 * while getfileiniso works on xisofilename, which must be set before the call. getfileiniso opens
 * the stream fields, countfileiniso and ParseXBE read through them, and its finally block closes
 * them. The counters are never reset here, so a second walk on the same instance adds to earlier
 * totals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace MHXboxLib;

public class XisoInfoClass
{
    public long isosize;

    public long isosizekb;

    /// <summary>
    /// Starts true and turns false only when the signature does not match or, in getfileiniso, when
    /// the file ends before the descriptor.
    /// </summary>
    public bool IsAXboxIso = true;

    private FileStream xisofs;

    private StreamReader xisoReader;

    /// <summary>
    /// Absolute offsets of entries already read in the current walk; it is created before and
    /// cleared after each walk.
    /// </summary>
    private HashSet<long> visitedEntries;

    /// <summary>
    /// Sum of EntrySize over every entry that is not a directory.
    /// </summary>
    public long totfilesize;

    public int Nbfiles;

    public int Nbdir;

    public string GameName;

    public string GameRootFolder;

    public string GameFolder;

    public int GameRegion;

    /// <summary>
    /// Must be true before getfileiniso runs, or ParseXBE is never called.
    /// </summary>
    public bool xbe;

    public string xisofilename;

    /// <summary>
    /// Returns true only when the 20 bytes at offset 65536 spell the exact signature; a read that
    /// returns fewer bytes leaves zeros in the buffer, which fail the comparison.
    /// </summary>
    public bool FileIsAXboxFile(string path)
    {
        xisofs = new FileStream(path, FileMode.Open, FileAccess.Read);
        xisoReader = new StreamReader(xisofs);

        try
        {
            xisoReader.BaseStream.Seek(0L, SeekOrigin.End);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception: {0}", ex.ToString());
            Console.WriteLine("Can't read xISO! It is most probably corrupted!");
            xisoReader.Close();
            return false;
        }

        // 65536 is 32 sectors of 2048 bytes.
        xisoReader.BaseStream.Seek(65536L, SeekOrigin.Begin);
        var header = new byte[20];
        if (xisoReader.BaseStream.Read(header, 0, header.Length) != 0)
        {
            string signature = Encoding.ASCII.GetString(header, 0, 20);
            header = null;
            xisoReader.Close();
            if (!signature.Equals("MICROSOFT*XBOX*MEDIA"))
            {
                IsAXboxIso = false;
                return false;
            }

            return true;
        }

        xisoReader.Close();
        return false;
    }

    public void getfileiniso()
    {
        xisofs = new FileStream(xisofilename, FileMode.Open, FileAccess.Read);
        xisoReader = new StreamReader(xisofs);

        try
        {
            try
            {
                xisoReader.BaseStream.Seek(0L, SeekOrigin.End);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: {0}", ex.ToString());
                Console.WriteLine("Can't read xISO! It is most probably corrupted!");
                return;
            }

            xisoReader.BaseStream.Seek(65536L, SeekOrigin.Begin);
            var header = new byte[20];
            if (xisoReader.BaseStream.Read(header, 0, header.Length) != 0)
            {
                string signature = Encoding.ASCII.GetString(header, 0, 20);
                header = null;
                if (!signature.Equals("MICROSOFT*XBOX*MEDIA"))
                {
                    IsAXboxIso = false;
                    return;
                }

                // The four bytes after the signature are the little-endian root directory sector:
                // bytes 21 00 00 00 give sector 33, so the walk starts at offset 67584.
                var buffer = new byte[4];
                int bytesRead = xisoReader.BaseStream.Read(buffer, 0, 4);
                long rootSector = (buffer[3] << 24) + (buffer[2] << 16) + (buffer[1] << 8) + buffer[0];
                buffer = new byte[4];
                bytesRead = xisoReader.BaseStream.Read(buffer, 0, 4);
                // After 20 + 4 + 4 bytes, skipping 8 and 1992 more reaches 2028, so the next
                // 20-byte read ends exactly at 65536 + 2048, the end of the descriptor sector.
                xisoReader.BaseStream.Seek(8L, SeekOrigin.Current);
                xisoReader.BaseStream.Seek(1992L, SeekOrigin.Current);
                buffer = new byte[20];
                bytesRead = xisoReader.BaseStream.Read(buffer, 0, buffer.Length);
                signature = Encoding.ASCII.GetString(buffer, 0, buffer.Length);
                // The signature must also appear at the end of the sector, or the walk is not
                // started.
                if (!signature.Equals("MICROSOFT*XBOX*MEDIA"))
                {
                    Console.WriteLine("Error possible corruption");
                    return;
                }

                buffer = null;
                signature = null;
                visitedEntries = new HashSet<long>();
                // The root entry sits at the start of its table, and the table's sector is passed
                // on so that node offsets can be resolved against it.
                countfileiniso(rootSector * 2048, rootSector);
                visitedEntries = null;
            }
            else
            {
                // The file ends before the descriptor, so it holds no image.
                IsAXboxIso = false;
            }

            // Kilobytes and whole megabytes: a 7,340,032-byte file gives 7168 and 7.
            isosizekb = xisofs.Length / 1024;
            isosize = xisofs.Length >> 20;
        }
        finally
        {
            // Every way out, a rejected or damaged image and an exception included, closes the
            // file.
            xisoReader.Close();
            xisofs.Close();
            xisoReader = null;
            xisofs = null;
        }
        GC.Collect();
    }

    /// <summary>
    /// Reads one record at offset (2-byte left node, 2-byte right node, 4-byte sector, 4-byte size,
    /// attribute byte, name length byte, name), counts it, and then recurses into a directory's own
    /// table and into the right and left nodes of the current table.
    /// </summary>
    private void countfileiniso(long offset, long dtable)
    {
        // Offsets outside the file, or already visited, end the branch, so node links that point
        // back into a branch cannot recurse forever.
        if (offset < 0 || offset >= xisoReader.BaseStream.Length || !visitedEntries.Add(offset))
        {
            return;
        }

        var entry = new MHXisoEntry();

        xisoReader.BaseStream.Seek(offset, SeekOrigin.Begin);
        var buffer = new byte[2];
        xisoReader.BaseStream.Read(buffer, 0, buffer.Length);
        entry.LNode = ((buffer[1] << 8) | buffer[0]);
        xisoReader.BaseStream.Read(buffer, 0, buffer.Length);
        entry.RNode = ((buffer[1] << 8) | buffer[0]);
        buffer = new byte[4];
        xisoReader.BaseStream.Read(buffer, 0, buffer.Length);
        entry.EntrySector = ((buffer[3] << 24) | (buffer[2] << 16) | (buffer[1] << 8) | buffer[0]);
        xisoReader.BaseStream.Read(buffer, 0, buffer.Length);
        entry.EntrySize = ((buffer[3] << 24) | (buffer[2] << 16) | (buffer[1] << 8) | buffer[0]);
        buffer = new byte[1];
        xisoReader.BaseStream.Read(buffer, 0, buffer.Length);
        entry.Attributes = buffer[0];
        xisoReader.BaseStream.Read(buffer, 0, buffer.Length);
        entry.FileNameLength = buffer[0];
        buffer = new byte[entry.FileNameLength];
        xisoReader.BaseStream.Read(buffer, 0, buffer.Length);
        entry.FileNameString = Encoding.ASCII.GetString(buffer, 0, entry.FileNameLength);
        buffer = null;
        // Only an attribute byte of exactly 16 counts as a directory; values such as 17 or 48 are
        // counted as files.
        if (entry.Attributes == 16)
        {
            Nbdir++;
            // A directory whose sector is 0 is counted but not entered.
            if (entry.EntrySector > 0)
            {
                countfileiniso(entry.EntrySector * 2048, entry.EntrySector);
            }
        }
        else
        {
            Nbfiles++;
            totfilesize += entry.EntrySize;

            // The case-sensitive suffix matches both default.xbe and Default.xbe; each match is
            // parsed and overwrites GameName, GameFolder and GameRegion.
            if (xbe && entry.FileNameString.EndsWith("efault.xbe"))
            {
                ParseXBE(entry);
            }
        }

        if (entry.RNode != 0)
        {
            // Node values count 4-byte units from the start of the current table: table sector 33
            // and RNode 5 give 67584 + 20 = 67604.
            countfileiniso(dtable * 2048 + entry.RNode * 4, dtable);
        }

        if (entry.LNode != 0)
        {
            countfileiniso(dtable * 2048 + entry.LNode * 4, dtable);
        }
    }

    /// <summary>
    /// Copies the executable into memory, reads the certificate offset from the image at header
    /// byte 280, marshals the certificate struct, and derives the title, a folder name and the
    /// region from it.
    /// </summary>
    private void ParseXBE(MHXisoEntry cur)
    {
        // Rejects entries whose data would run past the end of the image: sector 100 with size
        // 5000 needs a file of at least 209,800 bytes.
        if (cur.EntrySize < 0 || cur.EntrySector < 0 ||
            cur.EntrySector * 2048 + cur.EntrySize > xisoReader.BaseStream.Length)
        {
            return;
        }

        xisoReader.BaseStream.Seek(cur.EntrySector * 2048, SeekOrigin.Begin);
        long xbeOffset = cur.EntrySector * 2048;
        int chunkSize = 4096;
        var buffer = new byte[chunkSize];
        var remaining = (int)cur.EntrySize;
        var xbeStream = new MemoryStream(remaining);
        // A 10,000-byte file is copied as two full 4096-byte chunks and a last read of 1808 bytes.
        while (remaining > 0)
        {
            if (remaining > chunkSize)
            {
                remaining -= chunkSize;
                xisoReader.BaseStream.Read(buffer, 0, buffer.Length);
                xbeStream.Write(buffer, 0, buffer.Length);
            }
            else
            {
                xisoReader.BaseStream.Read(buffer, 0, remaining);
                xbeStream.Write(buffer, 0, remaining);
                remaining -= remaining;
            }
        }

        xbeStream.Seek(280L, SeekOrigin.Begin);
        xisoReader.BaseStream.Seek(xbeOffset + 280, SeekOrigin.Begin);
        buffer = new byte[2];
        xisoReader.BaseStream.Read(buffer, 0, buffer.Length);
        // A two-byte little-endian value, used as the certificate's offset from the start of the
        // executable.
        int certOffset = (buffer[1] << 8) | buffer[0];
        xisoReader.BaseStream.Seek(xbeOffset + certOffset, SeekOrigin.Begin);
        var certificate = default(XBECertificate);
        // The buffer is the struct's marshalled size; it is copied to unmanaged memory, converted
        // with PtrToStructure, and the memory is freed at once.
        buffer = new byte[Marshal.SizeOf(certificate)];
        xisoReader.BaseStream.Read(buffer, 0, buffer.Length);
        int certSize = buffer.Length;
        IntPtr certPtr = Marshal.AllocHGlobal(certSize);
        Marshal.Copy(buffer, 0, certPtr, certSize);
        certificate = (XBECertificate)Marshal.PtrToStructure(certPtr, typeof(XBECertificate));
        Marshal.FreeHGlobal(certPtr);
        xisoReader.BaseStream.Seek(xbeOffset + 12, SeekOrigin.Begin);
        buffer = new byte[80];
        xisoReader.BaseStream.Read(buffer, 0, buffer.Length);
        Encoding unicode = Encoding.Unicode;
        Encoding ascii = Encoding.ASCII;
        // A title shorter than the field ends at its first null character.
        string titleName = unicode.GetString(certificate.m_title_name).Split('\0')[0];
        byte[] unicodeBytes = unicode.GetBytes(titleName);
        // Characters outside ASCII become '?' in this conversion, so a title "Café" gives "Caf?".
        byte[] asciiBytes = Encoding.Convert(unicode, ascii, unicodeBytes);
        var titleChars = new char[ascii.GetCharCount(asciiBytes, 0, asciiBytes.Length)];
        ascii.GetChars(asciiBytes, 0, asciiBytes.Length, titleChars, 0);
        var folderChars = new char[ascii.GetCharCount(asciiBytes, 0, asciiBytes.Length)];
        // Punctuation becomes a space in the folder name: "Halo: CE" gives "Halo  CE".
        for (int index = 0; index < titleChars.Length; index++)
        {
            if (!char.IsPunctuation(titleChars[index]))
            {
                folderChars[index] = titleChars[index];
            }
            else
            {
                folderChars[index] = ' ';
            }
        }

        GameName = new string(titleChars);
        GameFolder = new string(folderChars);
        // The region is the 16-bit little-endian value 160 bytes into the certificate, read from
        // the in-memory copy.
        xbeStream.Seek(certOffset, SeekOrigin.Begin);
        xbeStream.Seek(160L, SeekOrigin.Current);
        buffer = new byte[2];
        xbeStream.Read(buffer, 0, buffer.Length);
        GameRegion = (buffer[1] << 8) | buffer[0];
        buffer = null;
        unicode = null;
        ascii = null;
        titleName = null;
        asciiBytes = null;
        unicodeBytes = null;
        folderChars = null;
        titleChars = null;
        xbeStream.Seek(368L, SeekOrigin.Current);
        var headerField = new byte[4];
        xbeStream.Read(headerField, 0, headerField.Length);
        xbeStream.Seek(372L, SeekOrigin.Current);
        var sizeBytes = new byte[4];
        xbeStream.Read(sizeBytes, 0, sizeBytes.Length);
        int sectionSize = (sizeBytes[3] << 24) + (sizeBytes[2] << 16) + (sizeBytes[1] << 8) + sizeBytes[0];
        // A negative size, or one larger than the copied executable, becomes 0, so the array below
        // cannot exceed the file's size.
        if (sectionSize < 0 || sectionSize > xbeStream.Length)
        {
            sectionSize = 0;
        }
        xbeStream.Seek(sectionSize, SeekOrigin.Current);
        var sectionData = new byte[sectionSize];
        xbeStream.Read(sectionData, 0, sectionData.Length);
        var sectionStream = new MemoryStream();
        sectionStream.Write(sectionData, 0, sectionSize);
        sectionStream.Close();
        xbeStream.Close();
        xbeStream = null;
    }
}

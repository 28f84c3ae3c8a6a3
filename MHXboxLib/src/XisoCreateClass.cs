using System;
using System.Text;
using System.IO;

namespace MHXboxLib
{
    /// <summary>
    /// Builds an image from a folder tree. It writes a 2048-byte header at 0x10000 and the root
    /// directory table at sector 0x108, then each item's data. Every table and every file starts on
    /// a 2048-byte sector. Abort is a flag that is checked between files and between read chunks.
    /// </summary>
    public class XisoCreateClass
    {



        /// <summary>
        /// Written twice in the header block, once at its start and once as its last 20 bytes, so
        /// both places must keep the same text.
        /// </summary>
        private const string HEADERDATA = "MICROSOFT*XBOX*MEDIA";
        private const Int32 HEADERSIZE = 20;
        /// <summary>
        /// The header block starts at byte 65536, which is sector 32 of 2048 bytes.
        /// </summary>
        private const Int32 HEADEROFF = 65536;
        private const Int32 BUFFERSIZE = 262144;
        /// <summary>
        /// Sector 0x108 is 264, at byte 264 * 2048 = 0x84000. WriteHeader seeks there and returns
        /// this sector.
        /// </summary>
        private const Int64 ROOTSECTOR = 0x108;

        private long _totalSize = 0;
        private int m_nrOfFiles = 0;
        private int m_nrOfDirectories = 0;

        public StartProcessWritingFile OnStartWritingFile;
        public WritingFile OnWritingFile;


        public StartProcessOfItem OnStartProcessItem;

        public StartCreationOfXISO OnStartCreationOfXISO;

        protected FileStream xisofs;
        protected StreamWriter xisoWriter;

        private bool m_Abort = false;


        MHXisoFileEntryArray items;


        private int currentItemNr = 1;


        /// <summary>
        /// Creates the new XISO class object
        /// </summary>
        public XisoCreateClass()
        {


        }


        public void Abort()
        {
            m_Abort = true;
        }


        public bool Aborted
        {
            get
            {
                return m_Abort;
            }
        }



        #region Helper Functions


        /// <summary>
        /// Determines the position on the next sector boundary
        /// </summary>
        protected Int64 NextSector(Int64 offset)
        {
            // Always moves forward by at least one sector, even when already on a boundary: 4000
            // becomes 4096, and 4096 becomes 6144.
            return ((offset / 2048) * 2048) + 2048;
        }

        /// <summary>
        /// Same result as the % operator on Int64 with truncating division, for example Mod(4100,
        /// 2048) = 4.
        /// </summary>
        protected Int64 Mod(Int64 first, Int64 second)
        {
            return first - (second * (first / second));
        }


        /// <summary>
        /// Rounds a byte count up to whole sectors: 0 gives 0, 2048 gives 1 and 2049 gives 2.
        /// </summary>
        protected Int64 OffsetToSector(Int64 Offset)
        {
            if (Mod(Offset, 2048) != 0)
                return (Offset / 2048) + 1;
            else
                return (Offset / 2048);
        }


        /// <summary>
        /// Size in bytes of a directory table laid out exactly as ProcessItems writes it. Each
        /// record is 14 bytes plus the name, padded to a multiple of 4, and no record crosses a
        /// sector. For names "a" and "bb": 15 is padded to 16, then 16 + 16 = 32. An empty list
        /// gives 0.
        /// </summary>
        protected Int64 GetDirectorySize(MHXisoFileEntryArray directory)
        {
            Int64 directorySize = 0;

            Int64 recordSize;


            for (int i = 0; i < directory.Count; i++)
            {

                MHXisoFileEntry file = directory[i];

                recordSize = 14 + file.Name.Length;


                // A record that does not fit in what is left of the current sector starts at the
                // next one. When directorySize is already on a boundary this never triggers, since
                // a record is at most 14 + 255 bytes.
                if ((2048 - Mod(directorySize, 2048)) < recordSize)
                {
                    directorySize = NextSector(directorySize);
                }

                directorySize += recordSize;

                //align record to 32 bit boundary
                if (Mod(directorySize, 4) != 0)
                {
                    directorySize = directorySize + 4 - Mod(directorySize, 4);
                }



                // need to detect the next record and see if we need to jump to the next sector.
                // Otherwise we overrun a sector boundary with out knowing.
                if (i != directory.Count - 1)
                {
                    recordSize = 14 + directory[i + 1].Name.Length;

                    if ((2048 - Mod(directorySize, 2048)) < recordSize)
                    {
                        directorySize = NextSector(directorySize);
                    }
                }
            }

            return directorySize;
        }




        /// <summary>
        /// Recursively fills currentItems. Directories are added with Size 0 before their children
        /// are read, and only file lengths are added to _totalSize. Each level is sorted with
        /// MHXisoComparer once both loops have filled it.
        /// </summary>
        protected void CreateItemsArray(DirectoryInfo directory, MHXisoFileEntryArray currentItems)
        {

            foreach (DirectoryInfo di in directory.GetDirectories())
            {

                MHXisoFileEntry fileEntry = new MHXisoFileEntry();

                fileEntry.Attributes = (int)di.Attributes;
                fileEntry.FullName = di.FullName;
                fileEntry.Name = di.Name;
                fileEntry.Size = 0;


                currentItems.Add(fileEntry);


                CreateItemsArray(di, fileEntry.SubItems);

            }


            // get files we are going to add
            foreach (FileInfo fi in directory.GetFiles())
            {

                MHXisoFileEntry fileEntry = new MHXisoFileEntry();

                fileEntry.FullName = fi.FullName;
                fileEntry.Name = fi.Name;
                fileEntry.Attributes = (int)fi.Attributes;
                fileEntry.Size = fi.Length;

                _totalSize += fi.Length;

                currentItems.Add(fileEntry);


            }

            // sort directories by path
            currentItems.Sort(new MHXisoComparer());


        }






        /// <summary>
        /// Header layout at 0x10000: a 20-byte signature, a 4-byte root sector, a 4-byte root table
        /// size, an 8-byte FILETIME and 1992 zero bytes, then the signature again. 20 + 4 + 4 + 8 +
        /// 1992 + 20 = 2048, one full sector.
        /// </summary>
        protected int WriteHeader(long rootDirectorySize)
        {
            // xisoWriter wraps xisofs, so seeking its BaseStream moves the same stream that the
            // following Write calls use.
            xisoWriter.BaseStream.Seek(HEADEROFF, SeekOrigin.Begin);

            //Write Header Data
            byte[] headerData = Encoding.ASCII.GetBytes(HEADERDATA);
            xisofs.Write(headerData, 0, headerData.Length);


            byte[] filedata = BitConverter.GetBytes(ROOTSECTOR);
            // Only the low-order 4 bytes of the 8-byte value are written on a little-endian
            // machine. The same applies to the table size below.
            xisofs.Write(filedata, 0, 4);



            xisofs.Write(BitConverter.GetBytes(rootDirectorySize), 0, 4);


            filedata = BitConverter.GetBytes(System.DateTime.Now.ToFileTime());

            xisofs.Write(filedata, 0, filedata.Length);


            // Write 1992 bytes of zeros
            headerData = new byte[1992];

            xisofs.Write(headerData, 0, 1992);




            // write XBOX HEADER
            // Write Header Data
            headerData = Encoding.ASCII.GetBytes(HEADERDATA);
            xisofs.Write(headerData, 0, headerData.Length);

            // seek to past iso contents.. this is done only to keep things alignment correct.
            // This will be the same offset that we seek to and start making entries later anyway.
            xisofs.Seek(ROOTSECTOR * 2048, SeekOrigin.Begin);

            return (int)ROOTSECTOR;
        }






        protected bool ItemIsDirectory(MHXisoFileEntry itemToTest)
        {
            // 0x10 is the Directory bit of FileAttributes. Other bits set alongside it do not
            // matter here.
            if ((itemToTest.Attributes & 0x0010) == 0x0010)
                return true;
            else
                return false;
        }




        private void SetEndOfFile(long position)
        {
            // Sets the file length to this position, so a later Seek(0, SeekOrigin.End) lands
            // exactly here.
            xisofs.SetLength(position);
        }





        /// <summary>
        /// Writes one directory table and, recursively, everything below it. The first pass gives
        /// each record its padded RecordSize and RNode. The second pass reserves the table sectors,
        /// filled with 0xFF, at the current position. For each item it then appends the data at the
        /// end of the file and goes back to recordOffset to write the 14-byte record plus name.
        /// </summary>
        protected void ProcessItems(MHXisoFileEntryArray directoryList, ref long nextAvailableSector)
        {

            long curDirEntryOffset;

            long recordOffset;

            long recordSize;

            byte[] dataSection;



            if (m_Abort)
                return;


            // An empty directory writes nothing. Its parent gives it sector 0 and size 0.
            if (directoryList.Count == 0)
                return;


            curDirEntryOffset = 0;



            // Generate Offsets first
            for (int i = 0; i < directoryList.Count; i++)
            {

                MHXisoFileEntry fileEntry = directoryList[i];

                recordSize = 14 + fileEntry.Name.Length;


                if ((2048 - Mod(curDirEntryOffset, 2048)) < recordSize)
                {
                    curDirEntryOffset = NextSector(curDirEntryOffset);
                }

                curDirEntryOffset += recordSize;


                //align record to 32 bit boundary
                if (Mod(curDirEntryOffset, 4) != 0)
                {
                    // RecordSize includes the padding: a 3-character name gives 17 bytes, padded
                    // to 20.
                    fileEntry.RecordSize = recordSize + 4 - Mod(curDirEntryOffset, 4);
                    curDirEntryOffset = curDirEntryOffset + 4 - Mod(curDirEntryOffset, 4);
                }
                else
                {
                    fileEntry.RecordSize = recordSize;
                }


                if (i != directoryList.Count - 1)
                {
                    recordSize = 14 + directoryList[i + 1].Name.Length;

                    if ((2048 - Mod(curDirEntryOffset, 2048)) < recordSize)
                    {
                        curDirEntryOffset = NextSector(curDirEntryOffset);
                    }
                }



                //If we are the last entry then we also set to zero. 
                //Otherwise it fails when entry is right before sector boundary
                if (i == directoryList.Count - 1)
                {
                    // RNode 0 ends the chain. LNode is always 0, so each table is a list that the
                    // reader walks through rtable only.
                    fileEntry.RNode = 0x0000;
                }
                else
                {
                    // The offset of the next record inside the table, in 4-byte units: a record
                    // starting at byte 20 gets RNode 5.
                    fileEntry.RNode = curDirEntryOffset / 4;

                }
            }



            // recordOffset is where the next record is written. It starts at the first byte of this
            // table.
            recordOffset = xisofs.Position;


            // A 33-byte table reserves 1 sector.
            Int64 tableSectors = OffsetToSector(GetDirectorySize(directoryList));

            nextAvailableSector += tableSectors;

            // Unused table bytes and record padding keep this 0xFF fill.
            dataSection = new byte[tableSectors * 2048];

            for (int i = 0; i < tableSectors * 2048; i++)
                dataSection[i] = 0xFF;

            xisofs.Write(dataSection, 0, (int)(tableSectors * 2048));


            xisofs.Seek(nextAvailableSector * 2048, SeekOrigin.Begin);

            SetEndOfFile(xisofs.Position);


            MHXisoEntry entry = new MHXisoEntry();

            for (int i = 0; i < directoryList.Count; i++)
            {


                MHXisoFileEntry fileEntry = directoryList[i];

                entry.LNode = 0;
                entry.RNode = fileEntry.RNode;

                if (ItemIsDirectory(fileEntry))
                {
                    // An empty subdirectory gets sector 0 and size 0, and the recursive call
                    // returns without reserving anything.
                    if (fileEntry.SubItems.Count != 0)
                    {
                        entry.EntrySize = GetDirectorySize(fileEntry.SubItems);
                        entry.EntrySector = nextAvailableSector;
                    }
                    else
                    {
                        entry.EntrySize = 0;
                        entry.EntrySector = 0;
                    }
                }
                else
                {
                    entry.EntrySize = fileEntry.Size;
                    entry.EntrySector = nextAvailableSector;
                }


                // Advances by the item's size in whole sectors: a 5000-byte file takes 3.
                nextAvailableSector += OffsetToSector(entry.EntrySize);



                // Convert.ToByte throws OverflowException for a name longer than 255 characters.
                entry.FileNameLength = Convert.ToByte(fileEntry.Name.Length);
                entry.Attributes = fileEntry.Attributes;
                // Encoding.ASCII produces one byte per character, so the byte length equals
                // Name.Length, which is the value used for the record sizes.
                entry.FileName = Encoding.ASCII.GetBytes(fileEntry.Name);


                Console.WriteLine("OffsetDirEntry: " + recordOffset);
                Console.WriteLine("MHXisoEntry.FileName: " + fileEntry.Name);

                currentItemNr++;

                if (OnStartProcessItem != null)
                {
                    OnStartProcessItem(currentItemNr, m_nrOfFiles + m_nrOfDirectories, fileEntry.Size);
                }

                // check to see if we are dealing with a directory or not.  If it is a directory we have to recurse into it
                if (ItemIsDirectory(fileEntry))
                {
                    ProcessItems(fileEntry.SubItems, ref nextAvailableSector);
                }
                else
                {
                    // (2 << 15) - 1 = 65535-byte copy buffer.
                    dataSection = new byte[((2 << 15) - 1)];

                    FileStream fs = new FileStream(fileEntry.FullName, FileMode.Open, FileAccess.Read);
                    try
                    {
                        if (OnStartWritingFile != null)
                        {
                            OnStartWritingFile(fileEntry.Name, fileEntry.Size);
                        }


                        while (fs.Position < fs.Length)
                        {
                            // On abort the image is left incomplete. CreateXiso still flushes and
                            // closes it.
                            if (m_Abort)
                            {
                                return;
                            }

                            int sz = fs.Read(dataSection, 0, dataSection.Length);
                            xisofs.Write(dataSection, 0, sz);


                            if (OnWritingFile != null)
                            {
                                OnWritingFile(fileEntry.Name, fs.Position, fs.Length);
                            }
                        }

                    }
                    finally
                    {
                        // Closed on every way out: the end, an abort or a failure to write the image.
                        fs.Close();
                    }


                    // if we're not at the sector boundary then seek to the next available sector and set EOF
                    if (Mod(xisofs.Position, 2048) != 0)
                    {
                        xisofs.Seek(NextSector(xisofs.Position), SeekOrigin.Begin);
                        SetEndOfFile(xisofs.Position);
                    }
                }

                //if we're not at the sector boundary then seek to the next available sector and set EOF
                if ((2048 - Mod(xisofs.Position, 2048)) < fileEntry.RecordSize)
                {
                    xisofs.Seek(NextSector(xisofs.Position), SeekOrigin.Begin);
                    SetEndOfFile(xisofs.Position);
                }



                //Seek to directory entry
                xisofs.Seek(recordOffset, SeekOrigin.Begin);

                // if we're not at the sector boundary see seek to the next available sector and set EOF
                if ((2048 - Mod(xisofs.Position, 2048)) < fileEntry.RecordSize)
                {
                    // The same no-straddle rule as the first pass, so each record lands at the
                    // offset its predecessor's RNode points to.
                    xisofs.Seek(NextSector(xisofs.Position), SeekOrigin.Begin);
                }


                Console.WriteLine("Writing at : " + xisofs.Position);
                long positionBeforeRecord = xisofs.Position;



                //Write data LNode
                byte[] data;
                // Record layout: 2 bytes LNode, 2 RNode, 4 sector, 4 size, 1 attributes, 1 name
                // length, then the name. This gives the 14 + name length used for every size
                // calculation.
                data = BitConverter.GetBytes(entry.LNode);
                xisofs.Write(data, 0, 2);
                Console.WriteLine("LNode: " + entry.LNode);


                //Write data RNode
                data = BitConverter.GetBytes(entry.RNode);
                xisofs.Write(data, 0, 2);
                Console.WriteLine("RNode: " + entry.RNode);


                //Write data EntrySector
                data = BitConverter.GetBytes(entry.EntrySector);
                xisofs.Write(data, 0, 4);
                Console.WriteLine("EntrySector: " + entry.EntrySector);


                //Write data EntrySize
                data = BitConverter.GetBytes(entry.EntrySize);
                xisofs.Write(data, 0, 4);
                Console.WriteLine("EntrySize: " + entry.EntrySize);


                //Write data Attributes
                data = BitConverter.GetBytes((Int16)(byte)entry.Attributes);
                // Only the low byte of the attributes is stored, which keeps the 0x10 directory
                // bit.
                xisofs.Write(data, 0, 1);
                Console.WriteLine("Attributes: " + entry.Attributes);


                //Write data FileNameLength
                data = BitConverter.GetBytes((Int16)entry.FileNameLength);
                // Writes the first byte of the little-endian Int16, which is the length itself.
                xisofs.Write(data, 0, 1);
                Console.WriteLine("FileNameLength: " + entry.FileNameLength);



                //Write data FileName
                xisofs.Write(entry.FileName, 0, entry.FileName.Length);
                Console.WriteLine("FileName: " + Encoding.ASCII.GetString(entry.FileName, 0, entry.FileName.Length));



                Console.WriteLine("Position: " + xisofs.Position);
                long directoryEntrySize = xisofs.Position - positionBeforeRecord;
                // recordOffset moves by the full padded RecordSize, so the next record starts on a
                // 4-byte boundary. The skipped bytes keep the 0xFF fill.
                recordOffset = xisofs.Position + (fileEntry.RecordSize - directoryEntrySize);

                Console.WriteLine("OffsetDirEntry: " + recordOffset);
                Console.WriteLine("");

                // Goes back to the end of the file, where the next item's data is appended.
                xisofs.Seek(0, SeekOrigin.End);

            }


            // if we're not at the sector boundary then seek to the next available sector and set EOF
            if (Mod(xisofs.Position, 2048) != 0)
            {
                // After the last item the image ends on a sector boundary.
                xisofs.Seek(NextSector(xisofs.Position), SeekOrigin.Begin);
                SetEndOfFile(xisofs.Position);
            }


        }


        /// <summary>
        /// A directory is recognised by its 0x10 bit, as in ItemIsDirectory, whatever other bits
        /// are set alongside.
        /// </summary>
        protected void GetTotalNumberOfFiles(MHXisoFileEntryArray items, ref int nrOfFiles, ref int nrOfDirectories)
        {

            for (int i = 0; i < items.Count; i++)
            {
                // directory
                if (ItemIsDirectory(items[i]))
                {
                    nrOfDirectories++;
                    GetTotalNumberOfFiles(items[i].SubItems, ref nrOfFiles, ref nrOfDirectories);
                }
                else // file
                {
                    nrOfFiles++;
                }
            }


        }

        #endregion









        /// <summary>
        /// Public interface to write our XISO file
        /// </summary>
        /// <param name="outputFileName">the destination name for the xiso</param>
        /// <param name="path">where to start reading the iso</param>
        public void CreateXiso(string outputFileName, string path)
        {


            // Note WriteHeader seeks ahead to the start of the iso contents on the XISO
            items = new MHXisoFileEntryArray();





            // FileMode.Create replaces an existing output file.
            xisofs = new FileStream(outputFileName, FileMode.Create, FileAccess.Write);
            xisoWriter = new StreamWriter(xisofs);




            try
            {
                // find out what items we have to add.. need to then put them into a nice array that can be easier
                // sorted
                CreateItemsArray(new DirectoryInfo(path), items);



                if (OnStartCreationOfXISO != null)
                {
                    OnStartCreationOfXISO(_totalSize);
                }

                if (OnStartProcessItem != null)
                {
                    GetTotalNumberOfFiles(items, ref m_nrOfFiles, ref m_nrOfDirectories);
                    // An empty source folder has no first item, so its size is 0.
                    OnStartProcessItem(1, m_nrOfFiles + m_nrOfDirectories, items.Count > 0 ? items[0].Size : 0);
                }



                // The root table size goes into the header. The tables themselves are sized again
                // inside ProcessItems.
                Int64 rootDirectorySize = GetDirectorySize(items);



                Int64 NextAvailableSector = WriteHeader(rootDirectorySize);


                xisofs.Seek(NextAvailableSector * 2048, SeekOrigin.Begin);


                // Reset to 0 so that the first item reported from ProcessItems is number 1.
                currentItemNr = 0;


                // Go Create the ISO..
                ProcessItems(items, ref NextAvailableSector);
            }
            finally
            {
                // Let this all know to the files are done being written
                xisoWriter.Flush();
                // Also after a failure, so that the output file is released. Closing the writer
                // also closes xisofs, so the next Close has no effect.
                xisoWriter.Close();
                xisofs.Close();
            }


        }
    }
}

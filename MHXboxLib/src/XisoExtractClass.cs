using System;
using System.Net.Sockets;
using System.Collections;
using System.Text;
using System.IO;
using MHFtp;

namespace MHXboxLib
{
    /// <summary>
    /// Reads an image and recreates its tree, either in a local folder or on an FTP server. Each
    /// directory table is walked as a tree: rtable and ltable are offsets in 4-byte units from the
    /// start of the table. For FTP, a first walk builds FileDirlist and a second walk sends the
    /// data, both in the same order.
    /// </summary>
    public class XisoExtractClass
    {
        /// <summary>
        /// Mirrors the on-disc record: 2 + 2 + 4 + 4 + 1 + 1 bytes, then fnamelen bytes of name
        /// with no terminator.
        /// </summary>
        public struct dirent
        {
            public long ltable;
            public long rtable;
            public long sector;
            public long size;
            public int attribs;
            public int fnamelen;
            public string fname;
        }


        private const string HEADERDATA = "MICROSOFT*XBOX*MEDIA";
        private const Int32 HEADERSIZE = 20;
        private const Int32 HEADEROFF = 65536;
        private const Int32 BUFFERSIZE = 262144;


        public ConnectingFTP OnConnectingFTP;
        public ConnectedFTP OnConnectedFTP;


        public StartProcessingOfXISO OnStartProcessingOfXISO;

        public StartProcessWritingFile OnStartWritingFile;
        public WritingFile OnWritingFile;


        public StartProcessOfItem OnStartProcessItem;

        MHFtp.FTPClient ftp;

        /// <summary>
        /// When true, the caller owns ftp, and the finally block in extractiso leaves the
        /// connection open.
        /// </summary>
        bool m_ExternalFTPConnection = false;



        TcpClient client;
        NetworkStream stream;


        FileStream xisofs;
        StreamReader xisoReader;


        // pass informations..
        public int Nbfiles;
        public int Nbdir;
        public string xisofilename;
        public string currentfile;
        public double currentsize;
        public bool docontinue = true;
        public double sendfile;
        public double sendsize;
        public double totsendsize;
        public double sendsizefile;
        private bool hdd;
        /// <summary>
        /// Entries are "D,&lt;path&gt;" for entering a directory and "F,&lt;name&gt;,&lt;size&gt;"
        /// for a file. After a directory's children, its parent's "D," entry is added again.
        /// </summary>
        ArrayList FileDirlist = new ArrayList();

        private XisoInfoClass infoClass;


        private int currentItemNr = 0;


        private bool _boostMode = false;


        private bool m_Abort = false;
        private bool m_ExceptionRaised = false;


        /// <summary>
        /// Polled between records and between 4096-byte chunks. Output already written stays in
        /// place.
        /// </summary>
        public void Abort()
        {
            m_Abort = true;
        }

        /// <summary>
        /// Set only when an ArgumentNullException or SocketException is caught during the FTP
        /// phase. Other exceptions propagate to the caller.
        /// </summary>
        public bool ExceptionRaised
        {
            get
            {
                return m_ExceptionRaised;
            }
        }
        public bool Aborted
        {
            get
            {
                return m_Abort;
            }
        }


        /// <summary>
        /// Inteface for extracting the ISO to the hard drive
        /// </summary>
        /// <param name="XISOFile">The filename of the ISO INCLUDING .iso</param>
        /// <param name="OutputDirectory">The directory in which to extraction the ISO</param>
        /// <param name="GameDirectory">the directory name to create where we dump the files</param>
        public void ExtractIsoToHDD(string XISOFile, string OutputDirectory, string GameDirectory)
        {

            hdd = true;

            extractiso(XISOFile, OutputDirectory, GameDirectory, "", 0, "", "");
        }




        /// <summary>
        /// Inteface for extracting the ISO to the xbox through network
        /// </summary>
        /// <param name="XISOFile">The filename of the ISO INCLUDING .iso</param>
        /// <param name="XBOXDirectory">The directory to dump the files on the xbox</param>
        /// <param name="GameDirectory">The directory name to create where we dump the files on the xbox</param>
        /// <param name="IP">Xbox IP address</param>
        /// <param name="Port">Xbox port to connect to</param> 
        /// <param name="UserName">Xbox ftp username</param>
        /// <param name="Password">Xbox ftp password</param>
        public void ExtractIsoToXBOX(string XISOFile, string XBOXDirectory, string GameDirectory, string IP, int Port, string UserName, string Password)
        {

            hdd = false;

            // This overload opens its own connection with the given login and closes it when
            // extraction ends; a connection or boost mode given to an earlier call is not used.
            m_ExternalFTPConnection = false;
            _boostMode = false;
            extractiso(XISOFile, XBOXDirectory, GameDirectory, IP, Port, UserName, Password);
        }



        /// <summary>
        /// Inteface for extracting the ISO to the xbox through network
        /// </summary>
        /// <param name="XISOFile">The filename of the ISO INCLUDING .iso</param>
        /// <param name="XBOXDirectory">The directory to dump the files on the xbox</param>
        /// <param name="GameDirectory">The directory name to create where we dump the files on the xbox</param>
        /// <param name="ftp">An already logged int and setup io MHFtp.FTPClient class that will be used </param>
        /// <param name="boostMode">True if using X3011 xboxboostenabled boostmode</param> 
        public void ExtractIsoToXBOX(string XISOFile, string XBOXDirectory, string GameDirectory, MHFtp.FTPClient ftp, bool boostMode)
        {
            // Boost mode needs the caller's connection, so the other overload turns it off.
            _boostMode = boostMode;

            this.ftp = ftp;
            m_ExternalFTPConnection = true;

            hdd = false;

            // With an external connection, the host and port are used only for the connection
            // events, which this path does not raise.
            extractiso(XISOFile, XBOXDirectory, GameDirectory, ftp.RemoteHost, ftp.PortNumber, "", "");
        }


        #region OldISOExtractClass


        /// <summary>
        /// main function to extract the xiso, it call function next() to process all the entries bit by bit.
        /// </summary>
        /// <param name="xisofile"></param>
        /// <param name="xboxdir"></param>
        /// <param name="gamedir"></param>
        /// <param name="IP"></param>
        /// <param name="port"></param>
        /// <param name="user"></param>
        /// <param name="pass"></param>
        public void extractiso(string xisofile, string xboxdir, string gamedir, string IP, int port, string user, string pass)
        {
            // Each extraction starts afresh, whatever an earlier one on this instance left.
            m_Abort = false;
            m_ExceptionRaised = false;
            currentItemNr = 0;
            FileDirlist.Clear();

            // infoClass supplies the Nbdir and Nbfiles totals used in every progress event.
            infoClass = new XisoInfoClass();
            infoClass.xisofilename = xisofile;
            infoClass.getfileiniso();

            if (OnStartProcessingOfXISO != null)
            {
                OnStartProcessingOfXISO(infoClass);
            }



            //Files info gestion -------------------------
            xisofilename = xisofile;
            xisofs = new System.IO.FileStream(xisofile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            xisoReader = new StreamReader(xisofs);

            sendsize = 0;
            sendfile = 0;
            sendsizefile = 0;
            //--------------------------------------------


            //hdd gestion--------------------------------
            if (hdd)
            {
                // Changes the process-wide current directory. All later local paths are relative
                // to it, so other code in the process sees the change too.
                System.IO.Directory.SetCurrentDirectory(xboxdir);
                System.IO.Directory.CreateDirectory(gamedir);
                System.IO.Directory.SetCurrentDirectory(gamedir);
            }
            //-------------------------------------------		


            //go to special address stored in iso to find where files are--------------
            xisoReader.BaseStream.Seek(HEADEROFF, System.IO.SeekOrigin.Begin); //on se deplace à position 0x10000

            //On vérifie le header next with Data Section----------->>>
            byte[] buff = new byte[HEADERSIZE];
            int rd = xisoReader.BaseStream.Read(buff, 0, buff.Length);
            if (rd != 0)
            {
                string name = Encoding.ASCII.GetString(buff, 0, HEADERSIZE);
                buff = null;

                if (!(name.Equals(HEADERDATA)))
                {
                    Console.WriteLine("Error file doesnt appear to be a xbox iso image");
                    xisoReader.Close();
                    return;
                }

                //On se déplace au debut de l'entrée principale du RootEntry--------------->>>
                byte[] buff2 = new byte[4];
                rd = xisoReader.BaseStream.Read(buff2, 0, 4);
                // Little-endian 32-bit root sector. The bytes 08 01 00 00 give 264, which puts the
                // root table at 264 * 2048 = 0x84000.
                long offset = (buff2[3] << 24) + (buff2[2] << 16) + (buff2[1] << 8) + (buff2[0]);

                buff2 = new byte[4];
                rd = xisoReader.BaseStream.Read(buff2, 0, 4);
                long filesize = (buff2[3] << 24) + (buff2[2] << 16) + (buff2[1] << 8) + (buff2[0]);

                //skip the time stamp
                xisoReader.BaseStream.Seek(8, System.IO.SeekOrigin.Current);


                //go to end of 2048
                xisoReader.BaseStream.Seek(1992, System.IO.SeekOrigin.Current);





                // Read back 0x20 header used by xbox to check XGD media
                buff2 = new byte[HEADERSIZE];
                rd = xisoReader.BaseStream.Read(buff2, 0, buff2.Length);

                name = Encoding.ASCII.GetString(buff2, 0, buff2.Length);

                if (!(name.Equals(HEADERDATA)))
                {
                    Console.WriteLine("Error possible corruption?");
                    xisoReader.Close();
                    return;
                }
                buff2 = null;
                name = null;



                if (hdd)
                {
                    // dtable is the sector of the table that holds this record, needed to resolve
                    // its rtable and ltable offsets.
                    this.handlinghdd(offset * 0x800, offset);
                    // Steps back out of gamedir into xboxdir.
                    System.IO.Directory.SetCurrentDirectory("..");
                }
                else
                {
                    // Paths are joined by plain concatenation, so xboxdir must end with a
                    // separator. The game directory is the first list entry.
                    FileDirlist.Add("D," + xboxdir + gamedir);
                    // The list is built before connecting because boost mode announces its count
                    // up front.
                    this.handlingftplist(offset * 0x800, offset, xboxdir + gamedir, xboxdir + gamedir);
                }



                if (!hdd)
                {

                    try
                    {

                        if (!m_ExternalFTPConnection)
                        {
                            if (OnConnectingFTP != null)
                            {
                                OnConnectingFTP(IP, port);
                            }
                            ftp = new MHFtp.FTPClient(IP, port);
                            if (OnConnectedFTP != null)
                            {
                                OnConnectedFTP(IP, port);
                            }
                            ftp.Login(user, pass);
                        }

                        ftp.System();

                        // Binary transfer keeps file bytes unchanged.
                        ftp.TransferType = MHFtp.FTPTransferType.Binary;
                        ftp.ConnectMode = MHFtp.FTPConnectMode.PASV;


                        //check boostmode flag, if set it will enable boostmode and xsend
                        //go to xbdm then send the file list and then connect to XSEND
                        if (FtpUsingBoostMode())
                        {
                            ftp.Site("FREEROOTSPACEDISABLE");
                            ftp.Site("BOOST SUPPORTED");
                            // The announced count must equal FileDirlist.Count. FileList returns
                            // the port that receives the raw data.
                            ftp.Site("BOOST START UPLOAD " + FileDirlist.Count);

                            int port2 = ftp.FileList(FileDirlist);
                            // File contents go out back-to-back on this socket with no separator.
                            // The data must therefore follow the order and sizes in FileDirlist,
                            // which handlingftpdata does by walking in the same order as
                            // handlingftplist.
                            client = new TcpClient(ftp.RemoteHost, port2);

                            stream = client.GetStream();
                        }
                        else if (!FtpUsingBoostMode())
                        {
                            //if we are not using boost mode then we need to handle all directory structure from this side.
                            try
                            {
                                // A failed Chdir is taken to mean the directory is missing. It is
                                // created and then entered.
                                ftp.Chdir(xboxdir + gamedir);
                            }
                            catch
                            {
                                ftp.Mkdir(xboxdir + gamedir);
                                ftp.Chdir(xboxdir + gamedir);
                            }
                        }



                        handlingftpdata(offset * 0x800, offset);


                        if (Aborted)
                        {
                            // Tells the server to drop the running transfer, then reads its reply
                            // so the control channel stays in sync.
                            ftp.Abort();
                            ftp.GetLastReply();
                        }



                        if (FtpUsingBoostMode())
                        {
                            // Reads the reply the server sends once the boost upload ends.
                            ftp.GetLastReply();
                        }
                    }
                    catch (ArgumentNullException e)
                    {
                        m_ExceptionRaised = true;
                        Console.WriteLine("ArgumentNullException: {0}", e);
                    }
                    catch (SocketException e)
                    {
                        m_ExceptionRaised = true;
                        Console.WriteLine("SocketException: {0}", e);
                    }
                    finally
                    {
                        // The boost data socket is always this class's own.
                        if (client != null)
                        {
                            client.Close();
                            client = null;
                        }

                        stream = null;

                        // Only a connection opened here is shut down.
                        if (!m_ExternalFTPConnection)
                        {
                            if (ftp != null)
                            {
                                ftp.QuitXbox();
                                ftp = null;
                            }
                        }
                    }
                }

            }


            xisoReader.Close();
            xisofs.Close();


            xisoReader = null;
            xisofs = null;

            GC.Collect();
        }

        ////Hdd functions---------->>>
        private void handlinghdd(long offset, long dtable)
        {

            if (m_Abort)
                return;


            // docontinue is a second, public way to cancel. Unlike Abort, it is checked only on
            // entry.
            if (!docontinue)
            {
                System.Console.WriteLine("Cancel");
                return;
            }




            //Seek to offset from dvd structure start... check start etc..

            xisoReader.BaseStream.Seek(offset, System.IO.SeekOrigin.Begin);


            dirent CurrentDirEntry;


            byte[] buff2 = new byte[2];
            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            // Fields are little-endian, in the order written by XisoCreateClass.
            CurrentDirEntry.ltable = (buff2[1] << 8 | buff2[0]);

            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            CurrentDirEntry.rtable = (buff2[1] << 8 | buff2[0]);


            buff2 = new byte[4];
            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            CurrentDirEntry.sector = (buff2[3] << 24 | buff2[2] << 16 | buff2[1] << 8 | buff2[0]);

            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            CurrentDirEntry.size = (buff2[3] << 24 | buff2[2] << 16 | buff2[1] << 8 | buff2[0]);


            buff2 = new byte[1];
            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            CurrentDirEntry.attribs = buff2[0];

            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            CurrentDirEntry.fnamelen = buff2[0];

            //Here, no '\0' is added after CurrentDirEntry.fname
            buff2 = new byte[CurrentDirEntry.fnamelen];
            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            CurrentDirEntry.fname = Encoding.ASCII.GetString(buff2, 0, CurrentDirEntry.fnamelen);
            buff2 = null;





            currentItemNr++;

            if (OnStartProcessItem != null)
            {
                // Counts every record visited, including those skipped by the name check below.
                OnStartProcessItem(currentItemNr, infoClass.Nbdir + infoClass.Nbfiles, CurrentDirEntry.size);
            }


            // A name that is ".", ".." or contains \, / or : could reach outside the current
            // directory, so that record is skipped. Its rtable and ltable siblings are still
            // walked.
            bool plainName = IsPlainEntryName(CurrentDirEntry.fname);

            if (plainName && CurrentDirEntry.fname != null && CurrentDirEntry.attribs == 0x10)
            {


                System.IO.Directory.CreateDirectory(CurrentDirEntry.fname);
                System.IO.Directory.SetCurrentDirectory(CurrentDirEntry.fname);

                Nbdir++;

                // Sector 0 marks an empty directory, so there is no table to walk.
                if (CurrentDirEntry.sector > 0)
                {
                    handlinghdd(CurrentDirEntry.sector * 0x800, CurrentDirEntry.sector);
                }


                // Restores the current directory before the siblings that follow.
                System.IO.Directory.SetCurrentDirectory("..");
            }
            else if (plainName)
            {
                currentfile = CurrentDirEntry.fname + " [" + CurrentDirEntry.size / 1024 + " KB]";
                totsendsize = CurrentDirEntry.size;
                sendsize = 0;


                if (OnStartWritingFile != null)
                {
                    OnStartWritingFile(CurrentDirEntry.fname, CurrentDirEntry.size);
                }


                extracthdd(CurrentDirEntry);

                sendfile++;
                sendsizefile += CurrentDirEntry.size;

            }

            if (m_Abort)
                return;


            if (CurrentDirEntry.rtable != 0)
            {
                // rtable 5 means the record at byte 5 * 4 = 20 of the same table. dtable stays the
                // table's sector for every sibling.
                handlinghdd(dtable * 0x800 + (CurrentDirEntry.rtable * 4), dtable);
            }

            if (CurrentDirEntry.ltable != 0)
            {
                handlinghdd(dtable * 0x800 + (CurrentDirEntry.ltable * 4), dtable);
            }
        }

        /// <summary>
        /// Copies cur.size bytes from sector * 2048 into cur.fname in the current directory.
        /// Returns false on abort and true otherwise. An IOException is thrown again after the
        /// writer is closed.
        /// </summary>
        private bool extracthdd(dirent cur)
        {
            xisoReader.BaseStream.Seek(cur.sector * 0x800, System.IO.SeekOrigin.Begin);

            FileStream output = null;

            try
            {
                // FileMode.Create overwrites an existing file of the same name.
                output = new FileStream(cur.fname, System.IO.FileMode.Create);
            }
            catch (Exception e)
            {
                throw e;
            }


            // Closing w also closes output, so the later output.Close has no effect.
            BinaryWriter w = new BinaryWriter(output);

            Int32 nBytesRead;
            nBytesRead = 0x1000;



            Byte[] buff = new Byte[nBytesRead];

            Int64 nBytesLeft = cur.size;

            sendsize = 0;

            IOException throwAfterCleanUp = null;
            try
            {

                while (nBytesLeft > 0)
                {
                    if (m_Abort)
                    {
                        w.Close();
                        buff = null;
                        return false;
                    }


                    // Copies in 4096-byte chunks: 10000 bytes go as 4096, 4096 and 1808. Progress
                    // is reported before each chunk.
                    if (nBytesLeft > nBytesRead)
                    {

                        if (OnWritingFile != null)
                            OnWritingFile(cur.fname, (long)sendsize, cur.size);

                        nBytesLeft -= nBytesRead;
                        sendsize += nBytesRead;
                        xisoReader.BaseStream.Read(buff, 0, buff.Length);
                        w.Write(buff);
                    }
                    else
                    {

                        if (OnWritingFile != null)
                            OnWritingFile(cur.fname, (long)sendsize, cur.size);


                        xisoReader.BaseStream.Read(buff, 0, (Int32)nBytesLeft);
                        w.Write(buff, 0, (int)nBytesLeft);
                        nBytesLeft -= nBytesLeft;


                        sendsize += nBytesLeft;
                    }


                }
            }
            catch (IOException e)
            {
                // rethrow after cleanup
                throwAfterCleanUp = e;
            }
            finally
            {
                w.Close();
                buff = null;
            }




            try
            {
                output.Close();
            }
            catch (IOException)
            {
                // This error shouldn't be possible to occur.
                // ignor it
            }



            if (throwAfterCleanUp != null)
                throw throwAfterCleanUp;

            return true;
        }



        ////Ftp functions by making file list---------->>>
        private void handlingftplist(long offset, long dtable, string fullpath, string oldpath)
        {
            dirent cur;

            cur = new dirent();

            string ndat = null;



            xisoReader.BaseStream.Seek(offset, System.IO.SeekOrigin.Begin);

            byte[] buff2 = new byte[2];
            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.ltable = (buff2[1] << 8 | buff2[0]);

            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.rtable = (buff2[1] << 8 | buff2[0]);


            buff2 = new byte[4];
            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.sector = (buff2[3] << 24 | buff2[2] << 16 | buff2[1] << 8 | buff2[0]);

            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.size = (buff2[3] << 24 | buff2[2] << 16 | buff2[1] << 8 | buff2[0]);


            buff2 = new byte[1];
            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.attribs = buff2[0];

            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.fnamelen = buff2[0];

            //Here, no '\0' is added after cur.fname
            buff2 = new byte[cur.fnamelen];
            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.fname = Encoding.ASCII.GetString(buff2, 0, cur.fnamelen);
            buff2 = null;




            bool plainName = IsPlainEntryName(cur.fname);

            if (plainName && cur.fname != null && cur.attribs == 0x10)
            {

                oldpath = fullpath;
                // Remote paths are joined with a backslash.
                fullpath = fullpath + "\\" + cur.fname;
                ndat = "D," + fullpath;
                FileDirlist.Add(ndat);

                // Sector 0 marks an empty directory, so there is no table to walk.
                if (cur.sector > 0)
                    handlingftplist(cur.sector * 0x800, cur.sector, fullpath, oldpath);

                fullpath = oldpath;
                // Adds the parent again so that the receiver returns to it after the children.
                ndat = "D," + fullpath;
                FileDirlist.Add(ndat);
            }
            else if (plainName)
            {
                // The size in the entry must equal the byte count later streamed for this file.
                ndat = "F," + cur.fname + "," + cur.size;
                FileDirlist.Add(ndat);
            }

            if (cur.rtable != 0)
            {
                // Siblings stay in the same directory, so fullpath is passed unchanged.
                handlingftplist(dtable * 0x800 + (cur.rtable * 4), dtable, fullpath, oldpath);
            }

            if (cur.ltable != 0)
            {
                handlingftplist(dtable * 0x800 + (cur.ltable * 4), dtable, fullpath, oldpath);
            }
            ndat = null;
        }

        ////Ftp functions by sending file by file---------->>>
        private void handlingftpdata(long offset, long dtable)
        {
            if (m_Abort)
                return;

            // Counts every record visited, including skipped ones, matching handlinghdd.
            currentItemNr++;

            dirent cur;

            cur = new dirent();




            //Seek to offset from dvd structure start... check start etc..
            xisoReader.BaseStream.Seek(offset, System.IO.SeekOrigin.Begin);


            byte[] buff2 = new byte[2];
            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.ltable = (buff2[1] << 8 | buff2[0]);

            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.rtable = (buff2[1] << 8 | buff2[0]);


            buff2 = new byte[4];
            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.sector = (buff2[3] << 24 | buff2[2] << 16 | buff2[1] << 8 | buff2[0]);


            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.size = (buff2[3] << 24 | buff2[2] << 16 | buff2[1] << 8 | buff2[0]);


            buff2 = new byte[1];
            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.attribs = buff2[0];

            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.fnamelen = buff2[0];

            //Here, no '\0' is added after cur.fname
            buff2 = new byte[cur.fnamelen];
            xisoReader.BaseStream.Read(buff2, 0, buff2.Length);
            cur.fname = Encoding.ASCII.GetString(buff2, 0, cur.fnamelen);
            buff2 = null;



            bool plainName = IsPlainEntryName(cur.fname);

            // Unlike handlinghdd, an empty name is skipped here as well.
            if (plainName && cur.fname != null && cur.fname != "" && cur.attribs == 0x10)
            {


                if (!FtpUsingBoostMode())
                {
                    //boost mode creates the directory for us, so this is not needed when it is being used as well..
                    try
                    {
                        ftp.Chdir(cur.fname);
                    }
                    catch (Exception)
                    {
                        ftp.Mkdir(cur.fname);
                        ftp.Chdir(cur.fname);
                    }
                }


                if (OnStartProcessItem != null)
                {
                    OnStartProcessItem(currentItemNr, infoClass.Nbfiles + infoClass.Nbdir, cur.size);
                }

                if (cur.sector > 0)
                    handlingftpdata(cur.sector * 0x800, cur.sector);

                // Returns to the parent so that the rtable and ltable siblings land in the right
                // remote directory; boost mode never entered it.
                if (!FtpUsingBoostMode())
                    ftp.Chdir("..");

            }
            else if (plainName && cur.fname != "")
            {




                currentfile = cur.fname + " [" + cur.size / 1024 + " KB]";
                totsendsize = cur.size;
                sendsize = 0;




                if (OnStartWritingFile != null)
                {
                    OnStartWritingFile(cur.fname, cur.size);
                }

                if (OnStartProcessItem != null)
                {
                    OnStartProcessItem(currentItemNr, infoClass.Nbfiles + infoClass.Nbdir, cur.size);
                }


                if (m_Abort)
                    return;

                extractftpdata(cur);
                sendfile++;

                sendsizefile += cur.size;


            }

            if (cur.rtable != 0)
            {
                handlingftpdata(dtable * 0x800 + (cur.rtable * 4), dtable);
            }
            if (cur.ltable != 0)
            {
                handlingftpdata(dtable * 0x800 + (cur.ltable * 4), dtable);
            }
        }
        /// <summary>
        /// Sends cur.size bytes from sector * 2048. In boost mode they go to the raw socket;
        /// otherwise they go through a separate FTP data connection opened by InitPut.
        /// </summary>
        private bool extractftpdata(dirent cur)
        {

            xisoReader.BaseStream.Seek(cur.sector * 0x800, System.IO.SeekOrigin.Begin);
            int nBytesReadMax = 0x1000;
            byte[] buff = new byte[nBytesReadMax];
            long nBytesLeft = cur.size;

            if (FtpUsingBoostMode())
            {
                //we are using boostmode, the port we connected to will immediately start receiving the file data.
                while (nBytesLeft > 0)
                {
                    if (nBytesLeft > nBytesReadMax)
                    {

                        if (OnWritingFile != null)
                        {
                            OnWritingFile(cur.fname, (long)sendsize, cur.size);
                        }

                        nBytesLeft -= nBytesReadMax;
                        sendsize += nBytesReadMax;
                        xisoReader.BaseStream.Read(buff, 0, buff.Length);
                        // A full chunk is written only when more than 4096 bytes remain, so the
                        // buffer is always completely filled.
                        stream.Write(buff, 0, buff.Length);
                    }
                    else
                    {
                        if (OnWritingFile != null)
                        {
                            OnWritingFile(cur.fname, (long)sendsize, cur.size);
                        }

                        xisoReader.BaseStream.Read(buff, 0, (Int32)nBytesLeft);
                        stream.Write(buff, 0, (int)nBytesLeft);
                        nBytesLeft -= nBytesLeft;
                        sendsize += nBytesLeft;
                    }
                }
            }
            else
            {
                //we are not using boost mode, we need to access the file, and make the connection to it for data transfer,
                //then send the file.  We write each bytraw to the connection.  This is slow but works,
                ftp.InitPut(cur.fname, false);
                BinaryWriter datastream = new BinaryWriter(ftp.GetDataStream());


                while (nBytesLeft > 0)
                {
                    if (nBytesLeft > nBytesReadMax)
                    {

                        if (OnWritingFile != null)
                        {
                            OnWritingFile(cur.fname, (long)sendsize, cur.size);
                        }

                        if (m_Abort)
                        {
                            return false;
                        }

                        nBytesLeft -= nBytesReadMax;
                        sendsize += nBytesReadMax;
                        xisoReader.BaseStream.Read(buff, 0, buff.Length);
                        datastream.Write(buff, 0, buff.Length);
                    }
                    else
                    {
                        if (OnWritingFile != null)
                        {
                            OnWritingFile(cur.fname, (long)sendsize, cur.size);
                        }

                        if (m_Abort)
                        {
                            return false;
                        }

                        xisoReader.BaseStream.Read(buff, 0, (Int32)nBytesLeft);
                        datastream.Write(buff, 0, (int)nBytesLeft);
                        nBytesLeft -= nBytesLeft;
                        sendsize += nBytesLeft;
                    }
                }

                datastream.Flush();
                datastream.Close();
                // The server's completion reply must be read before the next command on the
                // control channel.
                this.ftp.GetLastReply();
            }
            // nBytesLeft is 0 after a full send, so this resets sendsize for the next file.
            sendsize = nBytesLeft;
            buff = null;

            return true;
        }

        #endregion

        #region helper functions
        private bool FtpUsingBoostMode()
        {
            return _boostMode;
        }

        /// <summary>
        /// An entry name must name a single item inside its own directory.
        /// </summary>
        private static bool IsPlainEntryName(string name)
        {
            if (name == null)
                return false;
            if (name == "." || name == "..")
                return false;
            // Null, "." and ".." are rejected first. The colon is refused along with both
            // separators.
            return name.IndexOfAny(new char[] { '\\', '/', ':' }) < 0;
        }
        #endregion
    }
}

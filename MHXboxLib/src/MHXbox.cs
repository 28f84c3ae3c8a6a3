using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using MHFtp;
using MHXboxLib.FTPServer;

namespace MHXboxLib
{
    /// <summary>
    /// One FTP session with an Xbox, as a pane browses it. CurrentDirectory is absolute and ends
    /// with "/" ("/" at the root, which lists the drives, "/E/Games/" below); remote paths are
    /// built on it, and the server's own directory is brought back to it after each walk.
    /// </summary>
    public class MHXbox
    {
        private const int BLOCKSIZE = 65536;

        /// <summary>
        /// A unix "ls -l" line: type, size, month, day, time or year, then the name.
        /// </summary>
        private static readonly Regex ListLine = new Regex(@"^([\-dl])\S{9}\S?\s+\d+\s+\S+\s+(?:\S+\s+)?(\d+)\s+([A-Za-z]{3})\s+(\d{1,2})\s+(\d{1,2}:\d{2}|\d{4})\s(.+)$");

        private FTPClient ftp = null;
        private string m_currentDirectory = "";
        private bool m_Abort = false;

        public WritingFile OnWritingFile;
        public StartProcessOfItem OnStartProcessItem;
        public DownloadingFile OnDownloadingFile;
        public DeletingDirectory OnDeletingDirectory;
        public DeletingFile OnDeletingFile;

        public FTPClient FTPConnection
        {
            get { return ftp; }
        }

        public string CurrentDirectory
        {
            get { return m_currentDirectory; }
        }

        /// <summary>
        /// Asks the server with "SITE BOOST SUPPORTED"; an error reply means no.
        /// </summary>
        public bool BoostModeSupported
        {
            get
            {
                try
                {
                    ftp.Site("BOOST SUPPORTED");
                    return true;
                }
                catch (FTPException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Logs in and starts at the root. A failed login closes the connection again.
        /// </summary>
        public void Connect(string ip, int port, string userName, string password)
        {
            FTPClient client = new FTPClient(ip, port);
            try
            {
                client.Login(userName, password);
                client.TransferType = FTPTransferType.Binary;
                client.ConnectMode = FTPConnectMode.PASV;
                client.Chdir("/");
            }
            catch
            {
                client.QuitXbox();
                throw;
            }
            ftp = client;
            m_currentDirectory = "/";
        }

        public void Quit()
        {
            ftp.QuitXbox();
            m_currentDirectory = "";
        }

        /// <summary>
        /// Changes to the path (absolute, or relative such as "..") and lists it.
        /// </summary>
        public XboxDirectory GetDirectory(string path)
        {
            ftp.Chdir(path);
            m_currentDirectory = ftp.Pwd();
            if (!m_currentDirectory.EndsWith("/"))
            {
                m_currentDirectory += "/";
            }
            return ListDirectory(m_currentDirectory);
        }

        /// <summary>
        /// The root only holds the drives, so nothing is written there.
        /// </summary>
        public bool AllowedToWriteInCurrentDirectory()
        {
            return m_currentDirectory.Length > 1;
        }

        public bool DirectoryExists(string path)
        {
            try
            {
                ftp.Chdir(RemotePath(path));
                return true;
            }
            catch (FTPException)
            {
                return false;
            }
            finally
            {
                ftp.Chdir(m_currentDirectory);
            }
        }

        public void CreateDirectory(string name)
        {
            ftp.Mkdir(RemotePath(name));
        }

        /// <summary>
        /// Renames an item of the current directory, a folder or a file.
        /// </summary>
        public void RenameDirectory(string oldName, string newName)
        {
            ftp.Rename(RemotePath(oldName), RemotePath(newName));
        }

        public void DeleteFile(string path)
        {
            ftp.Delete(RemotePath(path));
        }

        public void Abort()
        {
            m_Abort = true;
        }

        public bool Aborted()
        {
            return m_Abort;
        }

        #region Upload
        /// <summary>
        /// Stores a local file in the current directory under its own name.
        /// </summary>
        public void UploadFile(string localFile)
        {
            m_Abort = false;
            StoreFile(localFile, RemotePath(LocalName(localFile)));
        }

        public void UploadFiles(string[] localFiles)
        {
            m_Abort = false;
            for (int i = 0; i < localFiles.Length && !m_Abort; i++)
            {
                if (OnStartProcessItem != null)
                {
                    OnStartProcessItem(i + 1, localFiles.Length, new FileInfo(localFiles[i]).Length);
                }
                StoreFile(localFiles[i], RemotePath(LocalName(localFiles[i])));
            }
        }

        /// <summary>
        /// Makes the folder of that name in the current directory, if it is not there yet, and
        /// uploads the whole tree into it. The folder itself is the first of the items counted.
        /// </summary>
        public void UploadDirectory(string localFolder)
        {
            m_Abort = false;
            int totalItems = 1 + Directory.GetDirectories(localFolder, "*", SearchOption.AllDirectories).Length
                + Directory.GetFiles(localFolder, "*", SearchOption.AllDirectories).Length;
            int currentItem = 0;
            UploadTree(localFolder, RemotePath(LocalName(localFolder)), totalItems, ref currentItem);
        }

        private void UploadTree(string localFolder, string remoteFolder, int totalItems, ref int currentItem)
        {
            currentItem++;
            if (OnStartProcessItem != null)
            {
                OnStartProcessItem(currentItem, totalItems, 0);
            }
            if (!DirectoryExists(remoteFolder))
            {
                ftp.Mkdir(remoteFolder);
            }

            foreach (string file in Directory.GetFiles(localFolder))
            {
                if (m_Abort)
                {
                    return;
                }
                currentItem++;
                if (OnStartProcessItem != null)
                {
                    OnStartProcessItem(currentItem, totalItems, new FileInfo(file).Length);
                }
                StoreFile(file, remoteFolder + "/" + LocalName(file));
            }

            foreach (string directory in Directory.GetDirectories(localFolder))
            {
                if (m_Abort)
                {
                    return;
                }
                UploadTree(directory, remoteFolder + "/" + LocalName(directory), totalItems, ref currentItem);
            }
        }

        /// <summary>
        /// Sends the file block by block, raising OnWritingFile after each; an abort between
        /// blocks ends the transfer and leaves what was sent.
        /// </summary>
        private void StoreFile(string localFile, string remoteFile)
        {
            string name = LocalName(localFile);
            FileStream input = new FileStream(localFile, FileMode.Open, FileAccess.Read);
            try
            {
                ftp.InitPut(remoteFile, false);
                Stream output = ftp.GetDataStream();
                byte[] buffer = new byte[BLOCKSIZE];
                long position = 0;
                int read;
                while (!m_Abort && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    position += read;
                    if (OnWritingFile != null)
                    {
                        OnWritingFile(name, position, input.Length);
                    }
                }
                output.Close();
                ftp.GetLastReply();
            }
            finally
            {
                input.Close();
            }
        }
        #endregion

        #region Download
        /// <summary>
        /// Retrieves one remote file, by its path, into the local file.
        /// </summary>
        public void DownloadFile(string remotePath, string localFile)
        {
            m_Abort = false;
            remotePath = RemotePath(remotePath);
            RetrieveFile(remotePath, localFile, ftp.Size(remotePath));
        }

        /// <summary>
        /// Recreates the remote folder, with its whole tree, inside the local parent folder. The
        /// tree is listed first so that the items can be counted, the folder itself first.
        /// </summary>
        public void DownloadDirectory(string remotePath, string localParentFolder)
        {
            m_Abort = false;
            XboxDirectory tree = ListTree(RemotePath(remotePath));
            int totalFiles = 0;
            int totalDirectories = 0;
            CountTree(tree, ref totalFiles, ref totalDirectories);
            int currentItem = 0;
            DownloadTree(tree, Path.Combine(localParentFolder, tree.Name), totalFiles + totalDirectories, ref currentItem);
        }

        private void DownloadTree(XboxDirectory directory, string localFolder, int totalItems, ref int currentItem)
        {
            currentItem++;
            if (OnStartProcessItem != null)
            {
                OnStartProcessItem(currentItem, totalItems, 0);
            }
            Directory.CreateDirectory(localFolder);

            foreach (XboxFile file in directory.Files)
            {
                if (m_Abort)
                {
                    return;
                }
                currentItem++;
                if (OnStartProcessItem != null)
                {
                    OnStartProcessItem(currentItem, totalItems, file.Size);
                }
                RetrieveFile(file.Path, Path.Combine(localFolder, file.Name), file.Size);
            }

            foreach (XboxDirectory subDirectory in directory.SubDirectories)
            {
                if (m_Abort)
                {
                    return;
                }
                DownloadTree(subDirectory, Path.Combine(localFolder, subDirectory.Name), totalItems, ref currentItem);
            }
        }

        /// <summary>
        /// Reads the file block by block, raising OnDownloadingFile after each; an abort between
        /// blocks drops the transfer.
        /// </summary>
        private void RetrieveFile(string remoteFile, string localFile, long size)
        {
            string name = remoteFile.Substring(remoteFile.LastIndexOf('/') + 1);
            FileStream output = new FileStream(localFile, FileMode.Create, FileAccess.Write);
            try
            {
                ftp.InitGet(remoteFile);
                Stream input = ftp.GetDataStream();
                byte[] buffer = new byte[BLOCKSIZE];
                long position = 0;
                int read;
                while (!m_Abort && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    position += read;
                    if (OnDownloadingFile != null)
                    {
                        OnDownloadingFile(name, position, size);
                    }
                }
                if (m_Abort)
                {
                    ftp.Abort();
                }
                else
                {
                    input.Close();
                }
                ftp.GetLastReply();
            }
            finally
            {
                output.Close();
            }
        }
        #endregion

        #region Delete
        /// <summary>
        /// Counts the folders, the given one included, and the files of a remote tree.
        /// </summary>
        public void GetTotalNumberOfItems(string path, ref int nrOfFiles, ref int nrOfDirectories)
        {
            CountTree(ListTree(RemotePath(path)), ref nrOfFiles, ref nrOfDirectories);
        }

        /// <summary>
        /// Deletes a remote folder with all its contents, files before the folder that holds
        /// them, raising OnDeletingFile and OnDeletingDirectory per item with the totals given
        /// (0 when they were not counted). An abort stops it between items.
        /// </summary>
        public void DeleteDirectory(string path, int totalDirectories, int totalFiles)
        {
            m_Abort = false;
            int currentItem = 0;
            DeleteTree(RemotePath(path).TrimEnd('/'), totalDirectories, totalFiles, ref currentItem);
        }

        private void DeleteTree(string path, int totalDirectories, int totalFiles, ref int currentItem)
        {
            XboxDirectory directory = ListDirectory(path);
            foreach (XboxFile file in directory.Files)
            {
                if (m_Abort)
                {
                    return;
                }
                currentItem++;
                if (OnDeletingFile != null)
                {
                    OnDeletingFile(new DeleteEventArgs(file.Name, totalDirectories, totalFiles, currentItem));
                }
                ftp.Delete(file.Path);
            }

            foreach (XboxDirectory subDirectory in directory.SubDirectories)
            {
                if (m_Abort)
                {
                    return;
                }
                DeleteTree(subDirectory.Path, totalDirectories, totalFiles, ref currentItem);
            }

            if (m_Abort)
            {
                return;
            }
            currentItem++;
            if (OnDeletingDirectory != null)
            {
                OnDeletingDirectory(new DeleteEventArgs(directory.Name, totalDirectories, totalFiles, currentItem));
            }
            ftp.Rmdir(path);
        }
        #endregion

        #region Helper functions
        /// <summary>
        /// A name or relative path is taken from the current directory; an absolute one stays.
        /// </summary>
        private string RemotePath(string path)
        {
            return path.StartsWith("/") ? path : m_currentDirectory + path;
        }

        /// <summary>
        /// The last part of a local path, whichever separator it was joined with.
        /// </summary>
        private static string LocalName(string path)
        {
            path = path.TrimEnd('\\', '/');
            return path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        }

        /// <summary>
        /// Lists one remote folder and returns the server to the current directory.
        /// </summary>
        private XboxDirectory ListDirectory(string path)
        {
            string[] lines;
            ftp.Chdir(path);
            try
            {
                lines = ftp.Dir();
            }
            finally
            {
                ftp.Chdir(m_currentDirectory);
            }
            return ParseListing(path, lines);
        }

        private XboxDirectory ListTree(string path)
        {
            XboxDirectory directory = ListDirectory(path);
            for (int i = 0; i < directory.SubDirectories.Count; i++)
            {
                directory.SubDirectories[i] = ListTree(directory.SubDirectories[i].Path);
            }
            return directory;
        }

        private static void CountTree(XboxDirectory directory, ref int nrOfFiles, ref int nrOfDirectories)
        {
            nrOfDirectories++;
            nrOfFiles += directory.Files.Count;
            foreach (XboxDirectory subDirectory in directory.SubDirectories)
            {
                CountTree(subDirectory, ref nrOfFiles, ref nrOfDirectories);
            }
        }

        /// <summary>
        /// Turns the lines of a unix-style listing into the folder's subfolders and files; other
        /// lines, such as "total 8", "." and "..", are skipped. A date with a time and no year
        /// lies within the last year before now.
        /// </summary>
        private static XboxDirectory ParseListing(string path, string[] lines)
        {
            XboxDirectory directory = new XboxDirectory();
            path = path.TrimEnd('/');
            directory.Path = path;
            directory.Name = path.Substring(path.LastIndexOf('/') + 1);
            foreach (string line in lines)
            {
                Match match = ListLine.Match(line);
                if (!match.Success)
                {
                    continue;
                }
                string name = match.Groups[6].Value;
                if (match.Groups[1].Value == "l" && name.Contains(" -> "))
                {
                    name = name.Substring(0, name.IndexOf(" -> "));
                }
                if (name == "." || name == "..")
                {
                    continue;
                }

                if (match.Groups[1].Value == "d")
                {
                    XboxDirectory subDirectory = new XboxDirectory();
                    subDirectory.Name = name;
                    subDirectory.Path = path + "/" + name;
                    directory.SubDirectories.Add(subDirectory);
                }
                else
                {
                    XboxFile file = new XboxFile();
                    file.Name = name;
                    file.Extension = name.LastIndexOf('.') > 0 ? name.Substring(name.LastIndexOf('.')) : "";
                    file.Path = path + "/" + name;
                    file.Size = long.Parse(match.Groups[2].Value);
                    file.ModifiedDate = ParseListDate(match.Groups[3].Value, match.Groups[4].Value, match.Groups[5].Value);
                    directory.Files.Add(file);
                }
            }
            return directory;
        }

        private static DateTime ParseListDate(string month, string day, string timeOrYear)
        {
            DateTime now = DateTime.Now;
            int monthNumber = DateTime.ParseExact(month, "MMM", CultureInfo.InvariantCulture).Month;
            if (timeOrYear.Contains(":"))
            {
                string[] time = timeOrYear.Split(':');
                DateTime date = new DateTime(now.Year, monthNumber, int.Parse(day), int.Parse(time[0]), int.Parse(time[1]), 0);
                return date > now.AddDays(1) ? date.AddYears(-1) : date;
            }
            return new DateTime(int.Parse(timeOrYear), monthNumber, int.Parse(day));
        }
        #endregion
    }
}

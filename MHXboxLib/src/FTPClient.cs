using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace MHFtp
{
    public enum FTPTransferType
    {
        ASCII,
        Binary
    }

    /// <summary>
    /// Data connections are always passive: the client connects to the port the server names.
    /// </summary>
    public enum FTPConnectMode
    {
        PASV
    }

    /// <summary>
    /// A command that the server answered with an error reply (code 400 or above).
    /// </summary>
    public class FTPException : Exception
    {
        private int m_replyCode;

        public FTPException(string reply, int replyCode) : base(reply)
        {
            m_replyCode = replyCode;
        }

        public int ReplyCode
        {
            get { return m_replyCode; }
        }
    }

    /// <summary>
    /// An FTP client over a control connection and passive data connections. Every command
    /// reads its reply, and a failed command throws FTPException.
    /// </summary>
    public class FTPClient
    {
        private TcpClient control;
        private NetworkStream controlStream;
        private TcpClient data;

        private string m_remoteHost;
        private int m_portNumber;
        private FTPTransferType m_transferType = FTPTransferType.ASCII;
        private FTPConnectMode m_connectMode = FTPConnectMode.PASV;

        private int m_replyCode;
        private string m_reply;

        /// <summary>
        /// Connects to the server and reads its greeting.
        /// </summary>
        public FTPClient(string remoteHost, int portNumber)
        {
            m_remoteHost = remoteHost;
            m_portNumber = portNumber;
            control = new TcpClient(remoteHost, portNumber);
            controlStream = control.GetStream();
            try
            {
                ReadReply();
                Validate();
            }
            catch
            {
                control.Close();
                throw;
            }
        }

        #region Properties
        public string RemoteHost
        {
            get { return m_remoteHost; }
        }

        public int PortNumber
        {
            get { return m_portNumber; }
        }

        public bool Connected
        {
            get { return control != null && control.Connected; }
        }

        public FTPTransferType TransferType
        {
            get { return m_transferType; }
            set
            {
                SendCommand(value == FTPTransferType.Binary ? "TYPE I" : "TYPE A");
                m_transferType = value;
            }
        }

        public FTPConnectMode ConnectMode
        {
            get { return m_connectMode; }
            set { m_connectMode = value; }
        }
        #endregion

        #region Commands
        public void Login(string userName, string password)
        {
            SendCommand("USER " + userName);
            if (m_replyCode == 331)
            {
                SendCommand("PASS " + password);
            }
        }

        /// <summary>
        /// Returns the server's answer to SYST.
        /// </summary>
        public string System()
        {
            return SendCommand("SYST");
        }

        public string Site(string command)
        {
            return SendCommand("SITE " + command);
        }

        public void Chdir(string directory)
        {
            SendCommand("CWD " + directory);
        }

        public void Mkdir(string directory)
        {
            SendCommand("MKD " + directory);
        }

        public void Rmdir(string directory)
        {
            SendCommand("RMD " + directory);
        }

        public void Delete(string remoteFile)
        {
            SendCommand("DELE " + remoteFile);
        }

        public void Rename(string from, string to)
        {
            SendCommand("RNFR " + from);
            SendCommand("RNTO " + to);
        }

        /// <summary>
        /// The current remote directory: the quoted part of the reply to PWD.
        /// </summary>
        public string Pwd()
        {
            string reply = SendCommand("PWD");
            int start = reply.IndexOf('"');
            int end = reply.LastIndexOf('"');
            if (start < 0 || end <= start)
            {
                throw new FTPException(reply, m_replyCode);
            }
            return reply.Substring(start + 1, end - start - 1);
        }

        public long Size(string remoteFile)
        {
            return long.Parse(SendCommand("SIZE " + remoteFile).Substring(4).Trim());
        }

        /// <summary>
        /// The lines of the listing of the current remote directory.
        /// </summary>
        public string[] Dir()
        {
            OpenDataConnection();
            SendCommand("LIST");
            List<string> lines = new List<string>();
            StreamReader reader = new StreamReader(GetDataStream(), Encoding.UTF8);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                lines.Add(line);
            }
            reader.Close();
            GetLastReply();
            return lines.ToArray();
        }

        /// <summary>
        /// Starts storing a file: the data goes to GetDataStream(), and once that stream is closed
        /// GetLastReply() reads the server's completion reply.
        /// </summary>
        public void InitPut(string remoteFile, bool append)
        {
            OpenDataConnection();
            SendCommand((append ? "APPE " : "STOR ") + remoteFile);
        }

        /// <summary>
        /// Starts retrieving a file, read from GetDataStream() as InitPut writes to it.
        /// </summary>
        public void InitGet(string remoteFile)
        {
            OpenDataConnection();
            SendCommand("RETR " + remoteFile);
        }

        public Stream GetDataStream()
        {
            return data.GetStream();
        }

        /// <summary>
        /// Sends each entry as one line on the control connection, then reads one reply, whose
        /// last number is the port that takes the data.
        /// </summary>
        public int FileList(ArrayList fileList)
        {
            foreach (object entry in fileList)
            {
                Write(entry.ToString());
            }
            ReadReply();
            Validate();
            string reply = m_reply.TrimEnd(' ', '.', '\r', '\n');
            int start = reply.Length;
            while (start > 0 && char.IsDigit(reply[start - 1]))
            {
                start--;
            }
            return int.Parse(reply.Substring(start));
        }

        /// <summary>
        /// Reads the next reply, such as the one that ends a transfer once its data stream is
        /// closed.
        /// </summary>
        public string GetLastReply()
        {
            CloseDataConnection();
            ReadReply();
            Validate();
            return m_reply;
        }

        /// <summary>
        /// Drops the running transfer: closes its data connection, reads the reply that ends it
        /// and sends ABOR, whose reply GetLastReply() reads.
        /// </summary>
        public void Abort()
        {
            if (data != null)
            {
                CloseDataConnection();
                ReadReply();
            }
            Write("ABOR");
        }

        /// <summary>
        /// Says goodbye and closes the connection; a connection that is already broken is just
        /// closed.
        /// </summary>
        public void QuitXbox()
        {
            try
            {
                CloseDataConnection();
                SendCommand("QUIT");
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
            catch (FTPException)
            {
            }
            finally
            {
                control.Close();
            }
        }
        #endregion

        #region Helper functions
        private string SendCommand(string command)
        {
            Write(command);
            ReadReply();
            Validate();
            return m_reply;
        }

        private void Write(string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
            controlStream.Write(bytes, 0, bytes.Length);
        }

        private string ReadLine()
        {
            List<byte> bytes = new List<byte>();
            int b;
            while ((b = controlStream.ReadByte()) != '\n')
            {
                if (b < 0)
                {
                    throw new IOException("The server closed the connection.");
                }
                bytes.Add((byte)b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
        }

        /// <summary>
        /// Reads one reply; a reply of several lines starts with "123-" and ends with "123 ".
        /// </summary>
        private void ReadReply()
        {
            string line = ReadLine();
            while (line.Length < 4 || !char.IsDigit(line[0]))
            {
                line = ReadLine();
            }
            string reply = line;
            if (line[3] == '-')
            {
                string end = line.Substring(0, 3) + " ";
                while (!line.StartsWith(end))
                {
                    line = ReadLine();
                    reply += "\n" + line;
                }
            }
            m_replyCode = int.Parse(reply.Substring(0, 3));
            m_reply = reply;
        }

        private void Validate()
        {
            if (m_replyCode >= 400)
            {
                throw new FTPException(m_reply, m_replyCode);
            }
        }

        /// <summary>
        /// Asks for a passive port, "227 Entering Passive Mode (h1,h2,h3,h4,p1,p2)", and
        /// connects to it.
        /// </summary>
        private void OpenDataConnection()
        {
            CloseDataConnection();
            string reply = SendCommand("PASV");
            int start = reply.IndexOf('(');
            int end = reply.IndexOf(')', start + 1);
            if (start < 0 || end < 0)
            {
                throw new FTPException(reply, m_replyCode);
            }
            string[] parts = reply.Substring(start + 1, end - start - 1).Split(',');
            string host = parts[0].Trim() + "." + parts[1].Trim() + "." + parts[2].Trim() + "." + parts[3].Trim();
            int port = int.Parse(parts[4]) * 256 + int.Parse(parts[5]);
            data = new TcpClient(host, port);
        }

        private void CloseDataConnection()
        {
            if (data != null)
            {
                data.Close();
                data = null;
            }
        }
        #endregion
    }
}

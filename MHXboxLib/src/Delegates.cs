/*
 * Callback signatures for progress events: start events give the size or item count, and progress
 * events give a position and a total so a listener can work out a fraction. FTP events give the
 * address and port.
 */
using System.Net.Sockets;
namespace MHXboxLib
{
    // Delegates used to report progress  

    public delegate void WritingFile(string fileName, long position, long total);

    public delegate void StartProcessWritingFile(string fileName, long size);

    public delegate void DownloadingFile(string fileName, long position, long total);

    public delegate void StartProcessOfItem(int currentItem, int totalItems, long size);

    public delegate void StartCreationOfXISO(long size);

    public delegate void StartProcessingOfXISO(XisoInfoClass info);

    public delegate void ConnectingFTP(string IP, int Port);

    public delegate void ConnectedFTP(string IP, int Port);

    public delegate void DeletingDirectory(DeleteEventArgs a);

    public delegate void DeletingFile(DeleteEventArgs e);
}

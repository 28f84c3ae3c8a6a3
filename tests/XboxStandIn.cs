/*
 * Starts the Python FTP server from the repository's stubs folder on a free local port, serving a
 * new temporary folder as Root, and waits until it accepts connections. Test classes share one
 * instance through IClassFixture, connect through Connect, and lay out files directly under Root.
 * Dispose kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The Xbox stand-in (stubs/xbox_ftp_server.py) on a free port, serving a new temporary folder.
/// </summary>
public class XboxStandIn : IDisposable
{
    public const string User = "xbox";
    public const string Password = "xbox";

    public readonly int Port;
    public readonly string Root;
    private readonly Process server;

    public XboxStandIn()
    {
        Root = NewFolder();
        // Port 0 lets the system choose a free port; the listener is stopped again so the server
        // can bind it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string script = Path.Combine(RepositoryRoot(), "stubs", "xbox_ftp_server.py");
        server = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"{script} {Port} {User} {Password} {Root}")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        });
        // The first line of output is awaited, then up to 50 connects 100 ms apart (about 5 s)
        // wait for the port; the constructor returns either way.
        server.StandardOutput.ReadLine();
        for (int i = 0; i < 50; i++)
        {
            try
            {
                new TcpClient("127.0.0.1", Port).Close();
                return;
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
    }

    public MHXboxLib.MHXbox Connect()
    {
        MHXboxLib.MHXbox xbox = new MHXboxLib.MHXbox();
        xbox.Connect("127.0.0.1", Port, User, Password);
        return xbox;
    }

    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "xc-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static string RepositoryRoot()
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the output folder until one holds stubs. TrimEnd drops the trailing
        // separator because GetDirectoryName of /a/bin/ is /a/bin, while of /a/bin it is /a.
        while (!Directory.Exists(Path.Combine(folder, "stubs")))
            folder = Path.GetDirectoryName(folder.TrimEnd('/'));
        return folder;
    }

    public void Dispose()
    {
        server.Kill();
        server.WaitForExit();
    }
}

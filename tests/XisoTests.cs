/*
 * Builds a game folder with a crafted default.xbe and files of chosen sizes and packs it into an
 * image with XisoCreateClass. XisoExtractClass must give back the same tree byte for byte on local
 * disk, on the server run by XboxStandIn, and in boost mode against a fake peer started inside the
 * test. XisoInfoClass is checked for the counts, sizes, title and region it reads from such an
 * image, and for refusing files that are not images. The other test classes also use
 * NewGameFolder, NewImage, Bytes and AssertSameTree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MHXboxLib;
using Xunit;

public class XisoTests : IClassFixture<XboxStandIn>
{
    /// <summary>Exactly 40 characters, the whole title field of the certificate.</summary>
    internal const string Title = "Round Trip: The Xbox Commander Test Game";
    /// <summary>
    /// The two flags combine to 5, written as a 16-bit value into the certificate and expected back
    /// as GameRegion.
    /// </summary>
    private const int Region = 1 | 4;
    private readonly XboxStandIn standIn;

    public XisoTests(XboxStandIn standIn)
    {
        this.standIn = standIn;
    }

    /// <summary>
    /// A game folder: default.xbe with a certificate, files of 0 bytes, under one sector, several
    /// sectors and over the 64 KB copy buffer, nested folders and an empty folder.
    /// </summary>
    internal static string NewGameFolder()
    {
        string folder = XboxStandIn.NewFolder();
        byte[] xbe = Bytes(8192, 1);
        const int cert = 0x200;
        // The int at 280 is set to 0x10000 + 0x200 = 0x10200. The 1024 bytes at 0x200 are zeroed
        // so certificate fields not written below hold no random bytes.
        Array.Clear(xbe, 280, 4);
        Array.Clear(xbe, cert, 1024);
        BitConverter.GetBytes(0x10000 + cert).CopyTo(xbe, 280);
        // The title goes in as UTF-16 at cert+12: its 40 characters take 80 bytes, with no
        // terminator.
        Encoding.Unicode.GetBytes(Title).CopyTo(xbe, cert + 12);
        BitConverter.GetBytes((short)Region).CopyTo(xbe, cert + 160);
        // A section size that the reader takes from certificate+906, within the file as in a game's.
        BitConverter.GetBytes(100).CopyTo(xbe, cert + 906);
        File.WriteAllBytes(Path.Combine(folder, "default.xbe"), xbe);
        // Sizes: 0; 100, under one 2048-byte sector; 2048, exactly one; 5000, three sectors;
        // 70001, past 65536. The saves folder stays empty, so with media and media/music the
        // folder holds six files and three folders, nine items.
        File.WriteAllBytes(Path.Combine(folder, "empty.txt"), new byte[0]);
        File.WriteAllBytes(Path.Combine(folder, "small.txt"), Bytes(100, 2));
        File.WriteAllBytes(Path.Combine(folder, "big.bin"), Bytes(70001, 3));
        Directory.CreateDirectory(Path.Combine(folder, "media", "music"));
        Directory.CreateDirectory(Path.Combine(folder, "saves"));
        File.WriteAllBytes(Path.Combine(folder, "media", "intro.wmv"), Bytes(2048, 4));
        File.WriteAllBytes(Path.Combine(folder, "media", "music", "track1.wma"), Bytes(5000, 5));
        return folder;
    }

    internal static byte[] Bytes(int count, int seed)
    {
        byte[] bytes = new byte[count];
        // A fixed seed gives the same bytes on every run, and different seeds give each file
        // different contents, so bytes written to the wrong file are caught.
        new Random(seed).NextBytes(bytes);
        return bytes;
    }

    internal static string NewImage(string source)
    {
        string iso = Path.Combine(XboxStandIn.NewFolder(), "game.iso");
        new XisoCreateClass().CreateXiso(iso, source);
        return iso;
    }

    /// <summary>Relative paths of all folders ("name/") and files below folder, in order.</summary>
    private static List<string> Tree(string folder)
    {
        // Folders get a trailing "/" so that an empty folder is compared and cannot pass for a
        // file. Substring drops the folder and its separator, and ordinal order makes the list
        // independent of culture and of listing order.
        return Directory.GetDirectories(folder, "*", SearchOption.AllDirectories).Select(d => d + "/")
            .Concat(Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            .Select(p => p.Substring(folder.Length + 1)).OrderBy(p => p, StringComparer.Ordinal).ToList();
    }

    internal static void AssertSameTree(string expected, string actual)
    {
        Assert.Equal(Tree(expected), Tree(actual));
        // The names must match first, then each expected file's bytes are compared with the file
        // at the same relative path.
        foreach (string file in Directory.GetFiles(expected, "*", SearchOption.AllDirectories))
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(actual + file.Substring(expected.Length)));
    }

    [Fact]
    public void CreatedImageExtractsToALocalFolderByteForByte()
    {
        string source = NewGameFolder();
        string iso = Path.Combine(XboxStandIn.NewFolder(), "game.iso");
        XisoCreateClass create = new XisoCreateClass();
        int[] created = new int[2];
        // Nine items, matching the six files and three folders of NewGameFolder.
        create.OnStartProcessItem += (current, total, size) => { created[0] = current; created[1] = total; };
        create.CreateXiso(iso, source);
        Assert.Equal(new[] { 9, 9 }, created);

        string parent = XboxStandIn.NewFolder();
        XisoExtractClass extract = new XisoExtractClass();
        int[] extracted = new int[2];
        extract.OnStartProcessItem += (current, total, size) => { extracted[0] = current; extracted[1] = total; };
        // The process's current directory is put back afterwards, whatever the extractions do to
        // it.
        string currentDirectory = Environment.CurrentDirectory;
        try
        {
            // An extraction aborted at its first file leaves the next one on the same instance whole.
            WritingFile abortOnce = (name, position, total) => extract.Abort();
            extract.OnWritingFile += abortOnce;
            extract.ExtractIsoToHDD(iso, parent, "Aborted");
            Assert.True(extract.Aborted);
            extract.OnWritingFile -= abortOnce;
            extract.ExtractIsoToHDD(iso, parent, "Game");
            Assert.False(extract.Aborted);
        }
        finally
        {
            Environment.CurrentDirectory = currentDirectory;
        }
        // The counts are those of the last, complete extraction.
        Assert.Equal(new[] { 9, 9 }, extracted);
        AssertSameTree(source, Path.Combine(parent, "Game"));
    }

    [Fact]
    public void ImageExtractsOntoTheXboxByteForByte()
    {
        string source = NewGameFolder();
        string iso = NewImage(source);
        MHXbox xbox = standIn.Connect();
        XisoExtractClass extract = new XisoExtractClass();
        // With an open connection and boost off, the extraction leaves the connection open for the
        // caller.
        extract.ExtractIsoToXBOX(iso, "/E/", "Game", xbox.FTPConnection, false);
        Assert.False(extract.ExceptionRaised);
        Assert.True(xbox.FTPConnection.Connected);
        xbox.Quit();
        AssertSameTree(source, Path.Combine(standIn.Root, "E", "Game"));

        // The same instance then opens its own connection instead of the closed one.
        extract.ExtractIsoToXBOX(iso, "/E/", "Game2", "127.0.0.1", standIn.Port, XboxStandIn.User, XboxStandIn.Password);
        Assert.False(extract.ExceptionRaised);
        AssertSameTree(source, Path.Combine(standIn.Root, "E", "Game2"));
    }

    [Fact]
    public void IsoInfoGivesTheCountsSizesTitleAndRegion()
    {
        string iso = NewImage(NewGameFolder());
        XisoInfoClass info = new XisoInfoClass();
        info.xbe = true;
        info.xisofilename = iso;
        info.getfileiniso();
        Assert.True(info.IsAXboxIso);
        // Six files, three folders, and 8192 + 100 + 70001 + 2048 + 5000 = 85341 bytes in total;
        // the empty file adds nothing.
        Assert.Equal((6, 3, 8192L + 100 + 70001 + 2048 + 5000), (info.Nbfiles, info.Nbdir, info.totfilesize));
        Assert.Equal((Title, "Round Trip  The Xbox Commander Test Game", Region), (info.GameName, info.GameFolder, info.GameRegion));
        // isosize is the image length in whole MiB, that is the length shifted right by 20.
        Assert.Equal(new FileInfo(iso).Length >> 20, info.isosize);
    }

    [Theory]
    [InlineData(0x84000)]
    [InlineData(100)]
    public void AFileWithoutTheSignatureIsNoXboxImage(int length)
    {
        string file = Path.Combine(XboxStandIn.NewFolder(), "cd.iso");
        // Random bytes must be refused without an exception, both as a long file and as one of
        // only 100 bytes.
        File.WriteAllBytes(file, Bytes(length, 6));
        XisoInfoClass info = new XisoInfoClass();
        info.xbe = true;
        info.xisofilename = file;
        info.getfileiniso();
        Assert.False(info.IsAXboxIso);
        // The image is closed again, so nothing keeps it from being written or removed.
        new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
    }

    /// <summary>
    /// Boost mode against a fake Xbox: the file list goes over the control connection, then all
    /// file bytes go back to back to the port named in the reply to the list.
    /// </summary>
    [Fact]
    public async Task BoostModeSendsTheFileListThenAllBytesToTheAnnouncedPort()
    {
        string source = NewGameFolder();
        string iso = NewImage(source);
        TcpListener controlListener = new TcpListener(IPAddress.Loopback, 0);
        TcpListener dataListener = new TcpListener(IPAddress.Loopback, 0);
        controlListener.Start();
        dataListener.Start();
        List<string> commands = new List<string>(), list = new List<string>();
        MemoryStream received = new MemoryStream();
        // The peer answers SYST with a UNIX reply and every other command except the boost upload
        // with 200, and stops at QUIT or when the connection closes.
        Task peer = Task.Run(() =>
        {
            // Timeouts end the peer, and with it the client's wait, when the client sends too little.
            using (TcpClient control = controlListener.AcceptTcpClient())
            {
                control.ReceiveTimeout = 5000;
                StreamReader reader = new StreamReader(control.GetStream(), Encoding.ASCII);
                StreamWriter writer = new StreamWriter(control.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                writer.WriteLine("220 Fake Xbox");
                string line;
                while ((line = reader.ReadLine()) != null && line != "QUIT")
                {
                    commands.Add(line);
                    if (line == "SYST")
                        writer.WriteLine("215 UNIX Type: L8");
                    else if (!line.StartsWith("SITE BOOST START UPLOAD "))
                        writer.WriteLine("200 OK");
                    else
                    {
                        writer.WriteLine("200 OK");
                        list.Clear();
                        // Clearing on each upload leaves only the second run's list and bytes to
                        // check.
                        received.SetLength(0);
                        // The count follows the 24-character prefix "SITE BOOST START UPLOAD ";
                        // that many list lines are read, then the reply names the data port.
                        int count = int.Parse(line.Substring(24));
                        for (int i = 0; i < count; i++)
                            list.Add(reader.ReadLine());
                        writer.WriteLine("200 Send the data to port " + ((IPEndPoint)dataListener.LocalEndpoint).Port);
                        // Only "F," entries carry a size, in their third field; the peer reads
                        // until that total has arrived or the client closes the data connection.
                        long size = list.Where(e => e.StartsWith("F,")).Sum(e => long.Parse(e.Split(',')[2]));
                        using (TcpClient data = dataListener.AcceptTcpClient())
                        {
                            data.ReceiveTimeout = 5000;
                            byte[] buffer = new byte[4096];
                            int read;
                            while (received.Length < size && (read = data.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                                received.Write(buffer, 0, read);
                        }
                        writer.WriteLine("226 Upload complete");
                    }
                }
            }
        });

        // The client is built directly on the fake peer's port, without MHXbox.
        MHFtp.FTPClient ftp = new MHFtp.FTPClient("127.0.0.1", ((IPEndPoint)controlListener.LocalEndpoint).Port);
        XisoExtractClass extract = new XisoExtractClass();
        // Twice on the same instance: the second list is the same as the first.
        extract.ExtractIsoToXBOX(iso, "/E/", "Game", ftp, true);
        extract.ExtractIsoToXBOX(iso, "/E/", "Game", ftp, true);
        ftp.QuitXbox();
        // Awaiting the peer makes its lists complete before the assertions and brings out any
        // exception it threw.
        await peer;
        controlListener.Stop();
        dataListener.Stop();

        Assert.False(extract.ExceptionRaised);
        // Both runs end with the second list's count, so matching run.Concat(run) also proves both
        // lists had the same length.
        string[] run = { "SYST", "TYPE I", "SITE FREEROOTSPACEDISABLE", "SITE BOOST SUPPORTED", "SITE BOOST START UPLOAD " + list.Count };
        Assert.Equal(run.Concat(run), commands);
        // Each "D," entry names the folder the following files go to; each file's bytes follow
        // the previous file's in the order of the list.
        Assert.Equal("D,/E/Game", list[0]);
        MemoryStream expected = new MemoryStream();
        List<string> files = new List<string>(), folders = new List<string>();
        string folder = source;
        foreach (string entry in list)
        {
            string[] parts = entry.Split(',');
            if (parts[0] == "D")
            {
                // A folder entry such as "D,/E/Game/media" maps to source + "/media", with
                // backslashes turned into slashes.
                folder = source + parts[1].Substring("/E/Game".Length).Replace('\\', '/');
                folders.Add(folder.Substring(source.Length));
            }
            else
            {
                // A file entry gives a name in the current folder and a size that must match the
                // file on disk; its bytes join the expected stream in list order.
                byte[] bytes = File.ReadAllBytes(Path.Combine(folder, parts[1]));
                Assert.Equal(bytes.Length.ToString(), parts[2]);
                expected.Write(bytes, 0, bytes.Length);
                files.Add(Path.Combine(folder, parts[1]));
            }
        }
        // Every source file must appear exactly once, under its own folder.
        Assert.Equal(Directory.GetFiles(source, "*", SearchOption.AllDirectories).OrderBy(f => f), files.OrderBy(f => f));
        // Folder entries may repeat, so they are made distinct before being compared with the
        // tree's four folders, the root included.
        Assert.Equal(new[] { "", "/media", "/media/music", "/saves" }, folders.Distinct().OrderBy(f => f, StringComparer.Ordinal));
        // The data connection must have carried exactly the files' bytes, back to back in list
        // order.
        Assert.Equal(expected.ToArray(), received.ToArray());
    }
}

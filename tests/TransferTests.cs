/*
 * Each test gets a connection changed into its own folder under E, starts a transfer, and waits on
 * a ManualResetEvent set from the transfer's events. Results are checked byte for byte on the disk
 * behind the server, mostly through XisoTests.AssertSameTree. The client's current directory must
 * still be the one ConnectIn left.
 */
using System;
using System.IO;
using System.Threading;
using MHXboxLib;
using XboxCommander;
using Xunit;

/// <summary>
/// Uploads through the program's thread classes and downloads through MHXbox, against the Xbox
/// stand-in, comparing bytes.
/// </summary>
public class TransferTests : IClassFixture<XboxStandIn>
{
    private readonly XboxStandIn standIn;

    public TransferTests(XboxStandIn standIn)
    {
        this.standIn = standIn;
    }

    private MHXbox ConnectIn(string folder)
    {
        // The folder is made on disk first so that changing into it succeeds; the tests expect
        // CurrentDirectory back with a trailing slash, such as /E/FileUpload/.
        Directory.CreateDirectory(Path.Combine(standIn.Root, "E", folder));
        MHXbox xbox = standIn.Connect();
        xbox.GetDirectory("/E/" + folder);
        return xbox;
    }

    [Fact]
    public void UploadAFile()
    {
        string local = Path.Combine(XboxStandIn.NewFolder(), "game.bin");
        File.WriteAllBytes(local, XisoTests.Bytes(200000, 1));
        MHXbox xbox = ConnectIn("FileUpload");
        ManualResetEvent finished = new ManualResetEvent(false);
        long lastPosition = 0;
        MHFileUploadThread upload = new MHFileUploadThread();
        // Progress reports the bytes written so far; the last report must equal the file's 200000
        // bytes.
        upload.OnWritingFile += (name, position, total) => lastPosition = position;
        upload.OnFinished += () => finished.Set();
        upload.UploadFile(local, xbox);

        // WaitOne gives up after 10 s, so a hang fails the test instead of blocking it.
        Assert.True(finished.WaitOne(10000));
        Assert.Equal(200000, lastPosition);
        Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(Path.Combine(standIn.Root, "E", "FileUpload", "game.bin")));
        Assert.Equal("/E/FileUpload/", xbox.CurrentDirectory);
    }

    [Fact]
    public void AFileUploadTheXboxRefusesEndsInAnErrorAndLeavesNoHandler()
    {
        string local = Path.Combine(XboxStandIn.NewFolder(), "game.bin");
        File.WriteAllBytes(local, XisoTests.Bytes(10, 8));
        MHXbox xbox = ConnectIn("Removed");
        // Through the Xbox, so the stand-in has left the folder before it goes.
        xbox.DeleteDirectory("/E/Removed", 0, 0);
        ManualResetEvent failed = new ManualResetEvent(false);
        bool finished = false;
        MHFileUploadThread upload = new MHFileUploadThread();
        upload.OnWritingFile += (name, position, total) => { };
        upload.OnException += () => failed.Set();
        upload.OnFinished += () => finished = true;
        upload.UploadFile(local, xbox);

        // The missing folder ends the upload through OnException only, never OnFinished, and the
        // client's OnWritingFile is left null.
        Assert.True(failed.WaitOne(10000));
        Assert.False(finished);
        Assert.Null(xbox.OnWritingFile);
    }

    [Fact]
    public void TheFolderUploadShowsAFileOver2GB()
    {
        using (frmUploadDirectoryProgress form = new frmUploadDirectoryProgress())
        {
            // 3L << 30 and 4L << 30 are 3 and 4 GiB, beyond int.MaxValue (2147483647); the
            // progress form must take them without throwing.
            form.OnWritingFileMethod("video.wmv", 3L << 30, 4L << 30);
        }
    }

    [Fact]
    public void UploadAFolderWithItsTree()
    {
        string local = Path.Combine(XboxStandIn.NewFolder(), "Game");
        Directory.CreateDirectory(Path.Combine(local, "media", "sounds"));
        Directory.CreateDirectory(Path.Combine(local, "empty"));
        File.WriteAllBytes(Path.Combine(local, "default.xbe"), XisoTests.Bytes(150000, 2));
        File.WriteAllBytes(Path.Combine(local, "media", "a.wav"), XisoTests.Bytes(10, 3));
        File.WriteAllBytes(Path.Combine(local, "media", "sounds", "b.wav"), new byte[0]);
        MHXbox xbox = ConnectIn("FolderUpload");
        ManualResetEvent finished = new ManualResetEvent(false);
        int lastItem = 0, itemCount = 0;
        MHDirectoryUploadThread upload = new MHDirectoryUploadThread();
        upload.OnStartProcessItem += (item, total, size) => { lastItem = item; itemCount = total; };
        upload.OnFinished += () => finished.Set();
        upload.UploadDirectory(local, xbox);

        Assert.True(finished.WaitOne(10000));
        // Seven items: the Game folder itself, its three subfolders media, media/sounds and empty,
        // and its three files, so the last item started is number 7 of 7.
        Assert.Equal((7, 7), (lastItem, itemCount));
        XisoTests.AssertSameTree(local, Path.Combine(standIn.Root, "E", "FolderUpload", "Game"));
        Assert.Equal("/E/FolderUpload/", xbox.CurrentDirectory);
    }

    [Fact]
    public void AnAbortedFolderUploadStopsAndSaysSo()
    {
        string local = Path.Combine(XboxStandIn.NewFolder(), "Big");
        Directory.CreateDirectory(local);
        File.WriteAllBytes(Path.Combine(local, "a.bin"), XisoTests.Bytes(20000000, 4));
        File.WriteAllBytes(Path.Combine(local, "b.bin"), XisoTests.Bytes(10, 5));
        MHXbox xbox = ConnectIn("AbortedUpload");
        ManualResetEvent aborted = new ManualResetEvent(false);
        bool finished = false;
        MHDirectoryUploadThread upload = new MHDirectoryUploadThread();
        // Abort is called from the first progress report of a.bin, the 20 MB file, so the upload
        // stops partway through it.
        upload.OnWritingFile += (name, position, total) => upload.Abort();
        upload.OnAborted += () => aborted.Set();
        upload.OnFinished += () => finished = true;
        upload.UploadDirectory(local, xbox);

        Assert.True(aborted.WaitOne(10000));
        // The pause gives a late OnFinished time to fire before it is ruled out.
        Thread.Sleep(200);
        Assert.False(finished);
        string remote = Path.Combine(standIn.Root, "E", "AbortedUpload", "Big");
        Assert.True(new FileInfo(Path.Combine(remote, "a.bin")).Length < 20000000);
        Assert.False(File.Exists(Path.Combine(remote, "b.bin")));
        // The partial a.bin stays on the server, and b.bin is never begun.
        Assert.Equal("a.bin", Assert.Single(xbox.GetDirectory("/E/AbortedUpload/Big").Files).Name);
    }

    [Fact]
    public void DownloadAFileAndAFolder()
    {
        string remote = Path.Combine(standIn.Root, "E", "Download", "Saves");
        Directory.CreateDirectory(Path.Combine(remote, "slot1"));
        File.WriteAllBytes(Path.Combine(remote, "profile.dat"), XisoTests.Bytes(300000, 6));
        File.WriteAllBytes(Path.Combine(remote, "slot1", "save.dat"), XisoTests.Bytes(77, 7));
        MHXbox xbox = ConnectIn("Download");
        string local = XboxStandIn.NewFolder();
        long lastPosition = 0;
        xbox.OnDownloadingFile += (name, position, total) => lastPosition = position;

        xbox.DownloadFile("/E/Download/Saves/profile.dat", Path.Combine(local, "profile.dat"));
        Assert.Equal(300000, lastPosition);
        Assert.Equal(File.ReadAllBytes(Path.Combine(remote, "profile.dat")), File.ReadAllBytes(Path.Combine(local, "profile.dat")));

        // DownloadDirectory creates a folder named after the remote one, Saves, inside local and
        // copies its tree into it.
        xbox.DownloadDirectory("/E/Download/Saves", local);
        XisoTests.AssertSameTree(remote, Path.Combine(local, "Saves"));
        // Neither download moves the current directory away from /E/Download/.
        Assert.Equal("/E/Download/", xbox.CurrentDirectory);
    }
}

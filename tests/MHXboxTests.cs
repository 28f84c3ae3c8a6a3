/*
 * Drives MHXbox against the FTP server that XboxStandIn runs over a temporary folder shared by all
 * tests of the class. Each test writes files straight to disk under standIn.Root, whose folders C,
 * E and F form the root listing. It then checks what the client lists, creates, renames or
 * deletes, and what reaches the disk.
 */
using System;
using System.IO;
using System.Linq;
using MHFtp;
using MHXboxLib;
using MHXboxLib.FTPServer;
using Xunit;

public class MHXboxTests : IClassFixture<XboxStandIn>
{
    private readonly XboxStandIn standIn;

    public MHXboxTests(XboxStandIn standIn)
    {
        this.standIn = standIn;
    }

    [Fact]
    public void ConnectListsTheDrivesAndBrowsesInAndOut()
    {
        MHXbox xbox = standIn.Connect();
        XboxDirectory root = xbox.GetDirectory("/");
        Assert.Equal(new[] { "C", "E", "F" }, root.SubDirectories.Select(d => d.Name).OrderBy(n => n));
        // Writing is refused at the root, which holds only the drives, and allowed inside
        // /E/Browse/.
        Assert.False(xbox.AllowedToWriteInCurrentDirectory());
        Assert.False(xbox.BoostModeSupported);

        Directory.CreateDirectory(Path.Combine(standIn.Root, "E", "Browse", "Sub"));
        File.WriteAllBytes(Path.Combine(standIn.Root, "E", "Browse", "a.txt"), new byte[1500]);
        XboxDirectory browse = xbox.GetDirectory("/E/Browse/");
        // The current directory keeps a trailing slash after a change.
        Assert.Equal("/E/Browse/", xbox.CurrentDirectory);
        Assert.True(xbox.AllowedToWriteInCurrentDirectory());
        Assert.Equal("/E/Browse/Sub", Assert.Single(browse.SubDirectories).Path);
        XboxFile file = Assert.Single(browse.Files);
        Assert.Equal(("a.txt", ".txt", "/E/Browse/a.txt", 1500L), (file.Name, file.Extension, file.Path, file.Size));

        // ".." from /E/Browse/ goes up one level, to /E/.
        xbox.GetDirectory("..");
        Assert.Equal("/E/", xbox.CurrentDirectory);
        xbox.Quit();
        Assert.False(xbox.FTPConnection.Connected);
    }

    [Fact]
    public void AWrongPasswordOrAClosedPortLeavesNoConnection()
    {
        MHXbox xbox = new MHXbox();
        // A wrong password ends with reply 530 and leaves FTPConnection null; a refused connection
        // to port 1 throws SocketException and also leaves it null.
        FTPException refused = Assert.Throws<FTPException>(() => xbox.Connect("127.0.0.1", standIn.Port, XboxStandIn.User, "wrong"));
        Assert.Equal(530, refused.ReplyCode);
        Assert.Null(xbox.FTPConnection);
        Assert.ThrowsAny<System.Net.Sockets.SocketException>(() => xbox.Connect("127.0.0.1", 1, XboxStandIn.User, XboxStandIn.Password));
        Assert.Null(xbox.FTPConnection);
    }

    [Fact]
    public void NewFolderRenameAndDeleteFileReachTheDisk()
    {
        string e = Path.Combine(standIn.Root, "E");
        File.WriteAllText(Path.Combine(e, "old.txt"), "x");
        File.WriteAllText(Path.Combine(e, "gone.txt"), "x");
        MHXbox xbox = standIn.Connect();
        xbox.GetDirectory("/E/");

        xbox.CreateDirectory("Made");
        Assert.True(Directory.Exists(Path.Combine(e, "Made")));
        // DirectoryExists takes a name relative to the current directory or an absolute path.
        Assert.True(xbox.DirectoryExists("Made"));
        Assert.True(xbox.DirectoryExists("/E/Made"));
        Assert.False(xbox.DirectoryExists("Missing"));

        xbox.RenameDirectory("Made", "Renamed");
        // RenameDirectory renames a file as well.
        xbox.RenameDirectory("old.txt", "new.txt");
        Assert.True(Directory.Exists(Path.Combine(e, "Renamed")));
        Assert.True(File.Exists(Path.Combine(e, "new.txt")));

        xbox.DeleteFile("/E/gone.txt");
        Assert.False(File.Exists(Path.Combine(e, "gone.txt")));
        // A second delete of the same file fails with FTPException, and neither delete moves the
        // current directory.
        Assert.Throws<FTPException>(() => xbox.DeleteFile("/E/gone.txt"));
        Assert.Equal("/E/", xbox.CurrentDirectory);
    }

    [Fact]
    public void ListingDatesOfBothFormsAreRead()
    {
        string folder = Path.Combine(standIn.Root, "F", "Dates");
        Directory.CreateDirectory(folder);
        DateTime recent = DateTime.Now.AddHours(-2);
        // Seconds are cut because a recent file's time is expected back only to the minute. The
        // older file is expected at midnight, with no time of day, and a name without a dot has an
        // empty extension.
        recent = new DateTime(recent.Year, recent.Month, recent.Day, recent.Hour, recent.Minute, 0);
        File.WriteAllText(Path.Combine(folder, "recent.bin"), "x");
        File.SetLastWriteTime(Path.Combine(folder, "recent.bin"), recent);
        File.WriteAllText(Path.Combine(folder, "old"), "x");
        File.SetLastWriteTime(Path.Combine(folder, "old"), new DateTime(2019, 3, 4, 15, 30, 0));

        XboxDirectory dates = standIn.Connect().GetDirectory("/F/Dates");
        Assert.Equal(recent, dates.Files.Single(f => f.Name == "recent.bin").ModifiedDate);
        XboxFile old = dates.Files.Single(f => f.Name == "old");
        Assert.Equal((new DateTime(2019, 3, 4), ""), (old.ModifiedDate, old.Extension));
    }
}

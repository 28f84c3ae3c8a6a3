using System.IO;
using System.Linq;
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
        Assert.False(xbox.AllowedToWriteInCurrentDirectory());

        Directory.CreateDirectory(Path.Combine(standIn.Root, "E", "Games"));
        File.WriteAllBytes(Path.Combine(standIn.Root, "E", "Games", "a.txt"), new byte[1500]);
        XboxDirectory games = xbox.GetDirectory("/E/Games");
        Assert.Equal("/E/Games/", xbox.CurrentDirectory);
        Assert.True(xbox.AllowedToWriteInCurrentDirectory());
        XboxFile file = Assert.Single(games.Files);
        Assert.Equal(("a.txt", ".txt", "/E/Games/a.txt", 1500L), (file.Name, file.Extension, file.Path, file.Size));

        xbox.GetDirectory("..");
        Assert.Equal("/E/", xbox.CurrentDirectory);
        xbox.Quit();
        Assert.False(xbox.FTPConnection.Connected);
    }
}

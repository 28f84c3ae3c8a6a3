/*
 * Tests MHDeleteDirectoryThread on a local folder and on a folder reached through the XboxStandIn
 * fixture. Each test builds the same tree with Tree, starts a deletion through Run, and waits for
 * the finish, abort or exception event before checking the reported items, the event order and
 * what is left on disk. The fixture is shared by the whole class, so each Xbox test works in its
 * own folder under the root (E or F).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MHXboxLib;
using XboxCommander;
using Xunit;

/// <summary>
/// Folder deletion through MHDeleteDirectoryThread, locally and on the Xbox stand-in.
/// </summary>
public class DeleteTests : IClassFixture<XboxStandIn>
{
    private readonly XboxStandIn standIn;

    public DeleteTests(XboxStandIn standIn)
    {
        this.standIn = standIn;
    }

    /// <summary>
    /// Three files and three folders (Doomed, a, b): the six items the tests expect to be reported.
    /// </summary>
    private static string Tree(string parent)
    {
        string folder = Path.Combine(parent, "Doomed");
        Directory.CreateDirectory(Path.Combine(folder, "a", "b"));
        File.WriteAllText(Path.Combine(folder, "1.txt"), "1");
        File.WriteAllText(Path.Combine(folder, "a", "2.txt"), "2");
        File.WriteAllText(Path.Combine(folder, "a", "b", "3.txt"), "3");
        return folder;
    }

    /// <summary>
    /// Starts the deletion and waits for its end; returns the items reported and the other
    /// events in order.
    /// </summary>
    private static (List<DeleteEventArgs> items, List<string> events) Run(Action<MHDeleteDirectoryThread> start, bool abortAtFirstItem)
    {
        MHDeleteDirectoryThread thread = new MHDeleteDirectoryThread();
        List<DeleteEventArgs> items = new List<DeleteEventArgs>();
        List<string> events = new List<string>();
        // Set by whichever ending event fires, so Run waits for exactly one outcome.
        ManualResetEvent done = new ManualResetEvent(false);
        thread.OnStartCalculating += () => events.Add("start calculating");
        thread.OnFinishedCalculating += () => events.Add("finished calculating");
        // Abort is called inside the first file event, so the deletion stops before the next item
        // and only that item is recorded.
        thread.OnDeletingFile += e => { items.Add(e); if (abortAtFirstItem) thread.Abort(); };
        thread.OnDeletingDirectory += e => items.Add(e);
        thread.OnFinished += () => { events.Add("finished"); done.Set(); };
        thread.OnAborted += () => { events.Add("aborted"); done.Set(); };
        thread.OnException += () => { events.Add("exception"); done.Set(); };
        start(thread);
        // The handlers run on the deletion thread; the lists are read only after this wait, and a
        // run that does not end within ten seconds fails the test.
        Assert.True(done.WaitOne(10000));
        return (items, events);
    }

    [Fact]
    public void ALocalFolderIsCountedAndDeletedWithAllItsItems()
    {
        string folder = Tree(XboxStandIn.NewFolder());
        // Passing true counts first: both calculating events come before finished, every item
        // carries the total of 6, and the folder itself comes last as item 6, after everything
        // inside it.
        var (items, events) = Run(thread => thread.DeleteDirectory(folder, true), false);

        Assert.False(Directory.Exists(folder));
        Assert.Equal(new[] { "start calculating", "finished calculating", "finished" }, events);
        Assert.Equal(6, items.Count);
        Assert.All(items, e => Assert.Equal(6, e.TotalItems));
        Assert.Equal(("Doomed", 6), (items[5].Name, items[5].CurrentItem));
    }

    [Fact]
    public void AFolderOnTheXboxIsDeletedWithoutCounting()
    {
        string folder = Tree(Path.Combine(standIn.Root, "E"));
        MHXbox xbox = standIn.Connect();
        xbox.GetDirectory("/E/");
        // Passing false skips counting: there are no calculating events, and TotalItems stays 0 on
        // every item.
        var (items, events) = Run(thread => thread.DeleteDirectory("/E/Doomed", xbox, false), false);

        Assert.False(Directory.Exists(folder));
        Assert.Equal(new[] { "finished" }, events);
        Assert.Equal(6, items.Count);
        Assert.All(items, e => Assert.Equal(0, e.TotalItems));
        Assert.False(xbox.DirectoryExists("/E/Doomed"));
    }

    [Fact]
    public void AnAbortStopsBetweenItemsAndLeavesTheRest()
    {
        string local = Tree(XboxStandIn.NewFolder());
        string remote = Tree(Path.Combine(standIn.Root, "F"));
        MHXbox xbox = standIn.Connect();
        xbox.GetDirectory("/F/");

        // The same abort rules are checked once locally and once on the Xbox.
        foreach (Action<MHDeleteDirectoryThread> start in new Action<MHDeleteDirectoryThread>[] {
            thread => thread.DeleteDirectory(local, true),
            thread => thread.DeleteDirectory("/F/Doomed", xbox, true) })
        {
            var (items, events) = Run(start, true);
            // Only the last event is checked, since counting events come before it.
            Assert.Equal("aborted", events[events.Count - 1]);
            Assert.Equal("1.txt", Assert.Single(items).Name);
        }
        foreach (string folder in new[] { local, remote })
        {
            // The one reported file is gone while the deepest file is left, so the abort stops
            // between items.
            Assert.False(File.Exists(Path.Combine(folder, "1.txt")));
            Assert.True(File.Exists(Path.Combine(folder, "a", "b", "3.txt")));
        }
    }
}

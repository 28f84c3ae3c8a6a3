/*
 * Drives Form1 on a form that is constructed but never shown, reaching its private methods,
 * handlers and fields by reflection through the helpers below. Each test first lays out real files
 * in a new temporary folder. It then calls the methods the form would call, with ReadResourceFile
 * always run before BuildFileList, and reads the outcome back from the controls or from disk.
 * Where a method stops in a modal dialog, AnswerDialogs polls on a UI timer and answers or closes
 * the dialog so the call can return.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using MHFileIconLib;
using MHXboxLib.Setting;
using XboxCommander;
using XboxCommander.Classes;
using Xunit;

/// <summary>
/// The program's local jobs through Form1's own methods, on a form that is built but not shown.
/// </summary>
public class Form1Tests
{
    /// <summary>
    /// Invokes a non-public instance method by name. A misspelt name makes GetMethod return null
    /// and the call fail with NullReferenceException, an overloaded name throws
    /// AmbiguousMatchException, and anything the method throws arrives wrapped in
    /// TargetInvocationException.
    /// </summary>
    private static object Call(Form1 form, string method, params object[] arguments)
    {
        return typeof(Form1).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, arguments);
    }

    private static FieldInfo FormField(string name)
    {
        return typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
    }

    /// <summary>
    /// Casts the field's value to T, so a wrong T throws InvalidCastException rather than failing
    /// an assertion.
    /// </summary>
    private static T Field<T>(Form1 form, string name)
    {
        return (T)FormField(name).GetValue(form);
    }

    private static void SetField(Form1 form, string name, object value)
    {
        FormField(name).SetValue(form, value);
    }

    [Fact]
    public void SettingsAndConnectionListAreSavedEncryptedAndReadBack()
    {
        string data = XboxStandIn.NewFolder();
        // XDG_DATA_HOME names the per-user data folder on Linux; pointing it at a new empty folder
        // keeps this test apart from settings left by other runs.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        try
        {
            Form1 form = new Form1();
            Call(form, "InitSettings");
            Field<MHSettings>(form, "settings").UseBoostMode = false;
            Field<List<XboxFTPSetting>>(form, "xboxSettings").Add(new XboxFTPSetting { ID = 1, IP = "192.168.0.7", PortNumber = 2121, UserName = "xbox", Password = "secret" });
            Call(form, "SaveSettings");
            // The raw bytes of the saved connection file must not hold the IP as UTF-8 text, so it
            // is not written in the clear; the second form below still has to read it back.
            Assert.DoesNotContain("192.168.0.7", Encoding.UTF8.GetString(File.ReadAllBytes(Functions.FullFtpSettingsFilePath)));

            // A second form starts from disk alone, so every value asserted below has gone through
            // both SaveSettings and InitSettings.
            Form1 next = new Form1();
            Call(next, "InitSettings");
            Assert.False(Field<MHSettings>(next, "settings").UseBoostMode);
            XboxFTPSetting setting = Assert.Single(Field<List<XboxFTPSetting>>(next, "xboxSettings"));
            Assert.Equal((1, "192.168.0.7", 2121, "xbox", "secret"), (setting.ID, setting.IP, setting.PortNumber, setting.UserName, setting.Password));
        }
        finally
        {
            // Removing the variable again keeps later tests on the default data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        }
    }

    [Fact]
    public void AFolderListsItsFoldersAndFilesAndGoesUpAndFollowsAShortcut()
    {
        string folder = XboxStandIn.NewFolder();
        string target = Directory.CreateDirectory(Path.Combine(folder, "Games")).FullName;
        File.WriteAllBytes(Path.Combine(folder, "notes.txt"), new byte[3000]);
        // Shortcut writes a minimal .lnk whose local base path is the Games folder, for the
        // double-click below to follow.
        File.WriteAllBytes(Path.Combine(folder, "Games.lnk"), Shortcut(target));

        Form1 form = new Form1();
        ListView view = Field<ListView>(form, "lvwLeft");
        Call(form, "ReadResourceFile");
        Call(form, "BuildFileList", folder, view, Field<ImageList>(form, "imglLeft"), "");

        // Expected order: the parent entry, then folders, then plain files, then the shortcut,
        // which shows as Games without its .lnk extension. The parent entry's Tag holds the folder
        // above.
        Assert.Equal(new[] { "..", "Games", "notes.txt", "Games" }, ItemTexts(view));
        Assert.Equal(Path.GetDirectoryName(folder), view.Items[0].Tag);
        Assert.Equal("3 KB", view.Items[2].SubItems[1].Text);
        Assert.True(view.Items[2].ImageIndex > 14);

        // Reading Handle makes the list create its window, which an unshown form never does,
        // before an item is selected for the handler to read.
        IntPtr handle = view.Handle;
        view.Items[3].Selected = true;
        // The handler follows the selected shortcut: the path box takes its target, and the list
        // is rebuilt with only the parent entry because Games is empty.
        Call(form, "lvwLeft_DoubleClick", form, EventArgs.Empty);
        Assert.Equal(target, Field<TextBox>(form, "txtLeftPath").Text);
        Assert.Equal(new[] { ".." }, ItemTexts(view));
    }

    [Fact]
    public void ExtractOffersTheGameFolderFromTheXbeOrElseTheFileName()
    {
        string withXbe = XisoTests.NewImage(XisoTests.NewGameFolder());
        string homebrew = Directory.CreateDirectory(Path.Combine(XboxStandIn.NewFolder(), "Homebrew")).FullName;
        File.WriteAllText(Path.Combine(homebrew, "readme.txt"), "no executable");
        string withoutXbe = Path.Combine(XboxStandIn.NewFolder(), "Homebrew.iso");
        new MHXboxLib.XisoCreateClass().CreateXiso(withoutXbe, homebrew);

        // With GetXbe "1" the xbe title is offered with its colon turned into a space, "Round
        // Trip: The …" becoming "Round Trip  The …". With "0" the image's file name game.iso is
        // offered without its extension. An image with no xbe falls back to its file name even
        // with "1", so Homebrew.iso gives Homebrew.
        Assert.Equal(XisoTests.Title.Replace(':', ' '), OfferedFolderName(withXbe, "1"));
        Assert.Equal("game", OfferedFolderName(withXbe, "0"));
        Assert.Equal("Homebrew", OfferedFolderName(withoutXbe, "1"));
    }

    /// <summary>
    /// The name that Form1.ExtractIso offers in its input box, which is then cancelled.
    /// </summary>
    private static string OfferedFolderName(string iso, string getXbe)
    {
        Form1 form = new Form1();
        SetField(form, "settings", new MHSettings { GetXbe = getXbe });
        SetField(form, "_selectedItem", new ListViewItem { Tag = iso });
        SetField(form, "_destinationPath", XboxStandIn.NewFolder());
        string offered = null;
        // ExtractIso waits in its modal input box; the timer reads the offered text from it and
        // cancels, which lets the call return.
        Timer timer = AnswerDialogs(form, delegate(Form open)
        {
            if (open is frmInput input)
            {
                offered = input.Input;
                input.DialogResult = DialogResult.Cancel;
            }
        });
        Call(form, "ExtractIso", "");
        timer.Stop();
        return offered;
    }

    /// <summary>
    /// While a handler of the form waits in a modal dialog, hands each dialog that opens to answer.
    /// </summary>
    private static Timer AnswerDialogs(Form1 form, Action<Form> answer)
    {
        // A Windows Forms timer ticks through the message loop of the thread that started it. A
        // modal dialog runs such a loop, so the ticks come every 50 ms only while the form waits
        // in one.
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += delegate
        {
            // Each tick hands at most one form other than the tested one to answer; a dialog the
            // answer leaves open is handed over again on the next tick.
            foreach (Form open in Application.OpenForms)
            {
                if (open != form)
                {
                    answer(open);
                    break;
                }
            }
        };
        timer.Start();
        return timer;
    }

    [Fact]
    public void ARenameOntoATakenNameIsRefusedAndTheRowRenamesLater()
    {
        string folder = XboxStandIn.NewFolder();
        File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
        File.WriteAllText(Path.Combine(folder, "b.txt"), "b");
        Directory.CreateDirectory(Path.Combine(folder, "dir"));
        Form1 form = new Form1();
        ListView view = Field<ListView>(form, "lvwLeft");
        Call(form, "ReadResourceFile");
        Call(form, "BuildFileList", folder, view, Field<ImageList>(form, "imglLeft"), "");
        // The row of a.txt is found by its text because folders are listed before files.
        int row = Array.IndexOf(ItemTexts(view), "a.txt");

        List<string> captions = new List<string>();
        // Each refused rename shows one message box; the timer records its caption and closes it
        // so the handler can return.
        Timer timer = AnswerDialogs(form, delegate(Form open)
        {
            captions.Add(open.Text);
            open.Close();
        });
        foreach (string taken in new[] { "b.txt", "dir" })
        {
            // Renaming a.txt onto an existing file or onto an existing folder must set CancelEdit
            // and leave the other entry's contents untouched.
            LabelEditEventArgs refused = new LabelEditEventArgs(row, taken);
            Call(form, "lvwLeft_AfterLabelEdit", view, refused);
            Assert.True(refused.CancelEdit);
        }
        timer.Stop();
        Assert.Equal(new[] { "Error", "Error" }, captions);
        Assert.Equal("b", File.ReadAllText(Path.Combine(folder, "b.txt")));

        // After the two refusals the same row still stands for a.txt, so a free name moves the
        // file together with its contents.
        Call(form, "lvwLeft_AfterLabelEdit", view, new LabelEditEventArgs(row, "c.txt"));
        Assert.Equal("a", File.ReadAllText(Path.Combine(folder, "c.txt")));
        Assert.False(File.Exists(Path.Combine(folder, "a.txt")));
    }

    [Fact]
    public void ADriveOfATerabyteOrMoreIsShownInTerabytes()
    {
        // CalculateDiscSize takes its second and third arguments by reference, and Invoke writes
        // their results back into this array. 3L << 40 is 3 × 1024^4 bytes, so getting exactly 3.0
        // means the terabyte step divides by 1024^4.
        object[] arguments = { 3L << 40, 0.0, "" };
        typeof(Form1).GetMethod("CalculateDiscSize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new Form1(), arguments);
        Assert.Equal((3.0, "TB"), ((double)arguments[1], (string)arguments[2]));
    }

    [Fact]
    public void AFolderSelectedBesideTheDriveListLeavesConnectOn()
    {
        string folder = XboxStandIn.NewFolder();
        Directory.CreateDirectory(Path.Combine(folder, "Games"));
        Form1 form = new Form1();
        ListView view = Field<ListView>(form, "lvwLeft");
        Call(form, "ReadResourceFile");
        Field<TextBox>(form, "txtLeftPath").Text = folder;
        Call(form, "BuildFileList", folder, view, Field<ImageList>(form, "imglLeft"), "");
        IntPtr handle = view.Handle;
        view.Items[Array.IndexOf(ItemTexts(view), "Games")].Selected = true;

        // With a folder row selected beside a local path, the connect button must stay enabled.
        Call(form, "SetLeftToolbarButtons");
        Assert.True(Field<ToolStripItem>(form, "tbtnConnect").Enabled);
    }

    /// <summary>
    /// A file downloaded into the left pane after the right one was listed: its type is known only
    /// from the right pane's list, whose index would show the icon of another type on the left.
    /// </summary>
    [Fact]
    public void AFileAddedToThePaneNotListedLastGetsAnIconOfItsOwnPane()
    {
        string left = XboxStandIn.NewFolder(), right = XboxStandIn.NewFolder();
        File.WriteAllText(Path.Combine(left, "a.txt"), "a");
        File.WriteAllText(Path.Combine(right, "b.dat"), "b");
        Form1 form = new Form1();
        ListView leftView = Field<ListView>(form, "lvwLeft");
        ImageList leftImages = Field<ImageList>(form, "imglLeft");
        Call(form, "ReadResourceFile");
        Call(form, "BuildFileList", left, leftView, leftImages, "");
        // The right pane is listed last, with the file type b.dat that the left pane has not
        // listed.
        Call(form, "BuildFileList", right, Field<ListView>(form, "lvwRight"), Field<ImageList>(form, "imglRight"), "");

        File.WriteAllText(Path.Combine(left, "b.dat"), "b");
        // AddFileItem puts b.dat into the left pane; its image index must differ from the text
        // file's and lie within the left pane's own list, past the first fifteen images.
        Call(form, "AddFileItem", Path.Combine(left, "b.dat"), leftView, leftImages);
        int text = leftView.Items[Array.IndexOf(ItemTexts(leftView), "a.txt")].ImageIndex;
        int data = leftView.Items[Array.IndexOf(ItemTexts(leftView), "b.dat")].ImageIndex;
        Assert.NotEqual(text, data);
        Assert.InRange(data, 15, leftImages.Images.Count - 1);
    }

    [Fact]
    public void TheShellStandInGivesIcons()
    {
        Icon icon = FileIconGetter.GetSmallIcon("readme.txt");
        Assert.Equal(new Size(16, 16), icon.ToBitmap().Size);
    }

    /// <summary>
    /// Texts of the list's rows in display order, so that a whole listing can be compared as one
    /// array.
    /// </summary>
    private static string[] ItemTexts(ListView view)
    {
        string[] texts = new string[view.Items.Count];
        for (int i = 0; i < texts.Length; i++)
            texts[i] = view.Items[i].Text;
        return texts;
    }

    /// <summary>
    /// A .lnk file whose link info holds the target as its local base path.
    /// </summary>
    private static byte[] Shortcut(string target)
    {
        // The target's bytes plus a terminating zero form the local base path; a 12-character
        // target gives 13 bytes.
        byte[] path = Encoding.Default.GetBytes(target + "\0");
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        // Shell link header: its size 0x4C, a zeroed 16-byte class id, then link flags with only
        // 0x2 set, which says a link info structure follows the header.
        writer.Write(0x4C);
        writer.Write(new byte[16]);
        writer.Write(0x2);
        // 4 + 16 + 4 = 24 of the 76 header bytes are written, so 52 zero bytes complete it.
        writer.Write(new byte[0x4C - 24]);
        // The link info is a 28-byte header of seven ints, then the path, then one zero byte as an
        // empty common path suffix; for a 13-byte path its size is 28 + 13 + 1 = 42.
        int headerSize = 28;
        writer.Write(headerSize + path.Length + 1);
        writer.Write(headerSize);
        // Flag 0x1 marks a volume id and local base path. The volume id offset is left at 0, and
        // the local base path starts right after the header, at 28.
        writer.Write(0x1);
        writer.Write(0);
        writer.Write(headerSize);
        writer.Write(0);
        // The suffix follows the path, at 28 + 13 = 41 in the example above.
        writer.Write(headerSize + path.Length);
        writer.Write(path);
        writer.Write((byte)0);
        return stream.ToArray();
    }
}

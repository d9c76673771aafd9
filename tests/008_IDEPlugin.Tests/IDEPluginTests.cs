using System.IO;
using System.Windows.Forms;
using Borland.Studio.ToolsAPI;
using Xunit;

// The plug-in registered through its IDERegister on the IDE stand-in, its menu items clicked. One
// class, because the stand-in is one (static) IDE: the tests run one after another.
public class IDEPluginTests
{
    /// <summary>
    /// Names under which MainMenu.Find looks up the plug-in's two items.
    /// </summary>
    const string Make = "RegionalizeMakeRegionItem", Remove = "RegionalizeRemoveRegionItem";

    /// <summary>A fresh IDE with the plug-in, a project active (the menu needs one), the text open and lines First..Last selected.</summary>
    static TSourceEditor Open(string Text, int First, int Last, string Personality = OTAIDEPersonalities.sDelphiPersonality)
    {
        BorlandIDE.Start();
        IDEPlugin.TIDEPlugin.IDERegister();
        // The menu test shows the need: once this project is closed, the parent item is disabled
        // and clicks do nothing.
        BorlandIDE.Modules.SetActiveProject(new TProject("P.proj", Personality));
        // The file exists only while OpenModule reads it; the editor keeps the text after the file
        // is deleted.
        string FileName = Path.GetTempFileName();
        File.WriteAllText(FileName, Text);
        TSourceEditor Result = BorlandIDE.Modules.OpenModule(FileName).SourceEditor;
        File.Delete(FileName);
        // Lines are counted from 1 and both ends are included, so Open(..., 2, 4) selects the
        // comment, A; and B; in the first Make test.
        Result.SelectLines(First, Last);
        return Result;
    }

    static void Click(string Name)
    {
        // Execute returns false when the item is disabled, as in the menu test, so a refused
        // selection still counts as a successful click here.
        Assert.True(BorlandIDE.MainMenu.Find(Name).Execute());
    }

    [Fact]
    public void MakeRegionPutsADelphiOrCSharpRegionAroundTheSelectedLines()
    {
        // Delphi syntax; the // comment becomes the title (offsets count UTF-8 bytes).
        TSourceEditor Editor = Open("ü\n  // Helpers\n  A;\n  B;\nend.\n", 2, 4);
        Click(Make);
        // The comment line turns into the region line with its indentation kept, and the endregion
        // line copies the indentation of the selection's first line.
        Assert.Equal("ü\n  {$region 'Helpers'}\n  A;\n  B;\n  {$endregion}\nend.\n", Editor.Text);
        Editor = Open("{\n    int A;\n    int B;\n}\n", 2, 3, OTAIDEPersonalities.sCSharpPersonality);
        Click(Make);
        // Without a comment the C# region has no title; both directives take the four-space
        // indentation.
        Assert.Equal("{\n    #region\n    int A;\n    int B;\n    #endregion\n}\n", Editor.Text);
        // A { } comment: its first line's text is the title, the comment stays around the lines.
        Editor = Open("{ Sizes\n  more }\n", 1, 2, OTAIDEPersonalities.sDelphiDotNetPersonality);
        Click(Make);
        // No new lines are added here: the directives sit directly against the comment's opening
        // brace and its closing brace.
        Assert.Equal("{$region 'Sizes'}{\n  more }{$endregion}\n", Editor.Text);
    }

    [Fact]
    public void RemoveRegionTakesTheRegionAwayAndKeepsTheTitleAsComment()
    {
        TSourceEditor Editor = Open("  {$region 'Helpers'}\n  A;\n  {$endregion}\nend.\n", 1, 3);
        Click(Remove);
        // The directive lines go away and the title returns as a // comment with no space, at the
        // region's indentation.
        Assert.Equal("  //Helpers\n  A;\nend.\n", Editor.Text);
        Editor = Open("{$region 'Sizes'}{\n  more }{$endregion}\n", 1, 2);
        Click(Remove);
        // The reverse of the brace case above: the title goes back inside the brace comment's
        // first line.
        Assert.Equal("{Sizes\n  more }\n", Editor.Text);
    }

    /// <summary>
    /// Each row gives the text, the selected lines, the item to click and the message expected
    /// after the plug-in's prefix.
    /// </summary>
    [Theory]
    [InlineData("A;\nB;\n", 1, 1, Make, "The selected text contains less then 2 lines")]
    [InlineData("// T\n{$region}\nA;\n", 1, 3, Make, "The selected text starts with a region directive")]
    [InlineData("(* open\nA;\n", 1, 2, Make, "The selected text is a badly formatted comment")]
    [InlineData("A;\nB;\n", 1, 2, Remove, "The selected text does not start with a region directive")]
    [InlineData("{$region}\nA;\n", 1, 2, Remove, "The selected text does not end with a endregion directive")]
    public void SelectionErrorsGoToTheMessageViewAndLeaveTheText(string Text, int First, int Last, string Item, string Message)
    {
        TSourceEditor Editor = Open(Text, First, Last);
        Click(Item);
        // Exactly one message: the check stops at the first failing rule.
        Assert.Equal(new[] { "[Regionalize] " + Message }, BorlandIDE.Messages.Messages);
        Assert.True(BorlandIDE.Messages.MessageViewVisible);
        Assert.Equal(Text, Editor.Text);
    }

    [Fact]
    public void ColumnBlockSecondViewAndNoModuleAreRefused()
    {
        TSourceEditor Editor = Open("A;\nB;\n", 1, 2);
        Editor.BlockType = OTABlockType.btColumn;
        Click(Make);
        Editor.BlockType = OTABlockType.btNonInclusive;
        Editor.Views.Add(new TEditView(Editor));
        Click(Make);
        BorlandIDE.Modules.CurrentModule = null;
        Click(Remove);
        // One message per click, in the order of the three refusals.
        Assert.Equal(new[] { "[Regionalize] Wrong Selection mode", "[Regionalize] Too many views open, please close all but one",
            "[Regionalize] No Module found" }, BorlandIDE.Messages.Messages);
        Assert.Equal("A;\nB;\n", Editor.Text);
    }

    [Fact]
    public void ShortcutsFromTheOptionsFileAreSetOnFileOpenAndPackageNotifications()
    {
        // The options are read from an .xml file next to the Options assembly, so one is written
        // before Open registers the plug-in.
        string OptionsFile = Path.ChangeExtension(typeof(Options.TOptions).Assembly.Location, ".xml");
        new Options.TOptions { ItemAddShortcut = Keys.Control | Keys.Shift | Keys.R }.StoreTo(OptionsFile);
        try
        {
            Open("A;\n", 1, 1);
        }
        finally
        {
            File.Delete(OptionsFile);
        }
        // The item holds the IDE's shortcut form: Ctrl 0x4000 + Shift 0x2000 + 'R' 0x52 = 0x6052.
        Assert.Equal(0x6052, BorlandIDE.MainMenu.Find(Make).Shortcut);
        // Keys.None (the default) leaves the item's shortcut alone.
        BorlandIDE.MainMenu.Find(Remove).Shortcut = 0x4041;
        // Clearing Make shows that the package notification sets it again, while Remove keeps its
        // own value.
        BorlandIDE.MainMenu.Find(Make).Shortcut = 0;
        BorlandIDE.Service.Notify(OTAFileNotification.ofnPackageInstalled);
        Assert.Equal(0x6052, BorlandIDE.MainMenu.Find(Make).Shortcut);
        Assert.Equal(0x4041, BorlandIDE.MainMenu.Find(Remove).Shortcut);
    }

    [Fact]
    public void MenuIsEnabledOnlyWithAProjectAndShutdownRemovesItemsAndWizard()
    {
        Open("A;\n", 1, 1);
        TMenuItem Parent = BorlandIDE.MainMenu.Find("RegionalizeItem");
        Assert.True(Parent.Enabled);
        ((TProject)BorlandIDE.Modules.ActiveProject).Close();
        Assert.False(Parent.Enabled);
        Assert.False(BorlandIDE.MainMenu.Find(Make).Execute());
        Assert.Empty(BorlandIDE.Messages.Messages);
        // Shutdown must remove both the wizard and every item whose name starts with Regionalize.
        BorlandIDE.Wizards.Shutdown();
        Assert.Empty(BorlandIDE.Wizards.Wizards);
        Assert.DoesNotContain(BorlandIDE.MainMenu.Items, Item => Item.Name.StartsWith("Regionalize"));
    }
}

/*
 * Drives the uses-clause plug-in through its menu. Each test starts the IDE with the plug-in
 * registered, opens a temporary file with some lines selected, clicks items by name and checks the
 * editor text, item states, tray panels and message view. The constructor puts prefix units and a
 * type list in a fresh temp folder and deletes the options file. A test therefore has options only
 * after WriteOptions, written either before Open or followed by a Reload Options click.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Borland.Studio.ToolsAPI;
using TrayAreaInjector;
using Xunit;

// The plug-in registered through its IDERegister on the IDE stand-in, its menu items clicked. One
// class, because the stand-in is one (static) IDE: the tests run one after another.
public class UsesPluginTests : IDisposable
{
    /// <summary>
    /// Two lines that mix plain units with names ending in .T; the reformat test expects one unit a
    /// line, the .T dropped, and System.Windows.Forms, present both ways, kept once.
    /// </summary>
    const string Uses = "uses\n  System.Windows.Forms, SysUtils, System.Collections,\n  Classes, System.Xml.T, System.Windows.Forms.T;\n";
    static readonly string OptionsFile = Path.ChangeExtension(typeof(Options.TOptions).Assembly.Location, ".xml");
    /// <summary>
    /// xUnit makes a new instance for each test, so the GUID gives each test its own folder.
    /// </summary>
    readonly string Folder = Path.Combine(Path.GetTempPath(), "UsesPluginTests" + Guid.NewGuid().ToString("N"));

    public UsesPluginTests()
    {
        // Prefix units as the generator writes them, and a type list.
        Directory.CreateDirectory(Folder);
        // Only these four namespaces have a .T unit, which is why System.Drawing later gains .T
        // and Windows does not.
        foreach (string Namespace in new[] { "System", "System.Collections", "System.Drawing", "System.Windows.Forms" })
            File.WriteAllText(Path.Combine(Folder, Namespace + ".T.pas"), "unit " + Namespace + ".T;\n");
        TypeList.TTypeList List = new TypeList.TTypeList();
        // Timer is listed under three namespaces, and Find Namespaces is expected to offer them in
        // the reverse of this order.
        List.KnownTypes.AddRange(new[] { "Timer,System.Windows.Forms", "Timer,System.Timers", "TArrayList,System.Collections,@", "Timer,System.Windows" });
        List.StoreTo(Path.Combine(Folder, "TypeList.xml"));
        File.Delete(OptionsFile);
    }

    public void Dispose()
    {
        File.Delete(OptionsFile);
        // Recursive, so the .T units and the type list go with the folder.
        Directory.Delete(Folder, true);
    }

    /// <summary>Writes the options file with the prefix units and type list, or with the given options.</summary>
    void WriteOptions(Options.TOptions Options = null)
    {
        (Options ?? new Options.TOptions { PrefixUnitPath = Folder, TypeListPath = Path.Combine(Folder, "TypeList.xml"), TrayAreaInjector = true }).StoreTo(OptionsFile);
    }

    /// <summary>A fresh IDE with the plug-in, a project of the personality active, the text open and lines First..Last selected.</summary>
    static TSourceEditor Open(string Text, int First, int Last, string Personality = OTAIDEPersonalities.sDelphiPersonality)
    {
        BorlandIDE.Start();
        IDEPlugin.TIDEPlugin.IDERegister();
        BorlandIDE.Modules.SetActiveProject(new TProject("P.dproj", Personality));
        // The temp file is deleted once the module is open; from then on the tests work only on
        // the editor's text.
        string FileName = Path.GetTempFileName();
        File.WriteAllText(FileName, Text);
        TSourceEditor Result = BorlandIDE.Modules.OpenModule(FileName).SourceEditor;
        File.Delete(FileName);
        Result.SelectLines(First, Last);
        return Result;
    }

    static TMenuItem Item(string Name)
    {
        return BorlandIDE.MainMenu.Find(Name);
    }

    static void Click(string Name)
    {
        Assert.True(Item(Name).Execute());
    }

    [Fact]
    public void ReformatUsesSortsOneUnitALineAndTakesPrefixUnitsBack()
    {
        TSourceEditor Editor = Open("interface\n\n" + Uses + "\nimplementation\n", 3, 5);
        Assert.False(Item("PUsesTUnitsInsertionItem").Enabled);
        Click("PUsesReformatUsesItem");
        Assert.Equal("interface\n\nuses\n  Classes,\n  System.Collections,\n  System.Windows.Forms,\n  System.Xml,\n  SysUtils;\n\nimplementation\n", Editor.Text);
    }

    [Fact]
    public void PrefixUnitsInsertionAddsPrefixUnitsAndSystemTInTheInterfaceOnly()
    {
        WriteOptions();
        TSourceEditor Editor = Open(Uses + "\n  System.Collections.T, System.Drawing, Windows;\n", 1, 3);
        Assert.True(Item("PUsesTUnitsInsertionItem").Checked);
        // With prefix-unit insertion on, the plain Reformat Uses item is hidden, so this test uses
        // the interface and implementation items.
        Assert.False(Item("PUsesReformatUsesItem").Visible);
        Click("PUsesReformatIntUsesItem");
        Editor.SelectLines(11, 11);
        Click("PUsesNonTUnitsRemovalItem");
        Click("PUsesReformatImplUsesItem");
        Assert.Equal("uses\n  Classes,\n  System.Collections,\n  System.Collections.T,\n  System.T,\n  System.Windows.Forms,\n"
            + "  System.Windows.Forms.T,\n  System.Xml.T,\n  SysUtils;\n\n  System.Collections.T,\n  System.Drawing.T,\n  Windows;\n", Editor.Text);
    }

    /// <summary>Clicks Find Namespaces on the selection; Answer handles the dialog while it is open.</summary>
    static void FindNamespaces(Action<Form, ComboBox, Button> Answer)
    {
        // Click does not return while the dialog is open, so the answer comes from a Windows Forms
        // timer ticking in the dialog's message loop every 100 ms. It stops before calling Answer
        // so that Answer runs only once.
        Timer Timer = new Timer { Interval = 100 };
        Timer.Tick += (Sender, Args) =>
        {
            Form Dialog = Application.OpenForms.OfType<NamespacesDialog.TNamespacesDialog>().FirstOrDefault();
            if (Dialog == null)
                return;
            Timer.Stop();
            // The true argument makes Find search nested controls as well.
            Answer(Dialog, (ComboBox)Dialog.Controls.Find("ComboNamespaces", true)[0], (Button)Dialog.Controls.Find("BtnCopy", true)[0]);
        };
        Timer.Start();
        Click("PUsesFindNamespacesItem");
        Timer.Dispose();
    }

    [Fact]
    public void FindNamespacesListsTheNamespacesOfTheSelectedTypeAndCopiesTheChosenOne()
    {
        WriteOptions();
        TSourceEditor Editor = Open("var\n  Ticker: Timer;\n  Items: TArrayList;\n", 2, 2);
        // BlockAfter 15 minus BlockStart 10 spans five characters, the word Timer in "  Ticker:
        // Timer;".
        Editor.BlockStart = new OTACharPos { Line = 2, CharIndex = 10 };
        Editor.BlockAfter = new OTACharPos { Line = 2, CharIndex = 15 };
        FindNamespaces((Dialog, Combo, Copy) =>
        {
            Assert.Equal(new object[] { "System.Windows", "System.Timers", "System.Windows.Forms" }, Combo.Items.Cast<object>());
            Combo.SelectedIndex = 2;
            Copy.PerformClick();
        });
        Assert.Equal("System.Windows.Forms", Clipboard.GetText());
        Editor.SelectLines(1, 1);
        FindNamespaces((Dialog, Combo, Copy) =>
        {
            Assert.Empty(Combo.Items);
            Assert.False(Copy.Enabled);
            Dialog.Close();
        });
    }

    [Fact]
    public void ReloadOptionsPersonalityAndNotificationsSetTheItemsAndTrayPanels()
    {
        // No options file yet: the Delphi project enables the Uses menu, but insertion and Find
        // Namespaces stay disabled.
        Open("uses A;\n", 1, 1);
        TMenuItem Uses = Item("PUsesItem");
        Assert.True(Uses.Enabled);
        Assert.False(Item("PUsesTUnitsInsertionItem").Enabled);
        Assert.False(Item("PUsesFindNamespacesItem").Enabled);
        WriteOptions();
        Click("PUsesReloadOptionsItem");
        Assert.True(Item("PUsesTUnitsInsertionItem").Enabled);
        Assert.True(Item("PUsesFindNamespacesItem").Enabled);
        // Tray panels appear on idle; Panels is ordered by increasing number, so its last two
        // values are the newest panels.
        BorlandIDE.IdleNotifier.DoIdle();
        Assert.Equal(new[] { "Prefix Units: Off", "Delphi.Personality" }, TrayAreaClass.Panels.Values.Skip(TrayAreaClass.Panels.Count - 2));
        Click("PUsesTUnitsInsertionItem");
        Assert.Equal(new[] { "Prefix Units: On", "Delphi.Personality" }, TrayAreaClass.Panels.Values.Skip(TrayAreaClass.Panels.Count - 2));
        // The shortcuts of the options are set when a file opens or packages change.
        WriteOptions(new Options.TOptions { ItemFindNamespacesShortCut = Keys.Control | Keys.Shift | Keys.N });
        Click("PUsesReloadOptionsItem");
        Assert.False(Item("PUsesTUnitsInsertionItem").Checked);
        Assert.True(Item("PUsesReformatUsesItem").Visible);
        // Reloading alone leaves the shortcut at 0; only the package notification below sets it.
        Assert.Equal(0, Item("PUsesFindNamespacesItem").Shortcut);
        BorlandIDE.Service.Notify(OTAFileNotification.ofnPackageInstalled);
        Assert.Equal(0x604E, Item("PUsesFindNamespacesItem").Shortcut);
        BorlandIDE.Modules.SetActiveProject(new TProject("P.csproj", OTAIDEPersonalities.sCSharpPersonality));
        Assert.False(Uses.Enabled);
    }

    [Fact]
    public void ErrorsGoToTheMessageViewAndLeaveTheText()
    {
        TSourceEditor Editor = Open("\nuses A;\n", 1, 1);
        Click("PUsesReformatUsesItem");
        Editor.BlockType = OTABlockType.btColumn;
        Click("PUsesReformatUsesItem");
        Editor.BlockType = OTABlockType.btNonInclusive;
        Editor.Views.Add(new TEditView(Editor));
        Click("PUsesReformatUsesItem");
        BorlandIDE.Modules.CurrentModule = null;
        Click("PUsesReformatUsesItem");
        Assert.Equal(new[] { "[Uses Reformat] Unable to reformat the selected text", "[Uses Reformat] Wrong Selection mode",
            "[Uses Reformat] Too many views open, please close all but one", "[Uses Reformat] No Module found" }, BorlandIDE.Messages.Messages);
        Assert.True(BorlandIDE.Messages.MessageViewVisible);
        // None of the four failures changed the text.
        Assert.Equal("\nuses A;\n", Editor.Text);
    }
}

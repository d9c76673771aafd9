using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Borland.Studio.ToolsAPI;
using TrayAreaInjector;
using Xunit;

// The error-insight plug-in registered through its IDERegister on the IDE stand-in, its menu items
// clicked and the IDE's events raised. One class, because the stand-in is one (static) IDE.
public class IDEPluginTests
{
    const string Check = "DEInsightCheckItem", Dynamic = "DEInsightDynamicEnableItem", ErrorInsight = "EditorOptionsErrorInsight";

    /// <summary>A fresh IDE (error insight as given) with the plug-in registered on these options (null: no file).</summary>
    static void Register(Options.TOptions Options, bool ErrorInsightOn = true)
    {
        BorlandIDE.Start();
        TrayAreaClass.Panels.Clear();
        BorlandIDE.Service.EnvironmentOptions.SetOptionValue(ErrorInsight, ErrorInsightOn);
        string OptionsFile = Path.ChangeExtension(typeof(Options.TOptions).Assembly.Location, ".xml");
        if (Options != null)
            Options.StoreTo(OptionsFile);
        try
        {
            IDEPlugin.TIDEPlugin.IDERegister();
        }
        finally
        {
            File.Delete(OptionsFile);
        }
    }

    static TMenuItem Item(string Name)
    {
        return BorlandIDE.MainMenu.Find(Name);
    }

    /// <summary>Check mark, IDE option and tray text agree on the state.</summary>
    static void AssertChecking(bool On)
    {
        Assert.Equal(On, Item(Check).Checked);
        Assert.Equal(On, BorlandIDE.Service.EnvironmentOptions.GetOptionValue(ErrorInsight));
        Assert.Equal(On ? "Error Insight: On" : "Error Insight: Off", TrayAreaClass.Panels.Values.Single());
    }

    [Fact]
    public void CheckFollowsTheIdeOptionAtStartAndFlipsOptionTrayAndEditor()
    {
        Register(new Options.TOptions { TrayAreaInjector = true }, false);
        Assert.False(Item(Check).Checked);
        string FileName = Path.GetTempFileName();
        TSourceEditor Editor = BorlandIDE.Modules.OpenModule(FileName).SourceEditor;
        File.Delete(FileName);
        Assert.True(Item(Check).Execute());
        AssertChecking(true);
        Assert.True(Editor.Modified);
        Item(Check).Execute();
        AssertChecking(false);
        // Without a current module only the mark, option and tray change.
        BorlandIDE.Modules.CurrentModule = null;
        Item(Check).Execute();
        AssertChecking(true);
    }

    [Fact]
    public void DynamicModeEnableStartsFromTheOptionsAndFlips()
    {
        Register(new Options.TOptions { DynamicEnabledDefault = true });
        Assert.True(Item(Dynamic).Checked);
        Item(Dynamic).Execute();
        Assert.False(Item(Dynamic).Checked);
        // No options file: the defaults, dynamic mode off and Keys.None, which leaves the shortcut alone.
        Register(null);
        Assert.False(Item(Dynamic).Checked);
        Item(Check).Shortcut = 0x4041;
        BorlandIDE.Service.Notify(OTAFileNotification.ofnPackageInstalled);
        Assert.Equal(0x4041, Item(Check).Shortcut);
    }

    [Fact]
    public void DynamicModeTurnsCheckingOffOnAProjectChangeAndOnAfterACompile()
    {
        Register(new Options.TOptions { DynamicEnabledDefault = true, TrayAreaInjector = true });
        BorlandIDE.Modules.SetActiveProject(new TProject("P.dproj", OTAIDEPersonalities.sDelphiPersonality));
        AssertChecking(false);
        BorlandIDE.Service.Compile();
        AssertChecking(true);
        // Without dynamic mode neither changes the checking.
        Item(Dynamic).Execute();
        BorlandIDE.Modules.SetActiveProject(null);
        AssertChecking(true);
        Item(Check).Execute();
        BorlandIDE.Service.Compile();
        AssertChecking(false);
    }

    [Fact]
    public void ShortcutOnNotificationsTrayOnFirstIdleAndShutdownRemovesThePanel()
    {
        Register(new Options.TOptions { ItemCheckShortcut = Keys.Control | Keys.Alt | Keys.E, TrayAreaInjector = true });
        Assert.Equal(0, Item(Check).Shortcut);
        foreach (OTAFileNotification Code in new[] { OTAFileNotification.ofnPackageInstalled, OTAFileNotification.ofnPackageUninstalled, OTAFileNotification.ofnFileOpened })
        {
            Item(Check).Shortcut = 0;
            BorlandIDE.Service.Notify(Code);
            Assert.Equal(0xC045, Item(Check).Shortcut);
        }
        Assert.Empty(TrayAreaClass.Panels);
        BorlandIDE.IdleNotifier.DoIdle();
        AssertChecking(true);
        // The tray is no COM object here, so releasing it fails after its panel is removed.
        Assert.Throws<ArgumentException>(() => BorlandIDE.Wizards.Shutdown());
        Assert.Empty(TrayAreaClass.Panels);
    }
}

/*
 * Tests the options sets plug-in end to end on the BorlandIDE classes. Register restarts the IDE,
 * writes or deletes the options file around IDERegister and makes a project active. Each test then
 * drives the menu item, the idle notifier, module saving or shutdown. Dialog operates the modal
 * sets dialog from an Application.Idle handler, because Execute is still running while the dialog
 * is up. Sets reads back the file written beside the project, named after it with .bdsproj.sets.
 * Each test instance gets its own temp folder, which Dispose deletes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Borland.Studio.ToolsAPI;
using Commons;
using Options;
using ProjectOptionsSets;
using SetsDialog;
using TrayAreaInjector;
using Xunit;

// The options sets plug-in registered through its IDERegister on the IDE stand-in, its menu item
// clicked and the modal dialog's buttons pressed once it is up; the project's events raised. One
// class, because the stand-in is one (static) IDE.
public class IDEPluginTests : IDisposable
{
    const string ItemName = "ProjectOptionsSetsItem";
    /// <summary>
    /// xUnit makes one instance per test, so each test has its own folder and sets files.
    /// </summary>
    readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    public void Dispose()
    {
        Directory.Delete(Dir, true);
    }

    /// <summary>A fresh IDE with the plug-in registered on these options (null: no file) and the project (if any) active.</summary>
    static TProject Register(TOptions Options, string ProjectFile, string Personality = OTAIDEPersonalities.sDelphiPersonality, params object[] NamesValues)
    {
        BorlandIDE.Start();
        TrayAreaClass.Panels.Clear();
        // The options file sits beside the Options assembly with an .xml extension and exists only
        // while IDERegister runs.
        string OptionsFile = Path.ChangeExtension(typeof(TOptions).Assembly.Location, ".xml");
        if (Options != null)
            Options.StoreTo(OptionsFile);
        else
            File.Delete(OptionsFile);
        try
        {
            IDEPlugin.TIDEPlugin.IDERegister();
        }
        finally
        {
            File.Delete(OptionsFile);
        }
        // NamesValues are name, value pairs set on the project; ModifiedState is then cleared so
        // they do not count as unsaved changes.
        TProject Result = ProjectFile == null ? null : new TProject(ProjectFile, Personality);
        for (int I = 0; Result != null && I < NamesValues.Length; I += 2)
            Result.Options.SetOptionValue((string)NamesValues[I], NamesValues[I + 1]);
        if (Result != null)
            Result.Options.ModifiedState = false;
        // A null project is made active too, leaving the plug-in with no project.
        BorlandIDE.Modules.SetActiveProject(Result);
        return Result;
    }

    static TMenuItem Item()
    {
        return BorlandIDE.MainMenu.Find(ItemName);
    }

    static T Field<T>(TSetsDialog Dialog, string Name)
    {
        // A wrong name makes GetField return null, and GetValue then throws.
        return (T)typeof(TSetsDialog).GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Dialog);
    }

    /// <summary>
    /// Clicks the menu item; each step puts its text into the combo and presses its button on the
    /// shown dialog, or calls the handler named ..._Click (New is off for a listed name, and the combo
    /// takes the listed case of a name put in).
    /// </summary>
    static void Dialog(Action<TSetsDialog> Check, params string[] TextButton)
    {
        Exception Failure = null;
        EventHandler Handler = null;
        Handler = (Sender, Args) =>
        {
            // Idle fires repeatedly, so the handler waits for a visible sets dialog and only then
            // unhooks itself.
            TSetsDialog Dialog = Application.OpenForms.OfType<TSetsDialog>().FirstOrDefault(Form => Form.Visible);
            if (Dialog == null)
                return;
            Application.Idle -= Handler;
            try
            {
                // Steps come in pairs: the combo text, then a button name or a handler name ending
                // in _Click.
                for (int I = 0; I < TextButton.Length; I += 2)
                {
                    Field<ComboBox>(Dialog, "ComboSetsNames").Text = TextButton[I];
                    if (TextButton[I + 1].EndsWith("_Click"))
                        typeof(TSetsDialog).GetMethod(TextButton[I + 1], BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Dialog, new object[] { null, EventArgs.Empty });
                    else
                        Field<Button>(Dialog, TextButton[I + 1]).PerformClick();
                }
                Check(Dialog);
            }
            catch (Exception E)
            {
                // The failure is kept and rethrown after Execute returns, instead of being thrown
                // inside the Idle event.
                Failure = E;
            }
            // Steps that set no result still close the dialog, as Cancel.
            if (Dialog.DialogResult == DialogResult.None)
                Dialog.DialogResult = DialogResult.Cancel;
        };
        Application.Idle += Handler;
        Assert.True(Item().Execute());
        if (Failure != null)
            throw Failure;
    }

    static TProjectOptionsSets Sets(string FileName)
    {
        return (TProjectOptionsSets)TSettingsObject.LoadFrom(new TSettingsObject.MetaClass(typeof(TProjectOptionsSets)), FileName);
    }

    static string Values(TProjectOptionsSet Set)
    {
        // Formats a set as "Name=Value" pairs joined by commas, e.g. "X=1,Y=y".
        return string.Join(",", Set.Values.Cast<TProjectOption>().Select(Option => Option.Name + "=" + Option.Value));
    }

    static TProjectOptionsSet Set(string Name, params object[] NamesValues)
    {
        TProjectOptionsSet Result = new TProjectOptionsSet { Name = Name };
        for (int I = 0; I < NamesValues.Length; I += 2)
            Result.Values.Add(new TProjectOption { Name = (string)NamesValues[I], Value = NamesValues[I + 1] });
        return Result;
    }

    [Fact]
    public void NewDebugReleaseNewAndActivateKeepTheSetsBesideTheProject()
    {
        TOptions Options = new TOptions { TrayAreaInjector = true };
        // outputdir is given in lower case, yet OutputDir, which is set on the project, appears in
        // neither saved set.
        Options.IgnoreOptions.Add("outputdir");
        // DebugInfo is false in every case, Optimization true only where Assertions matches
        // "TRUE", and Defines RELEASE only where Assertions is false. With Assertions true on the
        // project, Release gets DebugInfo=False and Optimization=True but keeps Defines=DEBUG.
        Options.ReleaseValues.Add(new TReleaseProjectOption { Name = "DebugInfo", Value = false });
        Options.ReleaseValues.Add(new TReleaseProjectOption { Name = "Optimization", Value = true, Conditions = { Set("", "Assertions", "TRUE").Values[0] } });
        Options.ReleaseValues.Add(new TReleaseProjectOption { Name = "Defines", Value = "RELEASE", Conditions = { Set("", "Assertions", false).Values[0] } });
        TProject Project = Register(Options, Path.Combine(Dir, "App.dpr"), OTAIDEPersonalities.sDelphiPersonality,
            "DebugInfo", true, "Optimization", false, "Assertions", true, "Defines", "DEBUG", "OutputDir", "bin");
        BorlandIDE.IdleNotifier.DoIdle();
        // An empty name with New Debug/Release makes Debug and Release, and Mine is added with
        // New. The name mine goes straight to the New handler, since the button is off for a
        // listed name, and gives the duplicate message. Release is then activated.
        Dialog(Dialog => { }, "", "BtnNewDebugRelease", "Mine", "BtnNew", "mine", "BtnNew_Click", "Release", "BtnActivate");
        TProjectOptionsSets Saved = Sets(Path.Combine(Dir, "App.bdsproj.sets"));
        Assert.Equal("Release", Saved.LastActivated);
        Assert.Equal(new[] { "Debug", "Release", "Mine" }, Saved.Item.Cast<TProjectOptionsSet>().Select(Set => Set.Name));
        Assert.Equal("DebugInfo=True,Optimization=False,Assertions=True,Defines=DEBUG", Values((TProjectOptionsSet)Saved.Item[0]));
        Assert.Equal("DebugInfo=False,Optimization=True,Assertions=True,Defines=DEBUG", Values((TProjectOptionsSet)Saved.Item[1]));
        Assert.Equal(new[] { "[Options Sets] A Options Set named Mine already exist" }, BorlandIDE.Messages.Messages);
        // Activated and saved: the project has the set's values, the menu and tray its name.
        Assert.Equal(false, Project.Options.GetOptionValue("DebugInfo"));
        Assert.False(Project.Options.ModifiedState);
        Assert.Equal("&Options Sets...[Release]", Item().Text);
        Assert.Equal(new[] { "Release", OTAIDEPersonalities.sDelphiPersonality }, TrayAreaClass.Panels.Values);
    }

    [Fact]
    public void DeletingTheLastActivatedSetClearsItsName()
    {
        // Stored before registering, so the plug-in finds the two sets, with B last activated, for
        // the project.
        TProjectOptionsSets Saved = new TProjectOptionsSets { LastActivated = "B", Item = { Set("A", "X", 1), Set("B", "X", 2) } };
        Saved.StoreTo(Path.Combine(Dir, "App.bdsproj.sets"));
        Register(null, Path.Combine(Dir, "App.dpr"));
        Assert.Equal("&Options Sets...[B]", Item().Text);
        // Deleting B empties the dialog's current name, the file's LastActivated and the brackets
        // in the menu text.
        Dialog(Dialog => Assert.Equal("", Dialog.CurrentSetName), "B", "BtnDelete");
        Saved = Sets(Path.Combine(Dir, "App.bdsproj.sets"));
        Assert.Equal("", Saved.LastActivated);
        Assert.Equal("A", ((TProjectOptionsSet)Saved.Item.Cast<TProjectOptionsSet>().Single()).Name);
        Assert.Equal("&Options Sets...[]", Item().Text);
    }

    [Fact]
    public void OtherPersonalitiesGetADisabledItemAndNoProjectAHiddenOne()
    {
        // A C# project keeps the item but disables it, with no set name shown.
        Register(new TOptions { TrayAreaInjector = true }, Path.Combine(Dir, "App.csproj"), OTAIDEPersonalities.sCSharpPersonality);
        Assert.False(Item().Enabled);
        Assert.Equal("&Options Sets...[]", Item().Text);
        BorlandIDE.IdleNotifier.DoIdle();
        Assert.Equal(new[] { "", OTAIDEPersonalities.sCSharpPersonality }, TrayAreaClass.Panels.Values);
        // With no project at all, the item is hidden and Execute reports false.
        Register(null, null);
        Assert.False(Item().Visible);
        Assert.False(Item().Execute());
    }

    [Fact]
    public void SavingModifiedOptionsSyncsTheActivatedSetAndRenameMovesTheSets()
    {
        // LastActivated is "a" while the set is named "A".
        new TProjectOptionsSets { LastActivated = "a", Item = { Set("A", "X", 1), Set("B", "X", 1) } }.StoreTo(Path.Combine(Dir, "App.bdsproj.sets"));
        TProject Project = Register(null, Path.Combine(Dir, "App.dpr"), OTAIDEPersonalities.sDelphiPersonality, "X", 1);
        Project.Options.SetOptionValue("Y", "y");
        BorlandIDE.Modules.SaveAll();
        TProjectOptionsSets Saved = Sets(Path.Combine(Dir, "App.bdsproj.sets"));
        // Saving the modified project writes its options, Y added, into set A only, so "a" found
        // "A"; B keeps X=1.
        Assert.Equal(new[] { "X=1,Y=y", "X=1" }, Saved.Item.Cast<TProjectOptionsSet>().Select(Values));
        // Rename moves the sets file to the new project name, keeping the last activated name.
        Project.Rename(Path.Combine(Dir, "New.dpr"));
        Assert.False(File.Exists(Path.Combine(Dir, "App.bdsproj.sets")));
        Assert.Equal("a", Sets(Path.Combine(Dir, "New.bdsproj.sets")).LastActivated);
    }

    [Fact]
    public void ShutdownRemovesTheSetPanelAndStopsAtTheComRelease()
    {
        Register(new TOptions { TrayAreaInjector = true }, Path.Combine(Dir, "App.dpr"));
        BorlandIDE.IdleNotifier.DoIdle();
        // The tray is no COM object here, so releasing it fails after the set name's panel is removed.
        Assert.Throws<ArgumentException>(() => BorlandIDE.Wizards.Shutdown());
        Assert.Equal(new[] { OTAIDEPersonalities.sDelphiPersonality }, TrayAreaClass.Panels.Values);
    }
}

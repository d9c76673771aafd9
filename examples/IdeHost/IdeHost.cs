// IdeHost: the one short example that does the IDE's part for an IDE plug-in (001, 003, 007, 008) on
// the IDE stand-ins (stubs/Borland.Studio.ToolsAPI, stubs/TrayAreaInjector). It loads the plug-in
// assembly by path and calls its IDERegister as the IDE does, opens the project and the source file
// asked for, runs the steps in order and prints tool messages, menu item changes and tray panels.
//   IdeHost PLUGIN.dll [--env NAME=VALUE]... [--project FILE [--personality NAME] [--option NAME=VALUE]...]
//                      [--source FILE [--select FIRST:LAST]] STEP...
//   STEP: menu:ITEMNAME | idle | notify:CODE | compile | save | rename:FILE | close | shutdown
// At the end the source buffer is written back to its file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Borland.Studio.ToolsAPI;
using TrayAreaInjector;

static class IdeHost
{
    /// <summary>
    /// Set only by --project; the rename and close steps need it, and Report prints project options
    /// only while it is set.
    /// </summary>
    static TProject Project;
    static TModule Module;
    /// <summary>
    /// Errors counts events that threw and decides the exit code; MessagesShown is the index of the
    /// first tool message not yet printed.
    /// </summary>
    static int Errors, MessagesShown;
    /// <summary>
    /// The last printed texts, so Report prints each only when it changes.
    /// </summary>
    static string WizardsShown, OptionsShown, ProjectOptionsShown;
    static bool ModifiedShown;
    /// <summary>
    /// Captured when the type is initialized; Report skips these items and lists only the others.
    /// </summary>
    static HashSet<TMenuItem> BuiltIn = new HashSet<TMenuItem>(BorlandIDE.MainMenu.Items);
    /// <summary>
    /// Last printed description of each listed item, compared in Report to find changed and removed
    /// items.
    /// </summary>
    static Dictionary<TMenuItem, string> ItemsShown = new Dictionary<TMenuItem, string>();

    [STAThread]
    static int Main(string[] Args)
    {
        string Source = null, Select = null, ProjectFile = null, Personality = OTAIDEPersonalities.sDelphiPersonality;
        List<string> Options = new List<string>(), Environment = new List<string>(), Steps = new List<string>();
        // Starts at 1 because Args[0] is the plug-in path; each option takes the next argument,
        // and any other word is a step checked only when it runs.
        for (int I = 1; I < Args.Length; I++)
            switch (Args[I])
            {
                case "--source": Source = Args[++I]; break;
                case "--select": Select = Args[++I]; break;
                case "--project": ProjectFile = Args[++I]; break;
                case "--personality": Personality = Args[++I]; break;
                case "--option": Options.Add(Args[++I]); break;
                case "--env": Environment.Add(Args[++I]); break;
                default: Steps.Add(Args[I]); break;
            }
        // Set before registration so IDERegister already sees them; here the value ends at the
        // next '=', so A=x=y sets A to x, while --option keeps x=y.
        foreach (string Option in Environment)
            BorlandIDE.Service.EnvironmentOptions.SetOptionValue(Option.Split('=')[0], Value(Option.Split('=')[1]));
        // A missing type or a failing IDERegister is printed and counted like any other step
        // instead of stopping the run.
        Run("register " + Args[0], () => Assembly.LoadFrom(Path.GetFullPath(Args[0])).GetType("IDEPlugin.TIDEPlugin", true).GetMethod("IDERegister").Invoke(null, null));
        if (ProjectFile != null)
        {
            Project = new TProject(Path.GetFullPath(ProjectFile), Personality);
            foreach (string Option in Options)
            {
                string[] Pair = Option.Split(new char[] { '=' }, 2);
                Project.Options.SetOptionValue(Pair[0], Value(Pair[1]));
            }
            // Clears the modified flag so the values given on the command line do not count as
            // changes.
            Project.Options.ModifiedState = false;
            Run("open project " + ProjectFile + " (" + Personality + ")", () => BorlandIDE.Modules.SetActiveProject(Project));
        }
        if (Source != null)
            Run("open " + Source + (Select == null ? "" : " lines " + Select), () =>
            {
                Module = BorlandIDE.Modules.OpenModule(Path.GetFullPath(Source));
                if (Select != null)
                    Module.SourceEditor.SelectLines(int.Parse(Select.Split(':')[0]), int.Parse(Select.Split(':')[1]));
            });
        foreach (string Step in Steps)
            Run(Step, () => DoStep(Step.Split(':')[0], Step.Substring(Step.Split(':')[0].Length).TrimStart(':')));
        if (Module != null)
        {
            Module.Save();
            Console.WriteLine("wrote " + Source);
        }
        foreach (KeyValuePair<int, string> Panel in TrayAreaClass.Panels)
            Console.WriteLine("tray panel {0}: \"{1}\"", Panel.Key, Panel.Value);
        return Errors == 0 ? 0 : 1;
    }

    static void DoStep(string Name, string Arg)
    {
        // Checked before the switch so the error goes through Run and counts like a plug-in
        // failure.
        if ((Name == "rename" || Name == "close") && Project == null)
            throw new InvalidOperationException("no project is open");
        switch (Name)
        {
            case "menu":
                TMenuItem Item = BorlandIDE.MainMenu.Find(Arg);
                if (Item == null)
                    throw new ArgumentException("no menu item " + Arg);
                // An unreachable item is printed but not counted as an error.
                if (!Item.Execute())
                    Console.WriteLine("  " + Arg + " can't be reached: it or a menu above it is hidden or disabled");
                break;
            case "idle": BorlandIDE.IdleNotifier.DoIdle(); break;
            case "notify":
                // The code must be an OTAFileNotification member name; Enum.Parse is
                // case-sensitive here and an unknown name throws.
                BorlandIDE.Service.Notify((OTAFileNotification)Enum.Parse(typeof(OTAFileNotification), Arg));
                break;
            case "compile": BorlandIDE.Service.Compile(); break;
            case "save": BorlandIDE.Modules.SaveAll(); break;
            case "rename": Project.Rename(Path.GetFullPath(Arg)); break;
            case "close": Project.Close(); break;
            case "shutdown": BorlandIDE.Wizards.Shutdown(); break;
            default: throw new ArgumentException("unknown step " + Name);
        }
    }

    /// <summary>Runs one IDE event; what the plug-in throws is printed, as the IDE shows it.</summary>
    static void Run(string Title, Action Action)
    {
        Console.WriteLine("> " + Title);
        try
        {
            Action();
        }
        catch (Exception E)
        {
            // Reflection wraps what IDERegister throws in TargetInvocationException; unwrapping
            // prints the plug-in's own exception.
            while (E is TargetInvocationException && E.InnerException != null)
                E = E.InnerException;
            Console.WriteLine("  error: {0}: {1}", E.GetType().Name, E.Message);
            Errors++;
        }
        // Runs after failures too, so changes made before a throw are still printed.
        Report();
    }

    /// <summary>Prints new tool messages, the plug-in menu items that changed and the registered wizards.</summary>
    static void Report()
    {
        List<string> Messages = BorlandIDE.Messages.Messages;
        for (; MessagesShown < Messages.Count; MessagesShown++)
            Console.WriteLine("  message: " + Messages[MessagesShown]);
        Dictionary<TMenuItem, string> Items = new Dictionary<TMenuItem, string>();
        foreach (TMenuItem Item in BorlandIDE.MainMenu.Items)
            if (!BuiltIn.Contains(Item))
            {
                // Two spaces per menu level; e.g. a depth-1 disabled item with shortcut 0x4053
                // reads '  Name "Text" disabled Ctrl+S'.
                Items[Item] = new string(' ', 2 * Item.Depth) + Item.Name + " \"" + Item.Text + "\"" + (Item.Enabled ? "" : " disabled")
                    + (Item.Visible ? "" : " hidden") + (Item.Checked ? " checked" : "") + (Item.Shortcut == 0 ? "" : " " + ShortcutText(Item.Shortcut));
                string Shown;
                if (!ItemsShown.TryGetValue(Item, out Shown) || Shown != Items[Item])
                    Console.WriteLine("  menu: " + Items[Item]);
            }
        // Items printed last time but gone from the menu now are reported as removed.
        foreach (TMenuItem Item in ItemsShown.Keys)
            if (!Items.ContainsKey(Item))
                Console.WriteLine("  menu: " + Item.Name + " removed");
        ItemsShown = Items;
        TOTAOptions Environment = (TOTAOptions)BorlandIDE.Service.EnvironmentOptions;
        string Options = string.Join(", ", Environment.GetOptionNames().Select(Name => Name + "=" + Environment.GetOptionValue(Name)));
        if (Options != OptionsShown)
            Console.WriteLine("  environment options: " + Options);
        OptionsShown = Options;
        string ProjectOptions = Project == null ? null : string.Join(", ", Project.Options.GetOptionNames().Select(Name => Name + "=" + Project.Options.GetOptionValue(Name)));
        // The assignment in the condition records the new text; no project gives null, which never
        // prints.
        if (ProjectOptions != ProjectOptionsShown && (ProjectOptionsShown = ProjectOptions) != null)
            Console.WriteLine("  project options: " + ProjectOptions);
        // ModifiedShown starts false, so the editor line first appears when the buffer becomes
        // modified.
        if (Module != null && Module.SourceEditor.Modified != ModifiedShown)
            Console.WriteLine("  editor: " + ((ModifiedShown = Module.SourceEditor.Modified) ? "modified" : "saved"));
        string Wizards = string.Join(", ", BorlandIDE.Wizards.Wizards.Values.Select(Wizard => Wizard.IDString));
        if (Wizards != WizardsShown)
            Console.WriteLine("  wizards: " + ((WizardsShown = Wizards) == "" ? "none" : Wizards));
    }

    /// <summary>The IDE's shortcut number (Ctrl 0x4000, Shift 0x2000, Alt 0x8000, key code) as text.</summary>
    static string ShortcutText(int Shortcut)
    {
        // The 0xFF mask keeps the key code, e.g. 0x6053 gives Ctrl+Shift+S; modifiers always print
        // in the order Ctrl, Shift, Alt.
        return ((Shortcut & 0x4000) != 0 ? "Ctrl+" : "") + ((Shortcut & 0x2000) != 0 ? "Shift+" : "")
            + ((Shortcut & 0x8000) != 0 ? "Alt+" : "") + (Keys)(Shortcut & 0xFF);
    }

    /// <summary>An option value as the IDE keeps it: a boolean, a number or text.</summary>
    static object Value(string Text)
    {
        bool Flag;
        int Number;
        // Boolean is tried first, then integer: True or false in any case gives a bool, 1 gives
        // the number 1, and anything else stays text.
        if (bool.TryParse(Text, out Flag))
            return Flag;
        if (int.TryParse(Text, out Number))
            return Number;
        return Text;
    }
}

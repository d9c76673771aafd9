// Stand-in for the IDE's plug-in API (Borland.Studio.ToolsAPI). The IDE is a host that is not
// rebuilt; this plain replacement holds the members that the plug-ins 001, 003, 007 and 008 call,
// written from their callers, each working on the state kept here: a main menu, modules with a
// source editor over a UTF-8 text buffer, reader, writer and views, the message view, file
// notifications, idle, wizards, environment options, projects and their options. The T... classes
// are the IDE's side, driven by examples/IdeHost (and the tests) as the IDE would.
// Enum values keep the IDE's numbers, which plug-ins compare as integers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Borland.Studio.ToolsAPI
{
    public enum OTAMenuItemLocation { otamlBefore = 0, otamlAfter = 1, otamlChild = 2 }

    public enum OTABlockType { btInclusive = 0, btLine = 1, btColumn = 2, btNonInclusive = 3 }

    public enum OTAFileNotification
    {
        ofnFileOpened = 1, ofnPackageInstalled = 7, ofnPackageUninstalled = 8, ofnActiveProjectChanged = 9
    }

    /// <summary>A place in the editor: Line counts from 1, CharIndex from 0.</summary>
    public struct OTACharPos
    {
        public int CharIndex;
        public int Line;
    }

    public static class OTAIDEPersonalities
    {
        public const string sDelphiPersonality = "Delphi.Personality";
        public const string sDelphiDotNetPersonality = "DelphiDotNet.Personality";
        public const string sCSharpPersonality = "CSharp.Personality";
    }

    public class FileNotificationEventArgs : EventArgs
    {
        public readonly OTAFileNotification NotifyCode;
        public FileNotificationEventArgs(OTAFileNotification NotifyCode) { this.NotifyCode = NotifyCode; }
    }

    public delegate void FileNotificationHandler(object Sender, FileNotificationEventArgs Args);

    public class AfterCompileEventArgs : EventArgs
    {
    }

    public delegate void AfterCompileHandler(object Sender, AfterCompileEventArgs Args);

    #region Interfaces the plug-ins use

    public interface IOTAMenuItem
    {
        string Name { get; }
        string Text { get; set; }
        string Category { get; set; }
        bool Checked { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        int Shortcut { get; set; }
        event EventHandler Executed;
    }

    public interface IOTAMainMenuService
    {
        IOTAMenuItem AddMenuItem(string ParentName, OTAMenuItemLocation Location, string Name, string Text);
        IOTAMenuItem AddMenuItem(string ParentName, OTAMenuItemLocation Location, string Name, string Text, IntPtr Bitmap);
        void RemoveMenuItem(string Name);
    }

    public interface IOTAEditor
    {
        void MarkModified();
        void Show();
    }

    public interface IOTAEditView
    {
        int CharPosToPos(OTACharPos CharPos);
    }

    public interface IOTAFileReader
    {
        byte[] Read(int Count, int Offset);
        void Close();
    }

    public interface IOTAFileWriter
    {
        void CopyTo(int Pos);
        void DeleteTo(int Pos);
        void Insert(string Text);
        void Close();
    }

    public interface IOTASourceEditor : IOTAEditor
    {
        OTABlockType BlockType { get; }
        OTACharPos BlockStart { get; }
        OTACharPos BlockAfter { get; }
        int EditViewCount { get; }
        IOTAEditView GetEditView(int Index);
        IOTAFileReader CreateReader();
        IOTAFileWriter CreateWriter();
    }

    public interface IOTAModule
    {
        int ModuleFileCount { get; }
        IOTAEditor ModuleFileEditors(int Index);
    }

    public interface IOTAOptions
    {
        string[] GetOptionNames();
        object GetOptionValue(string ValueName);
        void SetOptionValue(string ValueName, object Value);
    }

    public interface IOTAEnvironmentOptions : IOTAOptions
    {
    }

    public interface IOTAProjectOptions : IOTAOptions
    {
        bool ModifiedState { get; }
    }

    public interface IOTAProject
    {
        string FileName { get; }
        string Personality { get; }
        IOTAProjectOptions ProjectOptions { get; }
        event EventHandler Closed;
        event EventHandler Renamed;
        event EventHandler BeforeSave;
    }

    public interface IOTAModuleServices
    {
        IOTAModule CurrentModule { get; }
        IOTAProject ActiveProject { get; }
        bool SaveAll();
    }

    public interface IOTAMessageGroup
    {
    }

    public interface IOTAMessageService
    {
        void AddToolMessage(string FileName, string MessageStr, string PrefixStr, int LineNumber, int ColumnNumber);
        void ShowMessageView(IOTAMessageGroup Group);
    }

    public interface IOTAService
    {
        event FileNotificationHandler FileNotification;
        event AfterCompileHandler AfterCompile;
        IOTAEnvironmentOptions EnvironmentOptions { get; }
    }

    public interface IOTAIdleNotifier
    {
        event EventHandler Idle;
    }

    public interface IOTAWizard
    {
        string IDString { get; }
        void Destroyed();
    }

    public interface IOTAWizardService
    {
        int AddWizard(IOTAWizard Wizard);
        void RemoveWizard(int Index);
    }

    #endregion

    /// <summary>The IDE's service table. Start gives a freshly started IDE.</summary>
    public static class BorlandIDE
    {
        private static Dictionary<Type, object> FServices;

        static BorlandIDE()
        {
            Start();
        }

        public static object GetService(Type ServiceType)
        {
            object Result;
            FServices.TryGetValue(ServiceType, out Result);
            return Result;
        }

        public static void Start()
        {
            FServices = new Dictionary<Type, object>();
            FServices[typeof(IOTAMainMenuService)] = new TMainMenuService();
            FServices[typeof(IOTAModuleServices)] = new TModuleServices();
            FServices[typeof(IOTAMessageService)] = new TMessageService();
            FServices[typeof(IOTAService)] = new TOTAService();
            FServices[typeof(IOTAIdleNotifier)] = new TIdleNotifier();
            FServices[typeof(IOTAWizardService)] = new TWizardService();
        }

        public static TMainMenuService MainMenu { get { return (TMainMenuService)GetService(typeof(IOTAMainMenuService)); } }
        public static TModuleServices Modules { get { return (TModuleServices)GetService(typeof(IOTAModuleServices)); } }
        public static TMessageService Messages { get { return (TMessageService)GetService(typeof(IOTAMessageService)); } }
        public static TOTAService Service { get { return (TOTAService)GetService(typeof(IOTAService)); } }
        public static TIdleNotifier IdleNotifier { get { return (TIdleNotifier)GetService(typeof(IOTAIdleNotifier)); } }
        public static TWizardService Wizards { get { return (TWizardService)GetService(typeof(IOTAWizardService)); } }
    }

    #region Menu

    public class TMenuItem : IOTAMenuItem
    {
        private readonly string FName;
        public TMenuItem Parent;
        public IntPtr Bitmap;
        public TMenuItem(string Name, string Text) { FName = Name; this.Text = Text; Enabled = true; Visible = true; }
        public string Name { get { return FName; } }
        public string Text { get; set; }
        public string Category { get; set; }
        public bool Checked { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public int Shortcut { get; set; }
        public event EventHandler Executed;

        public int Depth { get { return Parent == null ? 0 : Parent.Depth + 1; } }

        /// <summary>
        /// A click on the item or its shortcut: it does something only where a user can reach it,
        /// visible and enabled, under menus that are visible and enabled.
        /// </summary>
        public bool Execute()
        {
            for (TMenuItem Item = this; Item != null; Item = Item.Parent)
                if (!Item.Enabled || !Item.Visible)
                    return false;
            if (Executed != null)
                Executed(this, EventArgs.Empty);
            return true;
        }
    }

    /// <summary>The main menu as one list in menu order; each item knows its parent.</summary>
    public class TMainMenuService : IOTAMainMenuService
    {
        public readonly List<TMenuItem> Items = new List<TMenuItem>();

        public TMainMenuService()
        {
            // The IDE's own items that plug-ins place theirs next to.
            TMenuItem Edit = new TMenuItem("EditMenu", "&Edit");
            TMenuItem Project = new TMenuItem("ProjectMenu", "&Project");
            Items.Add(Edit);
            Items.Add(new TMenuItem("HTMLTidySubmenuItem", "HTML &Tidy") { Parent = Edit });
            Items.Add(Project);
            Items.Add(new TMenuItem("ProjectCompileItem", "&Compile") { Parent = Project });
            Items.Add(new TMenuItem("ProjectDependenciesItem", "&Dependencies...") { Parent = Project });
            Items.Add(new TMenuItem("ProjectOptionsItem", "&Options...") { Parent = Project });
        }

        public TMenuItem Find(string Name)
        {
            return Items.Find(Item => Item.Name == Name);
        }

        /// <summary>Index just past the item and all items under it.</summary>
        private int EndOf(TMenuItem Item)
        {
            int I = Items.IndexOf(Item) + 1;
            while (I < Items.Count && Items[I].Depth > Item.Depth)
                I++;
            return I;
        }

        public IOTAMenuItem AddMenuItem(string ParentName, OTAMenuItemLocation Location, string Name, string Text)
        {
            return AddMenuItem(ParentName, Location, Name, Text, IntPtr.Zero);
        }

        /// <summary>Places the item before, after or as last child of the named item; null when that item is missing.</summary>
        public IOTAMenuItem AddMenuItem(string ParentName, OTAMenuItemLocation Location, string Name, string Text, IntPtr Bitmap)
        {
            TMenuItem Reference = Find(ParentName);
            if (Reference == null)
                return null;
            TMenuItem Result = new TMenuItem(Name, Text);
            Result.Bitmap = Bitmap;
            if (Location == OTAMenuItemLocation.otamlChild)
            {
                Result.Parent = Reference;
                Items.Insert(EndOf(Reference), Result);
            }
            else
            {
                Result.Parent = Reference.Parent;
                Items.Insert(Location == OTAMenuItemLocation.otamlBefore ? Items.IndexOf(Reference) : EndOf(Reference), Result);
            }
            return Result;
        }

        public void RemoveMenuItem(string Name)
        {
            TMenuItem Item = Find(Name);
            if (Item != null)
                Items.RemoveRange(Items.IndexOf(Item), EndOf(Item) - Items.IndexOf(Item));
        }
    }

    #endregion

    #region Modules and the source editor

    public class TModule : IOTAModule
    {
        private readonly string FFileName;
        public readonly TSourceEditor SourceEditor;
        public TModule(string FileName)
        {
            FFileName = FileName;
            SourceEditor = new TSourceEditor(this, File.ReadAllBytes(FileName));
        }
        public string FileName { get { return FFileName; } }
        public int ModuleFileCount { get { return 1; } }
        public IOTAEditor ModuleFileEditors(int Index)
        {
            if (Index != 0)
                throw new ArgumentOutOfRangeException("Index");
            return SourceEditor;
        }

        /// <summary>Writes the buffer back to the file.</summary>
        public void Save()
        {
            File.WriteAllBytes(FFileName, SourceEditor.Buffer);
            SourceEditor.Modified = false;
        }
    }

    /// <summary>The source editor of a module: its text buffer (UTF-8 bytes), selection and views.</summary>
    public class TSourceEditor : IOTASourceEditor
    {
        public readonly TModule Module;
        public byte[] Buffer;
        public bool Modified;
        public readonly List<TEditView> Views = new List<TEditView>();

        public TSourceEditor(TModule Module, byte[] Buffer)
        {
            this.Module = Module;
            this.Buffer = Buffer;
            Views.Add(new TEditView(this));
        }

        public string Text { get { return Encoding.UTF8.GetString(Buffer); } }
        public OTABlockType BlockType { get; set; }
        public OTACharPos BlockStart { get; set; }
        public OTACharPos BlockAfter { get; set; }
        public int EditViewCount { get { return Views.Count; } }
        public IOTAEditView GetEditView(int Index) { return Views[Index]; }
        public IOTAFileReader CreateReader() { return new TFileReader(Buffer); }
        public IOTAFileWriter CreateWriter() { return new TFileWriter(this); }
        public void MarkModified() { Modified = true; }

        /// <summary>Brings the editor to the front: its module becomes the current one.</summary>
        public void Show()
        {
            BorlandIDE.Modules.CurrentModule = Module;
        }

        /// <summary>Selects the whole lines First..Last (counted from 1), as a mouse drag over them does.</summary>
        public void SelectLines(int First, int Last)
        {
            BlockType = OTABlockType.btNonInclusive;
            BlockStart = new OTACharPos { Line = First, CharIndex = 0 };
            BlockAfter = new OTACharPos { Line = Last + 1, CharIndex = 0 };
        }
    }

    public class TEditView : IOTAEditView
    {
        private readonly TSourceEditor FEditor;
        public TEditView(TSourceEditor Editor) { FEditor = Editor; }

        /// <summary>Buffer offset (in bytes) of a line (from 1) and character index (from 0, held within the line).</summary>
        public int CharPosToPos(OTACharPos CharPos)
        {
            byte[] Buffer = FEditor.Buffer;
            int Result = 0;
            for (int Line = 1; Line < CharPos.Line; Line++)
            {
                Result = Array.IndexOf(Buffer, (byte)'\n', Result) + 1;
                if (Result == 0)
                    return Buffer.Length;
            }
            int LineEnd = Array.IndexOf(Buffer, (byte)'\n', Result);
            string LineText = Encoding.UTF8.GetString(Buffer, Result, (LineEnd < 0 ? Buffer.Length : LineEnd) - Result);
            return Result + Encoding.UTF8.GetByteCount(LineText.Substring(0, Math.Min(CharPos.CharIndex, LineText.Length)));
        }
    }

    /// <summary>Reads the buffer as it was when created, from a position that moves on with each read.</summary>
    public class TFileReader : IOTAFileReader
    {
        private byte[] FBuffer;
        private int FPosition;
        public TFileReader(byte[] Buffer) { FBuffer = Buffer; }

        public byte[] Read(int Count, int Offset)
        {
            int Start = Math.Min(FPosition + Offset, FBuffer.Length);
            byte[] Result = new byte[Math.Min(Count, FBuffer.Length - Start)];
            Array.Copy(FBuffer, Start, Result, 0, Result.Length);
            FPosition = Start + Result.Length;
            return Result;
        }

        public void Close() { FBuffer = null; }
    }

    /// <summary>
    /// Rewrites the buffer as the IDE's undoable writer does: it walks the old text forward, copying
    /// (CopyTo) or skipping (DeleteTo) up to a position and inserting new text; Close copies the rest
    /// and puts the result in the editor.
    /// </summary>
    public class TFileWriter : IOTAFileWriter
    {
        private readonly TSourceEditor FEditor;
        private readonly byte[] FOld;
        private readonly List<byte> FNew = new List<byte>();
        private int FPosition;

        public TFileWriter(TSourceEditor Editor)
        {
            FEditor = Editor;
            FOld = Editor.Buffer;
        }

        public void CopyTo(int Pos)
        {
            FNew.AddRange(new ArraySegment<byte>(FOld, FPosition, Pos - FPosition));
            FPosition = Pos;
        }

        public void DeleteTo(int Pos)
        {
            FPosition = Pos;
        }

        public void Insert(string Text)
        {
            FNew.AddRange(Encoding.UTF8.GetBytes(Text));
        }

        public void Close()
        {
            CopyTo(FOld.Length);
            FEditor.Buffer = FNew.ToArray();
        }
    }

    public class TModuleServices : IOTAModuleServices
    {
        public readonly List<TModule> Modules = new List<TModule>();
        public IOTAModule CurrentModule { get; set; }
        public IOTAProject ActiveProject { get; private set; }

        /// <summary>Opens a file in a new module with one editor view and tells the plug-ins.</summary>
        public TModule OpenModule(string FileName)
        {
            TModule Result = new TModule(FileName);
            Modules.Add(Result);
            CurrentModule = Result;
            BorlandIDE.Service.Notify(OTAFileNotification.ofnFileOpened);
            return Result;
        }

        /// <summary>Makes the project (or none) the active one and tells the plug-ins.</summary>
        public void SetActiveProject(IOTAProject Project)
        {
            ActiveProject = Project;
            BorlandIDE.Service.Notify(OTAFileNotification.ofnActiveProjectChanged);
        }

        /// <summary>Saves the active project and every modified module.</summary>
        public bool SaveAll()
        {
            TProject Project = ActiveProject as TProject;
            if (Project != null)
                Project.Save();
            foreach (TModule Module in Modules)
                if (Module.SourceEditor.Modified)
                    Module.Save();
            return true;
        }
    }

    #endregion

    #region Projects and options

    /// <summary>Named option values, in the order they were first set.</summary>
    public class TOTAOptions : IOTAEnvironmentOptions, IOTAProjectOptions
    {
        private readonly List<string> FNames = new List<string>();
        private readonly Dictionary<string, object> FValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public bool ModifiedState { get; set; }

        public string[] GetOptionNames() { return FNames.ToArray(); }

        public object GetOptionValue(string ValueName)
        {
            object Result;
            FValues.TryGetValue(ValueName, out Result);
            return Result;
        }

        public void SetOptionValue(string ValueName, object Value)
        {
            if (!FValues.ContainsKey(ValueName))
                FNames.Add(ValueName);
            FValues[ValueName] = Value;
            ModifiedState = true;
        }
    }

    public class TProject : IOTAProject
    {
        private string FFileName;
        private readonly string FPersonality;
        public readonly TOTAOptions Options = new TOTAOptions();

        public TProject(string FileName, string Personality)
        {
            FFileName = FileName;
            FPersonality = Personality;
        }

        public string FileName { get { return FFileName; } }
        public string Personality { get { return FPersonality; } }
        public IOTAProjectOptions ProjectOptions { get { return Options; } }
        public event EventHandler Closed;
        public event EventHandler Renamed;
        public event EventHandler BeforeSave;

        /// <summary>Tells the plug-ins, then the options count as saved.</summary>
        public void Save()
        {
            if (BeforeSave != null)
                BeforeSave(this, EventArgs.Empty);
            Options.ModifiedState = false;
        }

        /// <summary>Save As: the project takes the new file name.</summary>
        public void Rename(string NewFileName)
        {
            FFileName = NewFileName;
            if (Renamed != null)
                Renamed(this, EventArgs.Empty);
        }

        /// <summary>Closes the project; if it was the active one, there is none after.</summary>
        public void Close()
        {
            if (Closed != null)
                Closed(this, EventArgs.Empty);
            if (BorlandIDE.Modules.ActiveProject == this)
                BorlandIDE.Modules.SetActiveProject(null);
        }
    }

    #endregion

    #region Messages, notifications, idle, wizards

    public class TMessageService : IOTAMessageService
    {
        public readonly List<string> Messages = new List<string>();
        public bool MessageViewVisible;

        public void AddToolMessage(string FileName, string MessageStr, string PrefixStr, int LineNumber, int ColumnNumber)
        {
            string Place = FileName == "" ? "" : string.Format("{0}({1}): ", FileName, LineNumber);
            Messages.Add(string.Format("[{0}] {1}{2}", PrefixStr, Place, MessageStr));
        }

        public void ShowMessageView(IOTAMessageGroup Group)
        {
            MessageViewVisible = true;
        }
    }

    public class TOTAService : IOTAService
    {
        private readonly TOTAOptions FEnvironmentOptions = new TOTAOptions();
        public event FileNotificationHandler FileNotification;
        public event AfterCompileHandler AfterCompile;

        public TOTAService()
        {
            // The IDE's environment options that plug-ins read (the IDE's defaults).
            FEnvironmentOptions.SetOptionValue("EditorOptionsErrorInsight", true);
            FEnvironmentOptions.ModifiedState = false;
        }

        public IOTAEnvironmentOptions EnvironmentOptions { get { return FEnvironmentOptions; } }

        public void Notify(OTAFileNotification NotifyCode)
        {
            if (FileNotification != null)
                FileNotification(this, new FileNotificationEventArgs(NotifyCode));
        }

        /// <summary>Compiles the active project.</summary>
        public void Compile()
        {
            if (AfterCompile != null)
                AfterCompile(this, new AfterCompileEventArgs());
        }
    }

    public class TIdleNotifier : IOTAIdleNotifier
    {
        public event EventHandler Idle;
        public void DoIdle()
        {
            if (Idle != null)
                Idle(this, EventArgs.Empty);
        }
    }

    public class TWizardService : IOTAWizardService
    {
        public readonly SortedDictionary<int, IOTAWizard> Wizards = new SortedDictionary<int, IOTAWizard>();
        private int FNextIndex;

        public int AddWizard(IOTAWizard Wizard)
        {
            Wizards.Add(FNextIndex, Wizard);
            return FNextIndex++;
        }

        public void RemoveWizard(int Index)
        {
            Wizards.Remove(Index);
        }

        /// <summary>IDE shutdown: every wizard still registered is told it is destroyed.</summary>
        public void Shutdown()
        {
            foreach (IOTAWizard Wizard in new List<IOTAWizard>(Wizards.Values))
                Wizard.Destroyed();
        }
    }

    #endregion
}

/*
 * Drives the project cleaner's main form, and once its executable in a child process, over project
 * folders built fresh in the temp path. The tests check which files are listed, which rows are
 * checked and which files are deleted. Each test returns at once if Delegated reports true. It
 * writes the options file through Start before the form is created and reads the list back through
 * Rows. Environment variables set in the static constructor are inherited by the child process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TD.SandBar;
using Xunit;
using static Child;

/// <summary>One test for each job of the project cleaner, through its menus, dialogs and command line.</summary>
public class JobTests
{
	/// <summary>
	/// Holds the per-user folders; the first test deletes and rebuilds it.
	/// </summary>
	static string Home = Path.Combine(Path.GetTempPath(), "005_Main.Tests.home");

	/// <summary>The per-user data folders of the child processes lie in a folder of the tests; the
	/// project file's backslash paths need mono's path mapping.</summary>
	static JobTests()
	{
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "local"));
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
		Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
	}

	/// <summary>A project folder: a .bdsproj naming two units in Sub and one in ../Shared, files that
	/// match "*.~*;*.dcuil" and files that don't, and a known directory bin.</summary>
	static string NewProject()
	{
		string Root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		foreach (string F in new string[] { "Demo/Demo.dpr", "Demo/Demo.~dpr", "Demo/Notes.txt", "Demo/Sub/Unit1.pas", "Demo/Sub/Unit1.~pas",
			"Demo/Sub/Unit1.dcuil", "Demo/Docs/Old.~txt", "Demo/bin/Demo.~exe", "Shared/Util.pas", "Shared/Util.dcuil" })
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, F)));
			File.WriteAllText(Path.Combine(Root, F), "");
		}
		File.WriteAllText(Path.Combine(Root, "Demo/Demo.bdsproj"), "<BorlandProject><DelphiDotNet.Personality><FileList>" +
			"<File FileName=\"Borland.Delphi.dll\" ContainerId=\"DelphiDotNetAssemblyCompiler\" /><File FileName=\"Sub\\Unit1.pas\" ContainerId=\"\" />" +
			"<File FileName=\"Sub\\Form1.pas\" /><File FileName=\"..\\Shared\\Util.pas\" /></FileList></DelphiDotNet.Personality></BorlandProject>");
		return Path.Combine(Root, "Demo");
	}

	static Main.TFormMain Start(string Options = "*.~*;*.dcuil")
	{
		// Options are written before the form exists: AppDataClear true, and the filter list,
		// "*.~*;*.dcuil" unless a test passes another.
		File.WriteAllText(OptionsPath, "<TOptions><AppDataClear>true</AppDataClear><Filters>" + Options + "</Filters></TOptions>");
		Main.TFormMain F = new Main.TFormMain();
		F.Show();
		return F;
	}

	/// <summary>The rows of the list below Folder, a "-" after an unchecked one, sorted.</summary>
	static string[] Rows(Form F, string Folder)
	{
		return Field<ListView>(F, "ListFile").Items.Cast<ListViewItem>().Select(I => I.Text.Replace(Folder, "") + (I.Checked ? "" : " -")).OrderBy(S => S).ToArray();
	}

	[Fact]
	public void OpenProjectListsMatchesKnownDirectoriesProjectFoldersAndAppData()
	{
		if (Delegated(GetType())) return;
		// Home is wiped, so only the three folders made below are there to match.
		if (Directory.Exists(Home)) Directory.Delete(Home, true);
		Directory.CreateDirectory(Path.Combine(Home, "local/SomeCompany/Demo"));
		Directory.CreateDirectory(Path.Combine(Home, "config/Other Company/De mo"));
		Directory.CreateDirectory(Path.Combine(Home, "config/Other Company/Other"));
		string Folder = NewProject();
		Main.TFormMain F = Start();
		Field<OpenFileDialog>(F, "DialogOpenFile").FileName = Path.Combine(Folder, "Demo.bdsproj");
		Accept(() => Pick(F, "ItemFile", "ItemOpenProject"));
		// Expected rows are the filter matches in the project folder and, through the bdsproj, in
		// ../Shared, and bin as "*.*" in place of its file. The app-data folders Demo and "De mo"
		// are listed unchecked, and Other is not listed. Util.pas gets no row, nor does the listed
		// but absent Form1.pas.
		Assert.Equal(new string[] { "/../Shared/Util.dcuil", "/bin/*.*", "/Demo.~dpr", "/Docs/Old.~txt", "/Sub/Unit1.~pas", "/Sub/Unit1.dcuil",
			Home + "/config/Other Company/De mo/*.* -", Home + "/local/SomeCompany/Demo/*.* -" }, Rows(F, Folder));
		// A click on the AppData Clear box: it is ticked, and ticks the marked rows with it.
		typeof(CheckBox).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field<CheckBox>(F, "CheckAppDataClear"), new object[] { EventArgs.Empty });
		Assert.DoesNotContain(Rows(F, Folder), R => R.EndsWith(" -"));
	}

	[Fact]
	public void OpenDirectoryListsTheMatchingFilesOfTheFolder()
	{
		if (Delegated(GetType())) return;
		string Folder = NewProject();
		// With no filters, every file of the chosen folder is listed, Unit1.pas included.
		Main.TFormMain F = Start("");
		Field<FolderBrowserDialog>(F, "DialogFolder").SelectedPath = Path.Combine(Folder, "Sub");
		Accept(() => Pick(F, "ItemFile", "ItemOpenDirectory"));
		Assert.Equal(new string[] { "/Sub/Unit1.~pas", "/Sub/Unit1.dcuil", "/Sub/Unit1.pas" }, Rows(F, Folder));
	}

	[Fact]
	public void ClearDeletesTheCheckedAfterConfirmingAndResetEmptiesTheList()
	{
		if (Delegated(GetType())) return;
		string Folder = NewProject();
		Main.TFormMain F = Start();
		Field<FolderBrowserDialog>(F, "DialogFolder").SelectedPath = Folder;
		Accept(() => Pick(F, "ItemFile", "ItemOpenDirectory"));
		// This unchecked row must survive Clear, both in the list and on disk.
		Field<ListView>(F, "ListFile").Items.Cast<ListViewItem>().Single(I => I.Text.EndsWith("Old.~txt")).Checked = false;
		Accept(() => Pick(F, "ItemFile", "ItemClear"));
		Assert.Equal(new string[] { "/Docs/Old.~txt -" }, Rows(F, Folder));
		Assert.Equal(new string[] { "Demo.bdsproj", "Demo.dpr", "Docs/Old.~txt", "Notes.txt", "Sub/Unit1.pas" },
			Directory.GetFiles(Folder, "*", SearchOption.AllDirectories).Select(P => P.Substring(Folder.Length + 1)).OrderBy(S => S).ToArray());
		// The matched bin folder is removed as a whole, not only its file.
		Assert.False(Directory.Exists(Path.Combine(Folder, "bin")));
		Pick(F, "ItemFile", "ItemReset");
		Assert.Empty(Rows(F, Folder));
		// Clear is read as disabled for the empty list once the File menu has dropped down.
		Field<MenuBarItem>(F, "ItemFile").ShowDropDown();
		Assert.False(Field<MenuButtonItem>(F, "ItemClear").Enabled);
		// Opening the same folder again finds only the file Clear left.
		Accept(() => Pick(F, "ItemFile", "ItemOpenDirectory"));
		Assert.Equal(new string[] { "/Docs/Old.~txt" }, Rows(F, Folder));
	}

	[Fact]
	public void DroppedPathOpensAndCommandLineWithSlashAClearsAndCloses()
	{
		if (Delegated(GetType())) return;
		string Folder = NewProject();
		Main.TFormMain F = Start();
		// A drop onto the list, handed to the form's own DragDrop handler (a real drag is not driven under Xvfb).
		DataObject Data = new DataObject(DataFormats.FileDrop, new string[] { Path.Combine(Folder, "Sub/Unit1.pas") });
		typeof(Main.TFormMain).GetMethod("ListFile_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(F, new object[] { null, new DragEventArgs(Data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
		// The dropped file's folder, Sub, is scanned with the filters, so Unit1.pas itself is not
		// listed.
		Assert.Equal(new string[] { "/Sub/Unit1.~pas", "/Sub/Unit1.dcuil" }, Rows(F, Folder));
		string Exe = Path.Combine(Path.GetDirectoryName(OptionsPath), "005_Main.exe");
		// The child process gets an options file beside its executable with filters only and no
		// AppDataClear.
		File.WriteAllText(Path.ChangeExtension(Exe, ".xml"), "<TOptions><Filters>*.~*;*.dcuil</Filters></TOptions>");
		// With the project file and /a as arguments, the process must clear and exit by itself
		// within 30 seconds.
		Process P = Process.Start("mono", "\"" + Exe + "\" \"" + Path.Combine(Folder, "Demo.bdsproj") + "\" /a");
		Assert.True(P.WaitForExit(30000), "005_Main did not close");
		Assert.Equal(new string[] { "Demo.bdsproj", "Demo.dpr", "Notes.txt", "Sub/Unit1.pas" },
			Directory.GetFiles(Folder, "*", SearchOption.AllDirectories).Select(P2 => P2.Substring(Folder.Length + 1)).OrderBy(S => S).ToArray());
		// The bdsproj's ../Shared unit folder is cleared too, down to its source file.
		Assert.Equal(new string[] { "Util.pas" }, Directory.GetFiles(Path.Combine(Folder, "../Shared")).Select(Path.GetFileName).ToArray());
	}

	[Fact]
	public void ReloadOptionsAboutAndFiltersAndWindowSizeKept()
	{
		if (Delegated(GetType())) return;
		Main.TFormMain F = Start();
		// Options changed on disk reach the open form only through Load Options.
		File.WriteAllText(OptionsPath, "<TOptions><AppDataClear>false</AppDataClear><Filters>*.x</Filters></TOptions>");
		Pick(F, "ItemMore", "ItemLoadOptions");
		Assert.Equal("*.x", Field<TextBox>(F, "TextFilters").Text);
		// With AppDataClear false, the check box is disabled.
		Assert.False(Field<CheckBox>(F, "CheckAppDataClear").Enabled);
		string Title = null;
		Accept(() => Pick(F, "ItemMore", "ItemAbout"), D => Title = D.Text);
		Assert.Equal("About 005_Main.Tests", Title);
		Field<TextBox>(F, "TextFilters").Text = "*.y;*.z";
		F.Size = new System.Drawing.Size(640, 430);
		Pick(F, "ItemFile", "ItemExit");
		// Exit must have stored the edited filters and size, since a new form shows them.
		F = new Main.TFormMain();
		F.Show();
		Assert.Equal("*.y;*.z", Field<TextBox>(F, "TextFilters").Text);
		Assert.Equal(new System.Drawing.Size(640, 430), F.Size);
	}
}

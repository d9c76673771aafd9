/*
 * Drives the prefix-unit generator's main form through its menus, context menus and dialogs, one
 * test per job, on the Fixture types compiled into this test assembly. Each test returns at once
 * if Delegated reports true for the class. Otherwise it builds a form with Start or StartLoaded
 * and reads results back from private controls through Field, Row, Rows and Status. Accept takes a
 * menu pick and, where given, a second callback that edits the dialog the pick opens. Tests that
 * need stored options write them before the form is created.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Options;
using TD.SandBar;
using TypeList;
using Xunit;
using static Child;

/// <summary>One test for each job of the prefix-unit generator, through its menus and dialogs.</summary>
public class JobTests
{
	/// <summary>
	/// Path of this test assembly, which also holds the Fixture types the generator names.
	/// </summary>
	static string Fixture = typeof(Fixture.Widget).Assembly.Location;

	static Main.TFormMain Start()
	{
		Main.TFormMain F = new Main.TFormMain();
		F.Show();
		return F;
	}

	/// <summary>
	/// The load dialog is pointed at the fixture before the Load pick, so the form starts with its
	/// 9 named types listed.
	/// </summary>
	static Main.TFormMain StartLoaded()
	{
		Main.TFormMain F = Start();
		Field<OpenFileDialog>(F, "DialogLoad").FileName = Fixture;
		Accept(() => Pick(F, "ItemAssembly", "ItemLoad"));
		return F;
	}

	/// <summary>
	/// A new GUID names the folder, so no two tests share output.
	/// </summary>
	static string NewFolder()
	{
		string Result = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(Result);
		return Result;
	}

	static string Status(Form F)
	{
		return Field<StatusBarPanel>(F, "StatusBarAssemblies").Text;
	}

	static ListViewItem Row(Form F, string List, string Text)
	{
		return Field<ListView>(F, List).Items.Cast<ListViewItem>().Single(I => I.Text == Text);
	}

	static string[] Rows(Form F, string List)
	{
		// Each row becomes "Text=SubItems[1]", with " -" after an unchecked one, e.g.
		// "Fixture.unit=Tunit -".
		return Field<ListView>(F, List).Items.Cast<ListViewItem>().Select(I => I.Text + "=" + I.SubItems[1].Text + (I.Checked ? "" : " -")).ToArray();
	}

	[Fact]
	public void AssemblyMenuLoadsMergesEachOnceAndClears()
	{
		if (Delegated(GetType())) return;
		Main.TFormMain F = StartLoaded();
		Field<OpenFileDialog>(F, "DialogLoad").FileName = Fixture;
		Accept(() => Pick(F, "ItemAssembly", "ItemMerge"));
		// Merging the already loaded assembly leaves one assembly, with the 3 namespaces Fixture,
		// Fixture.Hidden and System and the 9 types of the names list.
		Assert.Equal("Assebly: 004_Main.Tests, 3 Namespaces, 9 Types", Status(F));
		string Folder = NewFolder();
		// The folder gets a copy of the Invisibles library, the fixture under another name, a text
		// file that is no assembly, and Dependent.dll built below.
		File.Copy(Path.Combine(Path.GetDirectoryName(Fixture), "006_Invisibles.dll"), Path.Combine(Folder, "006_Invisibles.dll"));
		File.Copy(Fixture, Path.Combine(Folder, "Fixture.dll"));
		File.WriteAllText(Path.Combine(Folder, "NoAssembly.dll"), "text");
		// An assembly whose types derive from one of an assembly that is not there.
		System.Reflection.Emit.AssemblyBuilder Missing = AppDomain.CurrentDomain.DefineDynamicAssembly(
			new System.Reflection.AssemblyName("Missing"), System.Reflection.Emit.AssemblyBuilderAccess.Save, NewFolder());
		// Missing.dll is saved into a folder of its own, so Dependent's base type does not lie
		// beside it.
		Type Base = Missing.DefineDynamicModule("Missing", "Missing.dll").DefineType("Gone.Base", System.Reflection.TypeAttributes.Public).CreateType();
		Missing.Save("Missing.dll");
		System.Reflection.Emit.AssemblyBuilder Dependent = AppDomain.CurrentDomain.DefineDynamicAssembly(
			new System.Reflection.AssemblyName("Dependent"), System.Reflection.Emit.AssemblyBuilderAccess.Save, Folder);
		Dependent.DefineDynamicModule("Dependent", "Dependent.dll").DefineType("Gone.Derived", System.Reflection.TypeAttributes.Public, Base).CreateType();
		Dependent.Save("Dependent.dll");
		Field<FolderBrowserDialog>(F, "DialogFolder").SelectedPath = Folder;
		Accept(() => Pick(F, "ItemAssembly", "ItemMergeAll"));
		// Against the counts above, this adds one assembly, 5 - 3 = 2 namespaces and 17 - 9 = 8
		// types, and the Invisibles rows appear.
		Assert.Equal("2 Assemblies, 5 Namespaces, 17 Types", Status(F));
		Assert.Contains("Invisibles.TSplash=TTSplash", Rows(F, "ListNames"));
		Pick(F, "ItemAssembly", "ItemClear");
		Assert.Empty(Rows(F, "ListNames"));
		Assert.Empty(Rows(F, "ListNamespaces"));
		Assert.Empty(Field<ListView>(F, "ListAssemblies").Items);
		Assert.Equal("No assembly loaded", Status(F));
	}

	[Fact]
	public void NamesFollowThePrefixesAndRules()
	{
		if (Delegated(GetType())) return;
		Main.TFormMain F = StartLoaded();
		// Expected names: T before classes, the enum and the System type, R before the struct, E
		// before the exception with Exception dropped, Class dropped from ShellClass, and the
		// attribute and unit listed unchecked. The interface IShape gets no row.
		Assert.Equal(new[] { "Fixture.BrokenException=EBroken", "Fixture.Color=TColor", "Fixture.Hidden.Secret=TSecret",
			"Fixture.MarkAttribute=TMarkAttribute -", "Fixture.Point=RPoint", "Fixture.ShellClass=TShell", "Fixture.unit=Tunit -",
			"Fixture.Widget=TWidget", "System.FixtureCore=TFixtureCore" }, Rows(F, "ListNames"));
		Assert.Equal(new[] { "Fixture=", "Fixture.Hidden=", "System=" }, Rows(F, "ListNamespaces"));
	}

	[Fact]
	public void GenerateWritesAUnitForEachCheckedNamespaceAndTheAssemblyList()
	{
		if (Delegated(GetType())) return;
		// Stored before the form exists: an extra System type Integer for System.Int32, plus
		// Fixture.Hidden and Fixture.Widget entered with the third argument true.
		TOptions O = new TOptions();
		TSystemExtraType Extra = new TSystemExtraType();
		Extra.DelphiName = "Integer";
		Extra.Definition = "System.Int32";
		O.SystemExtraTypes.Add(Extra);
		O.SetKnownNamespace("Fixture.Hidden", "", true);
		O.SetKnownType("Fixture.Widget", "", true);
		O.Store();
		Main.TFormMain F = StartLoaded();
		string Folder = NewFolder();
		Field<FolderBrowserDialog>(F, "DialogFolder").SelectedPath = Folder;
		Accept(() => Pick(F, "ItemPrefixUnit", "ItemGenerate"));
		// Fixture.Hidden gets no unit of its own, and the Widget entry keeps that type out of
		// Fixture.T.pas.
		Assert.Equal(new[] { "Assemblies.txt", "Fixture.T.pas", "System.T.pas" }, Directory.GetFiles(Folder).Select(Path.GetFileName).OrderBy(S => S).ToArray());
		string Unit = File.ReadAllText(Path.Combine(Folder, "Fixture.T.pas"));
		Assert.Contains("unit Fixture.T;", Unit);
		Assert.Contains("uses\r\n  Fixture;".Replace("\r\n", Environment.NewLine), Unit);
		Assert.Contains("  TColor = Fixture.Color;", Unit);
		Assert.DoesNotContain("Widget", Unit);
		Unit = File.ReadAllText(Path.Combine(Folder, "System.T.pas"));
		Assert.Contains("  TFixtureCore = System.FixtureCore;", Unit);
		Assert.Contains("  Integer = System.Int32;", Unit);
		// Fixture.T.pas has a uses clause naming Fixture; System.T.pas has none.
		Assert.DoesNotContain("uses", Unit);
		// The assembly path comes first, then one commented line for each generated namespace.
		Assert.Equal(new[] { Fixture, "  //Fixture", "  //System" }, File.ReadAllLines(Path.Combine(Folder, "Assemblies.txt")));
	}

	[Fact]
	public void TypeListIsGeneratedAndAppendedForTheSearcher()
	{
		if (Delegated(GetType())) return;
		Main.TFormMain F = StartLoaded();
		string List = Path.Combine(NewFolder(), "TypeList.xml");
		Field<SaveFileDialog>(F, "DialogSave").FileName = List;
		Accept(() => Pick(F, "ItemPrefixUnit", "ItemGenerateTypeList"));
		// Entries are "Name,Namespace" strings; those for prefixed names end in ",@".
		string[] Types = TTypeList.Load(typeof(TTypeList), List).KnownTypes.Cast<string>().ToArray();
		Assert.Contains("TWidget,Fixture,@", Types);
		Assert.Contains("Widget,Fixture", Types);
		Assert.Contains("IShape,Fixture", Types);
		Assert.Contains("MarkAttribute,Fixture", Types);
		// The interface and the unchecked attribute get plain entries, but the unchecked attribute
		// gets no prefixed one.
		Assert.DoesNotContain("TMarkAttribute,Fixture,@", Types);
		TTypeList Other = new TTypeList();
		Other.KnownTypes.Add("Foo,Bar");
		Other.KnownTypes.Add("Widget,Fixture");
		Other.StoreTo(List);
		Accept(() => Pick(F, "ItemPrefixUnit", "ItemAppendToTypeList"));
		TTypeList Appended = TTypeList.Load(typeof(TTypeList), List);
		// Append keeps the file's two entries first and in order, then adds every generated entry,
		// the duplicate Widget,Fixture included, for Types.Length + 2 in all. The hash is keyed by
		// the upper-cased name.
		Assert.Equal(Types.Length + 2, Appended.KnownTypes.Count);
		Assert.Equal("Foo,Bar", Appended.KnownTypes[0]);
		Assert.Equal("Fixture", Appended.KnownTypeHash["TWIDGET"]);
	}

	[Fact]
	public void MergedTypesOfAListedNamespaceTakeItsPrefixAndFollowItsTweak()
	{
		if (Delegated(GetType())) return;
		TOptions O = new TOptions();
		// The stored namespace prefix Q goes between T and the type name for each Fixture type,
		// types from a later merge included.
		O.SetKnownNamespace("Fixture", "Q", false);
		O.Store();
		Main.TFormMain F = StartLoaded();
		string Folder = NewFolder();
		System.Reflection.Emit.AssemblyBuilder Merged = AppDomain.CurrentDomain.DefineDynamicAssembly(
			new System.Reflection.AssemblyName("Merged"), System.Reflection.Emit.AssemblyBuilderAccess.Save, Folder);
		Merged.DefineDynamicModule("Merged", "Merged.dll").DefineType("Fixture.Table", System.Reflection.TypeAttributes.Public).CreateType();
		Merged.Save("Merged.dll");
		Field<OpenFileDialog>(F, "DialogLoad").FileName = Path.Combine(Folder, "Merged.dll");
		Accept(() => Pick(F, "ItemAssembly", "ItemMerge"));
		Assert.Contains("Fixture.Widget=TQWidget", Rows(F, "ListNames"));
		Assert.Contains("Fixture.Table=TQTable", Rows(F, "ListNames"));
		Row(F, "ListNamespaces", "Fixture").Selected = true;
		// The tweak text R replaces Q for both the loaded and the merged type.
		Accept(() => PickContext(F, "ListNamespaces", "ItemNamespacesTweak"), D => Field<TextBox>(D, "TextItem").Text = "R");
		Assert.Contains("Fixture.Widget=TRWidget", Rows(F, "ListNames"));
		Assert.Contains("Fixture.Table=TRTable", Rows(F, "ListNames"));
	}

	[Fact]
	public void OptionsAreStoredAndRefreshTheNamesWhenNeeded()
	{
		if (Delegated(GetType())) return;
		Main.TFormMain F = StartLoaded();
		// The row keeps its unchecked state when the names are rebuilt with prefix C.
		Row(F, "ListNames", "Fixture.Hidden.Secret").Checked = false;
		Accept(() => Pick(F, "ItemPrefixUnit", "ItemOptions"), D => Field<TextBox>(D, "TextClassPrefix").Text = "C");
		Assert.Contains("Fixture.Widget=CWidget", Rows(F, "ListNames"));
		Assert.Contains("Fixture.Hidden.Secret=CSecret -", Rows(F, "ListNames"));
		// A prefix change sets RefreshRequired; a later OK that changes only FullOptionsInUnits
		// leaves it false.
		Assert.True(Field<TFormOptions>(F, "FormOptions").RefreshRequired);
		Accept(() => Pick(F, "ItemPrefixUnit", "ItemOptions"), D => Field<CheckBox>(D, "CheckFullOptionsInUnits").Checked = true);
		Assert.False(Field<TFormOptions>(F, "FormOptions").RefreshRequired);
		TOptions Stored = TOptions.Load();
		Assert.Equal("C", Stored.ClassPrefix);
		Assert.True(Stored.FullOptionsInUnits);
	}

	[Fact]
	public void UnreadableOptionsGiveTheDefaults()
	{
		if (Delegated(GetType())) return;
		// The options file is cut off mid-element, and the form still comes up with the default T
		// prefix.
		File.WriteAllText(OptionsPath, "<TOptions><ClassPrefix>");
		Main.TFormMain F = StartLoaded();
		Assert.Contains("Fixture.Widget=TWidget", Rows(F, "ListNames"));
	}

	[Fact]
	public void TweakRenamesATypeAndExcludesANamespace()
	{
		if (Delegated(GetType())) return;
		Main.TFormMain F = StartLoaded();
		ListView Names = Field<ListView>(F, "ListNames");
		Names.ContextMenuStrip.Show(Names, new Point(5, 5));
		Names.ContextMenuStrip.Close();
		Assert.False(Field<MenuButtonItem>(F, "ItemNamesTweak").Enabled);
		Row(F, "ListNames", "Fixture.Widget").Selected = true;
		// A type rename sets the whole Delphi name, so TGadget stays as given while the other
		// Fixture types take the namespace prefix Fx, as in TFxColor.
		Accept(() => PickContext(F, "ListNames", "ItemNamesTweak"), D => Field<TextBox>(D, "TextItem").Text = "TGadget");
		Row(F, "ListNamespaces", "Fixture").Selected = true;
		Accept(() => PickContext(F, "ListNamespaces", "ItemNamespacesTweak"), D =>
		{
			Field<TextBox>(D, "TextItem").Text = "Fx";
			Field<CheckBox>(D, "CheckExclude").Checked = true;
		});
		Assert.Contains("Fixture.Widget=TGadget", Rows(F, "ListNames"));
		Assert.Contains("Fixture.Color=TFxColor", Rows(F, "ListNames"));
		Assert.Contains("Fixture=Fx -", Rows(F, "ListNamespaces"));
		// Both tweaks are stored, each as the first entry of its list.
		TOptions Stored = TOptions.Load();
		Assert.Equal("TGadget", ((TKnownType) Stored.KnownTypes[0]).DelphiName);
		Assert.True(((TKnownNamespace) Stored.KnownNamespaces[0]).Exclude);
		// An empty prefix takes Fx out of the names, but the namespace stays excluded, as its row
		// still ends in " -".
		Accept(() => PickContext(F, "ListNamespaces", "ItemNamespacesTweak"), D => Field<TextBox>(D, "TextItem").Text = "");
		Assert.Contains("Fixture= -", Rows(F, "ListNamespaces"));
		Assert.Contains("Fixture.Color=TColor", Rows(F, "ListNames"));
	}

	[Fact]
	public void SaveStoresChangedChecksAndCheckAllKeepsThem()
	{
		if (Delegated(GetType())) return;
		Main.TFormMain F = StartLoaded();
		// Save writes the changed check as a known type with Exclude set.
		Row(F, "ListNames", "Fixture.Widget").Checked = false;
		PickContext(F, "ListNames", "ItemNamesSave");
		TKnownType Known = (TKnownType) TOptions.Load().KnownTypes[0];
		Assert.Equal("Fixture.Widget", Known.NETName);
		Assert.True(Known.Exclude);
		PickContext(F, "ListNames", "ItemNamesUncheckAll");
		Assert.All(Field<ListView>(F, "ListNames").Items.Cast<ListViewItem>(), I => Assert.False(I.Checked));
		// Check All leaves the attribute, the unit and the saved Widget unchecked.
		PickContext(F, "ListNames", "ItemNamesCheckAll");
		Assert.Equal(new[] { "Fixture.MarkAttribute", "Fixture.unit", "Fixture.Widget" },
			Field<ListView>(F, "ListNames").Items.Cast<ListViewItem>().Where(I => !I.Checked).Select(I => I.Text).ToArray());
	}

	[Fact]
	public void AboutShowsNameAndVersion()
	{
		if (Delegated(GetType())) return;
		Main.TFormMain F = Start();
		string Shown = null;
		// The texts of the dialog's controls are joined with "|", so name and version must be
		// texts of consecutive controls.
		Accept(() => Pick(F, "ItemPrefixUnit", "ItemAbout"), D => Shown = string.Join("|", D.Controls.Cast<Control>().Select(C => C.Text)));
		Assert.Contains(Application.ProductName + "|Version " + Application.ProductVersion, Shown);
	}

	[Fact]
	public void WindowSizeAndPanelHeightsAreKept()
	{
		if (Delegated(GetType())) return;
		Main.TFormMain F = Start();
		F.Size = new Size(720, 560);
		Field<Panel>(F, "PanelAssemblies").Height = 90;
		Field<Panel>(F, "PanelNamespaces").Height = 150;
		F.Close();
		F = Start();
		Assert.Equal(new Size(720, 560), F.Size);
		Assert.Equal(90, Field<Panel>(F, "PanelAssemblies").Height);
		Assert.Equal(150, Field<Panel>(F, "PanelNamespaces").Height);
	}
}

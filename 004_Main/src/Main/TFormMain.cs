/*
 * Loads .NET assemblies by reflection and lists their namespaces and public types in two checkable
 * lists, each type paired with a Delphi alias built from prefixes in the options. Merge, Merge All
 * and Load feed each assembly to ReflectAssembly, which adds rows and fills three hashtables keyed
 * by upper-cased full names. When a check box changes, the matching Save action becomes available;
 * Save writes the change into the options as a known type or known namespace, and Tweak then
 * rebuilds the affected rows. From the checked namespaces the form can write one Delphi unit per
 * namespace plus an Assemblies.txt list, or an XML type list. Rows carry state in their Tag and
 * sub-items: a name row holds the ListAssemblies index of its assembly, a namespace row holds a
 * list of such indices, sub-item 1 holds the alias or prefix, and sub-item 2 holds "1" or "0" for
 * the check state last saved.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Borland.Delphi;
using TD.SandBar;
using System.Reflection;
using System.Xml.Serialization;
using Invisibles;
using Visibles;
using Options;
namespace Main
{
	/// <summary>
	/// The form has three lists stacked top to bottom: assemblies, then namespaces with their
	/// prefixes, then type names with their Delphi aliases. The namespace and name lists each have
	/// a context menu for checking, tweaking and saving.
	/// </summary>
	[TUnitName("Main")]
	public class TFormMain: Form
	{
		private IContainer components;
		private OpenFileDialog DialogLoad;
		private TBorderExtender BorderExtender;
		private MenuBarItem ItemAssembly;
		private MenuButtonItem ItemLoad;
		private MenuBarItem ItemPrefixUnit;
		private MenuButtonItem ItemGenerate;
		private MenuButtonItem ItemOptions;
		private MenuButtonItem ItemExit;
		private TExceptionHandler ExceptionHandler;
		private MenuButtonItem ItemAbout;
		private MenuButtonItem ItemNamespacesUncheckAll;
		private MenuButtonItem ItemNamespacesCheckAll;
		private ContextMenuBarItem ContextMenuNames;
		private MenuButtonItem ItemNamesUncheckAll;
		private MenuButtonItem ItemNamesCheckAll;
		private ImageList ImageList;
		private Panel PanelAssemblies;
		private StatusBar StatusBar;
		private Splitter SplitterAssemblies;
		private Panel PanelMore;
		private Panel PanelNamespaces;
		private Splitter SplitterNamespaces;
		private Panel PanelNames;
		private ListView ListNames;
		private System.Windows.Forms.ColumnHeader ColumnFCLName;
		private System.Windows.Forms.ColumnHeader ColumnTName;
		private ListView ListNamespaces;
		private System.Windows.Forms.ColumnHeader ColumnNamespaceName;
		private System.Windows.Forms.ColumnHeader ColumnNamespacePrefix;
		private ListView ListAssemblies;
		private System.Windows.Forms.ColumnHeader ColumnAssemblyName;
		private System.Windows.Forms.ColumnHeader ColumnAssemblyLocation;
		private StatusBarPanel StatusBarAssemblies;
		private MenuButtonItem ItemClear;
		private MenuButtonItem ItemNamesSave;
		private MenuButtonItem ItemNamespacesSave;
		private MenuButtonItem ItemNamesTweak;
		private MenuButtonItem ItemNamespacesTweak;
		private SandBarManager SandBarManager;
		private ToolBarContainer leftSandBarDock;
		private ToolBarContainer rightSandBarDock;
		private ToolBarContainer bottomSandBarDock;
		private ToolBarContainer topSandBarDock;
		private MenuBar MenuBar;
		private MenuButtonItem ItemMerge;
		private MenuButtonItem ItemMergeAll;
		private ContextMenuBarItem ContextMenuNamespaces;
		private MenuButtonItem ItemGenerateTypeList;
		private MenuButtonItem ItemAppendToTypeList;
		private SaveFileDialog DialogSave;
		private FolderBrowserDialog DialogFolder;
		/// <summary>
		/// The options dialog owns the option set; Options is read back from it after each accepted
		/// dialog and written back to it after each save.
		/// </summary>
		private TFormOptions FormOptions;
		private TOptions Options;
		/// <summary>
		/// Holds the saved window size and panel heights; it is read in the constructor, applied in
		/// OnLoad and stored again in Dispose.
		/// </summary>
		private TApplicationSts ApplicationSts;
		/// <summary>
		/// Maps each upper-cased interface full name to the name as written; only public interfaces
		/// are added, and they never get list rows, but the type list still includes their short
		/// names.
		/// </summary>
		private Hashtable INames;

		/// <summary>
		/// Maps each upper-cased type full name to its row in ListNames, so the first assembly to
		/// supply a name keeps the row and later merges skip it.
		/// </summary>
		private Hashtable Names;

		/// <summary>
		/// Maps each upper-cased namespace name to its row in ListNamespaces; a namespace shared by
		/// several assemblies has one row.
		/// </summary>
		private Hashtable Namespaces;

		/// <summary>
		/// Passed by ref through one Generate run so that every WriteUnit call can add to the same
		/// assembly-to-namespaces map before WriteAssembliesList reads it.
		/// </summary>
		private struct PrefixingAux
		{
			public Hashtable CumulativeAssemblies;
		}

		/// <summary>
		/// Carries the type list being built across the WriteTypeListNamespace calls of one
		/// GenerateTypeList run.
		/// </summary>
		private struct TypeListAux
		{
			public TypeList.TTypeList TypeList;
		}

		
		/// <summary>
		/// Builds the designer layout. Merge and Clear start disabled, both checkable lists sort
		/// ascending, and the ItemCheck handlers attached here are the ones the bulk operations
		/// detach and reattach later.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ResourceManager resources = new ResourceManager(typeof(TFormMain));
			this.DialogLoad = new OpenFileDialog();
			this.BorderExtender = new TBorderExtender();
			this.StatusBar = new StatusBar();
			this.StatusBarAssemblies = new StatusBarPanel();
			this.PanelAssemblies = new Panel();
			this.ListAssemblies = new ListView();
			this.ColumnAssemblyName = new ColumnHeader();
			this.ColumnAssemblyLocation = new ColumnHeader();
			this.ImageList = new ImageList(this.components);
			this.SplitterAssemblies = new Splitter();
			this.PanelMore = new Panel();
			this.PanelNames = new Panel();
			this.ListNames = new ListView();
			this.ColumnFCLName = new ColumnHeader();
			this.ColumnTName = new ColumnHeader();
			this.SplitterNamespaces = new Splitter();
			this.PanelNamespaces = new Panel();
			this.ListNamespaces = new ListView();
			this.ColumnNamespaceName = new ColumnHeader();
			this.ColumnNamespacePrefix = new ColumnHeader();
			this.leftSandBarDock = new ToolBarContainer();
			this.SandBarManager = new SandBarManager();
			this.bottomSandBarDock = new ToolBarContainer();
			this.rightSandBarDock = new ToolBarContainer();
			this.topSandBarDock = new ToolBarContainer();
			this.MenuBar = new MenuBar();
			this.ContextMenuNames = new ContextMenuBarItem();
			this.ItemNamesUncheckAll = new MenuButtonItem();
			this.ItemNamesCheckAll = new MenuButtonItem();
			this.ItemNamesTweak = new MenuButtonItem();
			this.ItemNamesSave = new MenuButtonItem();
			this.ContextMenuNamespaces = new ContextMenuBarItem();
			this.ItemNamespacesUncheckAll = new MenuButtonItem();
			this.ItemNamespacesCheckAll = new MenuButtonItem();
			this.ItemNamespacesTweak = new MenuButtonItem();
			this.ItemNamespacesSave = new MenuButtonItem();
			this.ItemAssembly = new MenuBarItem();
			this.ItemLoad = new MenuButtonItem();
			this.ItemMerge = new MenuButtonItem();
			this.ItemMergeAll = new MenuButtonItem();
			this.ItemClear = new MenuButtonItem();
			this.ItemExit = new MenuButtonItem();
			this.ItemPrefixUnit = new MenuBarItem();
			this.ItemGenerate = new MenuButtonItem();
			this.ItemGenerateTypeList = new MenuButtonItem();
			this.ItemAppendToTypeList = new MenuButtonItem();
			this.ItemOptions = new MenuButtonItem();
			this.ItemAbout = new MenuButtonItem();
			this.ExceptionHandler = new TExceptionHandler();
			this.DialogSave = new SaveFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.StatusBarAssemblies)).BeginInit();
			this.PanelAssemblies.SuspendLayout();
			this.PanelMore.SuspendLayout();
			this.PanelNames.SuspendLayout();
			this.PanelNamespaces.SuspendLayout();
			this.topSandBarDock.SuspendLayout();
			this.SuspendLayout();
			this.DialogLoad.DefaultExt = "*.dll";
			this.DialogLoad.Filter = "Libraries (*.dll)|*.dll|Apps (*.exe)|*.exe";
			this.DialogLoad.InitialDirectory = ".";
			this.DialogLoad.Title = "Load Assembly";
			this.BorderExtender.SetBorder3DStyle(this.StatusBar, Border3DStyle.Adjust);
			this.StatusBar.Location = new Point(1, 507);
			this.StatusBar.Name = "StatusBar";
			this.StatusBar.Panels.AddRange(new StatusBarPanel[] { this.StatusBarAssemblies});
			this.StatusBar.ShowPanels = true;
			this.StatusBar.Size = new Size(646, 22);
			this.StatusBar.TabIndex = 0;
			this.StatusBarAssemblies.AutoSize = StatusBarPanelAutoSize.Spring;
			this.StatusBarAssemblies.Width = 630;
			this.BorderExtender.SetBorder3DStyle(this.PanelAssemblies, Border3DStyle.SunkenOuter);
			this.PanelAssemblies.Controls.Add(this.ListAssemblies);
			this.PanelAssemblies.Dock = DockStyle.Top;
			this.PanelAssemblies.Location = new Point(1, 25);
			this.PanelAssemblies.Name = "PanelAssemblies";
			this.PanelAssemblies.Size = new Size(646, 56);
			this.PanelAssemblies.TabIndex = 1;
			this.ListAssemblies.BackColor = SystemColors.Control;
			this.BorderExtender.SetBorder3DStyle(this.ListAssemblies, Border3DStyle.Adjust);
			this.ListAssemblies.BorderStyle = BorderStyle.None;
			this.ListAssemblies.Columns.AddRange(new ColumnHeader[] { this.ColumnAssemblyName, this.ColumnAssemblyLocation});
			this.ListAssemblies.Dock = DockStyle.Fill;
			this.ListAssemblies.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.ListAssemblies.Location = new Point(0, 0);
			this.ListAssemblies.Name = "ListAssemblies";
			this.ListAssemblies.Size = new Size(646, 56);
			this.ListAssemblies.SmallImageList = this.ImageList;
			this.ListAssemblies.StateImageList = this.ImageList;
			this.ListAssemblies.TabIndex = 8;
			this.ListAssemblies.View = View.Details;
			this.ColumnAssemblyName.Text = "Assemblies";
			this.ColumnAssemblyName.Width = 366;
			this.ColumnAssemblyLocation.Text = "Locations";
			this.ColumnAssemblyLocation.Width = 280;
			this.ImageList.ImageSize = new Size(16, 16);
			this.ImageList.ImageStream = resources.GetObject("ImageList.ImageStream") as ImageListStreamer;
			this.ImageList.TransparentColor = Color.Transparent;
			this.BorderExtender.SetBorder3DStyle(this.SplitterAssemblies, Border3DStyle.RaisedInner);
			this.SplitterAssemblies.Dock = DockStyle.Top;
			this.SplitterAssemblies.Location = new Point(1, 81);
			this.SplitterAssemblies.MinExtra = 150;
			this.SplitterAssemblies.MinSize = 50;
			this.SplitterAssemblies.Name = "SplitterAssemblies";
			this.SplitterAssemblies.Size = new Size(646, 3);
			this.SplitterAssemblies.TabIndex = 2;
			this.SplitterAssemblies.TabStop = false;
			this.BorderExtender.SetBorder3DStyle(this.PanelMore, Border3DStyle.Adjust);
			this.PanelMore.Controls.Add(this.PanelNames);
			this.PanelMore.Controls.Add(this.SplitterNamespaces);
			this.PanelMore.Controls.Add(this.PanelNamespaces);
			this.PanelMore.Dock = DockStyle.Fill;
			this.PanelMore.DockPadding.All = 1;
			this.PanelMore.Location = new Point(1, 84);
			this.PanelMore.Name = "PanelMore";
			this.PanelMore.Size = new Size(646, 423);
			this.PanelMore.TabIndex = 3;
			this.BorderExtender.SetBorder3DStyle(this.PanelNames, Border3DStyle.SunkenOuter);
			this.PanelNames.Controls.Add(this.ListNames);
			this.PanelNames.Dock = DockStyle.Fill;
			this.PanelNames.Location = new Point(1, 128);
			this.PanelNames.Name = "PanelNames";
			this.PanelNames.Size = new Size(644, 294);
			this.PanelNames.TabIndex = 2;
			this.ListNames.AutoArrange = false;
			this.ListNames.BackColor = SystemColors.Control;
			this.BorderExtender.SetBorder3DStyle(this.ListNames, Border3DStyle.Adjust);
			this.ListNames.BorderStyle = BorderStyle.None;
			this.ListNames.CheckBoxes = true;
			this.ListNames.Columns.AddRange(new ColumnHeader[] { this.ColumnFCLName, this.ColumnTName});
			this.ListNames.Dock = DockStyle.Fill;
			this.ListNames.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.ListNames.HideSelection = false;
			this.ListNames.Location = new Point(0, 0);
			this.ListNames.Name = "ListNames";
			this.MenuBar.SetSandBarMenu(this.ListNames, this.ContextMenuNames);
			this.ListNames.Size = new Size(644, 294);
			this.ListNames.SmallImageList = this.ImageList;
			this.ListNames.Sorting = SortOrder.Ascending;
			this.ListNames.TabIndex = 5;
			this.ListNames.View = View.Details;
			this.ListNames.ItemCheck += new ItemCheckEventHandler(this.ListNames_ItemCheck);
			this.ColumnFCLName.Text = ".NET Names";
			this.ColumnFCLName.Width = 366;
			this.ColumnTName.Text = "Delphi Names";
			this.ColumnTName.Width = 280;
			this.BorderExtender.SetBorder3DStyle(this.SplitterNamespaces, Border3DStyle.RaisedInner);
			this.SplitterNamespaces.Dock = DockStyle.Top;
			this.SplitterNamespaces.Location = new Point(1, 125);
			this.SplitterNamespaces.MinExtra = 150;
			this.SplitterNamespaces.MinSize = 100;
			this.SplitterNamespaces.Name = "SplitterNamespaces";
			this.SplitterNamespaces.Size = new Size(644, 3);
			this.SplitterNamespaces.TabIndex = 1;
			this.SplitterNamespaces.TabStop = false;
			this.BorderExtender.SetBorder3DStyle(this.PanelNamespaces, Border3DStyle.SunkenOuter);
			this.PanelNamespaces.Controls.Add(this.ListNamespaces);
			this.PanelNamespaces.Dock = DockStyle.Top;
			this.PanelNamespaces.Location = new Point(1, 1);
			this.PanelNamespaces.Name = "PanelNamespaces";
			this.PanelNamespaces.Size = new Size(644, 124);
			this.PanelNamespaces.TabIndex = 0;
			this.ListNamespaces.AutoArrange = false;
			this.ListNamespaces.BackColor = SystemColors.Control;
			this.BorderExtender.SetBorder3DStyle(this.ListNamespaces, Border3DStyle.Adjust);
			this.ListNamespaces.BorderStyle = BorderStyle.None;
			this.ListNamespaces.CheckBoxes = true;
			this.ListNamespaces.Columns.AddRange(new ColumnHeader[] { this.ColumnNamespaceName, this.ColumnNamespacePrefix});
			this.ListNamespaces.Dock = DockStyle.Fill;
			this.ListNamespaces.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.ListNamespaces.HideSelection = false;
			this.ListNamespaces.Location = new Point(0, 0);
			this.ListNamespaces.Name = "ListNamespaces";
			this.MenuBar.SetSandBarMenu(this.ListNamespaces, this.ContextMenuNamespaces);
			this.ListNamespaces.Size = new Size(644, 124);
			this.ListNamespaces.SmallImageList = this.ImageList;
			this.ListNamespaces.Sorting = SortOrder.Ascending;
			this.ListNamespaces.TabIndex = 7;
			this.ListNamespaces.View = View.Details;
			this.ListNamespaces.ItemCheck += new ItemCheckEventHandler(this.ListNamespaces_ItemCheck);
			this.ColumnNamespaceName.Text = "Namespaces";
			this.ColumnNamespaceName.Width = 366;
			this.ColumnNamespacePrefix.Text = "Prefixes";
			this.ColumnNamespacePrefix.Width = 280;
			this.BorderExtender.SetBorder3DStyle(this.leftSandBarDock, Border3DStyle.Adjust);
			this.leftSandBarDock.Dock = DockStyle.Left;
			this.leftSandBarDock.Location = new Point(1, 25);
			this.leftSandBarDock.Manager = this.SandBarManager;
			this.leftSandBarDock.Name = "leftSandBarDock";
			this.leftSandBarDock.Size = new Size(0, 504);
			this.leftSandBarDock.TabIndex = 4;
			this.SandBarManager.BottomContainer = this.bottomSandBarDock;
			this.SandBarManager.LeftContainer = this.leftSandBarDock;
			this.SandBarManager.OwnerForm = this;
			this.SandBarManager.Renderer = new Office2002Renderer();
			this.SandBarManager.RightContainer = this.rightSandBarDock;
			this.SandBarManager.TopContainer = this.topSandBarDock;
			this.BorderExtender.SetBorder3DStyle(this.bottomSandBarDock, Border3DStyle.Adjust);
			this.bottomSandBarDock.Dock = DockStyle.Bottom;
			this.bottomSandBarDock.Location = new Point(1, 529);
			this.bottomSandBarDock.Manager = this.SandBarManager;
			this.bottomSandBarDock.Name = "bottomSandBarDock";
			this.bottomSandBarDock.Size = new Size(646, 0);
			this.bottomSandBarDock.TabIndex = 6;
			this.BorderExtender.SetBorder3DStyle(this.rightSandBarDock, Border3DStyle.Adjust);
			this.rightSandBarDock.Dock = DockStyle.Right;
			this.rightSandBarDock.Location = new Point(647, 25);
			this.rightSandBarDock.Manager = this.SandBarManager;
			this.rightSandBarDock.Name = "rightSandBarDock";
			this.rightSandBarDock.Size = new Size(0, 504);
			this.rightSandBarDock.TabIndex = 5;
			this.BorderExtender.SetBorder3DStyle(this.topSandBarDock, Border3DStyle.Adjust);
			this.topSandBarDock.Controls.Add(this.MenuBar);
			this.topSandBarDock.Dock = DockStyle.Top;
			this.topSandBarDock.Location = new Point(1, 1);
			this.topSandBarDock.Manager = this.SandBarManager;
			this.topSandBarDock.Name = "topSandBarDock";
			this.topSandBarDock.Size = new Size(646, 24);
			this.topSandBarDock.TabIndex = 7;
			this.MenuBar.AddRemoveButtonsVisible = false;
			this.BorderExtender.SetBorder3DStyle(this.MenuBar, Border3DStyle.Adjust);
			this.MenuBar.Buttons.AddRange(new ToolbarItemBase[] { this.ItemAssembly, this.ItemPrefixUnit, this.ContextMenuNames, this.ContextMenuNamespaces});
			this.MenuBar.Guid = new Guid("2a41f0af-5f64-4fad-98db-b71d699fdfe9");
			this.MenuBar.Location = new Point(2, 0);
			this.MenuBar.Movable = false;
			this.MenuBar.Name = "MenuBar";
			this.MenuBar.Size = new Size(644, 24);
			this.MenuBar.TabIndex = 0;
			this.MenuBar.Tearable = false;
			this.MenuBar.Text = "";
			this.ContextMenuNames.MenuItems.AddRange(new MenuButtonItem[] { this.ItemNamesUncheckAll, this.ItemNamesCheckAll, this.ItemNamesTweak, this.ItemNamesSave});
			this.ContextMenuNames.Text = "(ContextMenuNames)";
			this.ContextMenuNames.BeforePopup += new MenuItemBase.BeforePopupEventHandler(this.ContextMenuNames_BeforePopup);
			this.ItemNamesUncheckAll.Image = resources.GetObject("ItemNamesUncheckAll.Image") as Image;
			this.ItemNamesUncheckAll.Text = "&Uncheck All";
			this.ItemNamesUncheckAll.Activate += new EventHandler(this.ItemNamesUncheckAll_Click);
			this.ItemNamesCheckAll.Image = resources.GetObject("ItemNamesCheckAll.Image") as Image;
			this.ItemNamesCheckAll.Text = "&Check All";
			this.ItemNamesCheckAll.Activate += new EventHandler(this.ItemNamesCheckAll_Click);
			this.ItemNamesTweak.BeginGroup = true;
			this.ItemNamesTweak.Image = resources.GetObject("ItemNamesTweak.Image") as Image;
			this.ItemNamesTweak.Text = "&Tweak...";
			this.ItemNamesTweak.Activate += new EventHandler(this.ItemNamesTweak_Click);
			this.ItemNamesSave.BeginGroup = true;
			this.ItemNamesSave.Image = resources.GetObject("ItemNamesSave.Image") as Image;
			this.ItemNamesSave.Text = "&Save";
			this.ItemNamesSave.Activate += new EventHandler(this.ItemNamesSave_Click);
			this.ContextMenuNamespaces.MenuItems.AddRange(new MenuButtonItem[] { this.ItemNamespacesUncheckAll, this.ItemNamespacesCheckAll, this.ItemNamespacesTweak, this.ItemNamespacesSave});
			this.ContextMenuNamespaces.Text = "(ContextMenuNamespaces)";
			this.ContextMenuNamespaces.BeforePopup += new MenuItemBase.BeforePopupEventHandler(this.ContextMenuNamespaces_BeforePopup);
			this.ItemNamespacesUncheckAll.Image = resources.GetObject("ItemNamespacesUncheckAll.Image") as Image;
			this.ItemNamespacesUncheckAll.Text = "&Uncheck All";
			this.ItemNamespacesUncheckAll.Activate += new EventHandler(this.ItemNamespacesUncheckAll_Click);
			this.ItemNamespacesCheckAll.Image = resources.GetObject("ItemNamespacesCheckAll.Image") as Image;
			this.ItemNamespacesCheckAll.Text = "&Check All";
			this.ItemNamespacesCheckAll.Activate += new EventHandler(this.ItemNamespacesCheckAll_Click);
			this.ItemNamespacesTweak.BeginGroup = true;
			this.ItemNamespacesTweak.Image = resources.GetObject("ItemNamespacesTweak.Image") as Image;
			this.ItemNamespacesTweak.Text = "&Tweak...";
			this.ItemNamespacesTweak.Activate += new EventHandler(this.ItemNamespacesTweak_Click);
			this.ItemNamespacesSave.BeginGroup = true;
			this.ItemNamespacesSave.Image = resources.GetObject("ItemNamespacesSave.Image") as Image;
			this.ItemNamespacesSave.Text = "&Save";
			this.ItemNamespacesSave.Activate += new EventHandler(this.ItemNamespacesSave_Click);
			this.ItemAssembly.MenuItems.AddRange(new MenuButtonItem[] { this.ItemLoad, this.ItemMerge, this.ItemMergeAll, this.ItemClear, this.ItemExit});
			this.ItemAssembly.Text = "&Assembly";
			this.ItemAssembly.BeforePopup += new MenuItemBase.BeforePopupEventHandler(this.ItemAssembly_BeforePopup);
			this.ItemLoad.Image = resources.GetObject("ItemLoad.Image") as Image;
			this.ItemLoad.Text = "Load...";
			this.ItemLoad.Activate += new EventHandler(this.ItemLoad_Click);
			this.ItemMerge.Enabled = false;
			this.ItemMerge.Image = resources.GetObject("ItemMerge.Image") as Image;
			this.ItemMerge.Text = "Merge...";
			this.ItemMerge.Activate += new EventHandler(this.ItemMerge_Click);
			this.ItemMergeAll.Image = resources.GetObject("ItemMergeAll.Image") as Image;
			this.ItemMergeAll.Text = "Merge &All...";
			this.ItemMergeAll.Activate += new EventHandler(this.ItemMergeAll_Click);
			this.ItemClear.Enabled = false;
			this.ItemClear.Image = resources.GetObject("ItemClear.Image") as Image;
			this.ItemClear.Text = "&Clear";
			this.ItemClear.Activate += new EventHandler(this.ItemClear_Click);
			this.ItemExit.BeginGroup = true;
			this.ItemExit.Image = resources.GetObject("ItemExit.Image") as Image;
			this.ItemExit.Text = "&Exit";
			this.ItemExit.Activate += new EventHandler(this.ItemExit_Click);
			this.ItemPrefixUnit.MenuItems.AddRange(new MenuButtonItem[] { this.ItemGenerate, this.ItemGenerateTypeList, this.ItemAppendToTypeList, this.ItemOptions, this.ItemAbout});
			this.ItemPrefixUnit.Text = "&Prefix Units";
			this.ItemPrefixUnit.BeforePopup += new MenuItemBase.BeforePopupEventHandler(this.ItemPrefixUnit_BeforePopup);
			this.ItemGenerate.Image = resources.GetObject("ItemGenerate.Image") as Image;
			this.ItemGenerate.Text = "Generate &Prefix Units...";
			this.ItemGenerate.Activate += new EventHandler(this.ItemGenerate_Click);
			this.ItemGenerateTypeList.Image = resources.GetObject("ItemGenerateTypeList.Image") as Image;
			this.ItemGenerateTypeList.Text = "Generate &Type List...";
			this.ItemGenerateTypeList.Activate += new EventHandler(this.ItemGenerateTypeList_Activate);
			this.ItemAppendToTypeList.Image = resources.GetObject("ItemAppendToTypeList.Image") as Image;
			this.ItemAppendToTypeList.Text = "&Append to Type List...";
			this.ItemAppendToTypeList.Activate += new EventHandler(this.ItemAppendToTypeList_Activate);
			this.ItemOptions.BeginGroup = true;
			this.ItemOptions.Image = resources.GetObject("ItemOptions.Image") as Image;
			this.ItemOptions.Text = "&Options...";
			this.ItemOptions.Activate += new EventHandler(this.ItemOptions_Click);
			this.ItemAbout.Image = resources.GetObject("ItemAbout.Image") as Image;
			this.ItemAbout.Text = "About...";
			this.ItemAbout.Activate += new EventHandler(this.ItemAbout_Click);
			this.ExceptionHandler.ExitOnError = false;
			this.ExceptionHandler.SimpleMessageBox = false;
			this.DialogSave.DefaultExt = "xml";
			this.DialogSave.FileName = "TypeList";
			this.DialogSave.Filter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(648, 530);
			this.Controls.Add(this.PanelMore);
			this.Controls.Add(this.SplitterAssemblies);
			this.Controls.Add(this.PanelAssemblies);
			this.Controls.Add(this.StatusBar);
			this.Controls.Add(this.leftSandBarDock);
			this.Controls.Add(this.rightSandBarDock);
			this.Controls.Add(this.bottomSandBarDock);
			this.Controls.Add(this.topSandBarDock);
			this.DockPadding.All = 1;
			this.Icon = resources.GetObject("$this.Icon") as Icon;
			this.MinimumSize = new Size(500, 300);
			this.Name = "TFormMain";
			((System.ComponentModel.ISupportInitialize)(this.StatusBarAssemblies)).EndInit();
			this.PanelAssemblies.ResumeLayout(false);
			this.PanelMore.ResumeLayout(false);
			this.PanelNames.ResumeLayout(false);
			this.PanelNamespaces.ResumeLayout(false);
			this.topSandBarDock.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		private void ItemLoad_Click(System.Object sender, System.EventArgs e)
		{
			// Clearing first makes Load replace the current set of assemblies, where Merge adds to
			// it; DoEvents lets the cleared lists repaint before the file dialog opens.
			ItemClear_Click(null, null);
			Application.DoEvents();
			ItemMerge_Click(null, null);
		}
		
		private void ItemGenerate_Click(System.Object sender, System.EventArgs e)
		{
			// The same folder dialog also serves Merge All, so its description is set each time it
			// is shown.
			DialogFolder.Description = "Prefix Units Store Folder";
			if (DialogFolder.ShowDialog() == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
				try
				{
					// The wait cursor is reset in the finally block, so it is restored even if
					// writing a unit throws.
					Generate(DialogFolder.SelectedPath);
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
			}
		}
		
		private void ItemOptions_Click(System.Object sender, System.EventArgs e)
		{
			if (FormOptions.ShowDialog() == DialogResult.OK)
			{
				// Rows are rebuilt only when assemblies are loaded and the dialog reports that the
				// accepted changes affect the listed names.
				Options = FormOptions.Options;
				if (this.ListAssemblies.Items.Count > 0 && FormOptions.RefreshRequired)
				{
					// Pending check changes are saved first, as Tweak does, so they are not lost
					// when the rows are rebuilt from Options.
					this.ItemNamespacesSave_Click(null, null);
					this.ItemNamesSave_Click(null, null);
					Cursor.Current = Cursors.WaitCursor;
					// The ItemCheck handlers are detached so that the checks ReflectAssembly sets
					// do not count as user changes and enable Save; the finally block reattaches
					// them even if reflection throws.
					this.ListNames.ItemCheck -= new ItemCheckEventHandler(ListNames_ItemCheck);
					this.ListNamespaces.ItemCheck -= new ItemCheckEventHandler(ListNamespaces_ItemCheck);
					this.ListNames.BeginUpdate();
					this.ListNamespaces.BeginUpdate();
					try
					{
						int aInt = 0;
						// This counted loop runs i from 0 to Count - 1 and is skipped when the
						// list is empty; the same pattern appears throughout the file.
						int idx = this.ListAssemblies.Items.Count - 1;
						int i = aInt;
						if (idx >= i)
						{
							idx++;
							do
							{
								// Refresh mode updates the existing rows of each assembly in place
								// and adds none, so row order and the stored assembly indices stay
								// valid.
								ReflectAssembly((Assembly) this.ListAssemblies.Items[i].Tag, i, true);
								i++;
							}
							while(i != idx);
						}
					}
					finally
					{
						this.ListNames.EndUpdate();
						this.ListNamespaces.EndUpdate();
						this.ListNames.ItemCheck += new ItemCheckEventHandler(ListNames_ItemCheck);
						this.ListNamespaces.ItemCheck += new ItemCheckEventHandler(ListNamespaces_ItemCheck);
						Cursor.Current = Cursors.Default;
					}
				}
			}
		}
		
		private void ItemExit_Click(System.Object sender, System.EventArgs e)
		{
			Close();
		}
		
		private void ItemAbout_Click(System.Object sender, System.EventArgs e)
		{
			// The About form is shown modally and released as soon as it closes.
			About.TFormAbout AFormAbout = new About.TFormAbout();
			AFormAbout.ShowDialog();
			TObjectHelper.Free(AFormAbout);
		}
		
		private void ItemNamespacesUncheckAll_Click(System.Object sender, System.EventArgs e)
		{
			// The four check and uncheck handlers share AllCheckedTo; only the target list and the
			// value differ.
			AllCheckedTo(false, this.ListNamespaces);
		}
		
		private void ItemNamespacesCheckAll_Click(System.Object sender, System.EventArgs e)
		{
			AllCheckedTo(true, this.ListNamespaces);
		}
		
		private void ItemNamesCheckAll_Click(System.Object sender, System.EventArgs e)
		{
			AllCheckedTo(true, this.ListNames);
		}
		
		private void ItemNamesUncheckAll_Click(System.Object sender, System.EventArgs e)
		{
			AllCheckedTo(false, this.ListNames);
		}
		
		private void ItemMerge_Click(System.Object sender, System.EventArgs e)
		{
			if (DialogLoad.ShowDialog() == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
				this.ListNames.ItemCheck -= new ItemCheckEventHandler(ListNames_ItemCheck);
				this.ListNamespaces.ItemCheck -= new ItemCheckEventHandler(ListNamespaces_ItemCheck);
				this.ListNames.BeginUpdate();
				this.ListNamespaces.BeginUpdate();
				try
				{
					// If the file cannot be loaded the exception leaves through the finally block,
					// which still restores the list handlers, updates and cursor.
					Assembly AAssembly = Assembly.LoadFrom(DialogLoad.FileName);
					int cInt = 0;
					int idx = this.ListAssemblies.Items.Count - 1;
					int i = cInt;
					if (idx >= i)
					{
						idx++;
						do
						{
							// Assemblies are matched by full name, ignoring case. Returning here
							// still runs the finally block, so loading a second copy changes
							// nothing.
							if (string.Compare(((Assembly) this.ListAssemblies.Items[i].Tag).FullName, AAssembly.FullName, true) == 0)
							{
								return ;
							}
							i++;
						}
						while(i != idx);
					}
					ListViewItem Item = this.ListAssemblies.Items.Add(AAssembly.FullName);
					Item.Tag = AAssembly;
					Item.SubItems.Add(AAssembly.Location);
					// A count of 1 means this is the only assembly, so the status line names it;
					// with more, it shows totals. The text is set before reflecting so that
					// something shows during a long GetTypes call.
					if (this.ListAssemblies.Items.Count <= 1)
					{
						this.StatusBarAssemblies.Text = string.Format("Assebly: {0}", new object[]{AAssembly.GetName().Name});
					}
					else
					{
						this.StatusBarAssemblies.Text = string.Format("{0} Assemblies, {1} Namespaces, {2} Types", new object[]{this.ListAssemblies.Items.Count, this.ListNamespaces.Items.Count, this.ListNames.Items.Count});
					}
					// Item.Index is the new assembly's position in ListAssemblies; it becomes the
					// Tag of every name row this assembly adds.
					ReflectAssembly(AAssembly, Item.Index, false);
					// Sort runs once after the rows are added, while updates are still suspended,
					// which keeps the lists in ascending order.
					this.ListNames.Sort();
					this.ListNamespaces.Sort();
					if (this.ListAssemblies.Items.Count <= 1)
					{
						this.StatusBarAssemblies.Text = string.Format("Assebly: {0}, {1} Namespaces, {2} Types", new object[]{AAssembly.GetName().Name, this.ListNamespaces.Items.Count, this.ListNames.Items.Count});
					}
					else
					{
						this.StatusBarAssemblies.Text = string.Format("{0} Assemblies, {1} Namespaces, {2} Types", new object[]{this.ListAssemblies.Items.Count, this.ListNamespaces.Items.Count, this.ListNames.Items.Count});
					}
				}
				finally
				{
					this.ListNames.EndUpdate();
					this.ListNamespaces.EndUpdate();
					this.ListNames.ItemCheck += new ItemCheckEventHandler(ListNames_ItemCheck);
					this.ListNamespaces.ItemCheck += new ItemCheckEventHandler(ListNamespaces_ItemCheck);
					Cursor.Current = Cursors.Default;
				}
			}
		}
		
		private void ItemMergeAll_Click(System.Object sender, System.EventArgs e)
		{
			DialogFolder.Description = "Assemblies Folder";
			if (DialogFolder.ShowDialog() == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
				this.ListNames.ItemCheck -= new ItemCheckEventHandler(ListNames_ItemCheck);
				this.ListNamespaces.ItemCheck -= new ItemCheckEventHandler(ListNamespaces_ItemCheck);
				this.ListNames.BeginUpdate();
				this.ListNamespaces.BeginUpdate();
				try
				{
					int aInt;
					bool AEnd;
					Assembly AAssembly;
					// Only files matching *.dll in the chosen folder are tried, and subfolders are
					// not searched.
					string[] LFiles = Directory.GetFileSystemEntries(DialogFolder.SelectedPath, "*.dll");
					int bInt = 0;
					int idx = (LFiles != null?LFiles.Length:0) - 1;
					int i = bInt;
					if (idx >= i)
					{
						idx++;
						do
						{
							// Reset before each file, so a load that throws leaves it null and the
							// file is skipped below.
							AAssembly = null;
							try
							{
								AAssembly = Assembly.LoadFrom(LFiles[i]);
								// GetTypes is called here so that an assembly whose types cannot
								// be read fails now and is skipped, instead of failing later
								// inside ReflectAssembly and ending the whole run.
								AAssembly.GetTypes();
							}
							catch (BadImageFormatException)
							{
								// not a managed assembly, skipped
							}
							catch (FileLoadException)
							{
								// cannot be loaded, skipped
							}
							catch (ReflectionTypeLoadException)
							{
								// its types cannot be read (a dependency is missing), skipped
								AAssembly = null;
							}
							if (AAssembly != null)
							{
								AEnd = false;
								// The loop ends early once a listed assembly with the same full
								// name, ignoring case, is found; AEnd then marks the file as a
								// duplicate.
								for (aInt = 0; !AEnd && aInt < this.ListAssemblies.Items.Count; aInt++)
								{
									AEnd = string.Compare(((Assembly) this.ListAssemblies.Items[aInt].Tag).FullName, AAssembly.FullName, true) == 0;
								}
								if (!AEnd)
								{
									ListViewItem Item = this.ListAssemblies.Items.Add(AAssembly.FullName);
									Item.Tag = AAssembly;
									Item.SubItems.Add(AAssembly.Location);
									this.StatusBarAssemblies.Text = string.Format("{0} Assemblies, {1} Namespaces, {2} Types", new object[]{this.ListAssemblies.Items.Count, this.ListNamespaces.Items.Count, this.ListNames.Items.Count});
									// Refresh repaints the form after each assembly so the status
									// counts update while the folder is still being scanned, even
									// though the lists themselves are in BeginUpdate.
									this.Refresh();
									ReflectAssembly(AAssembly, Item.Index, false);
									this.StatusBarAssemblies.Text = string.Format("{0} Assemblies, {1} Namespaces, {2} Types", new object[]{this.ListAssemblies.Items.Count, this.ListNamespaces.Items.Count, this.ListNames.Items.Count});
									this.Refresh();
								}
							}
							i++;
						}
						while(i != idx);
					}
					this.ListNames.Sort();
					this.ListNamespaces.Sort();
				}
				finally
				{
					this.ListNames.EndUpdate();
					this.ListNamespaces.EndUpdate();
					this.ListNames.ItemCheck += new ItemCheckEventHandler(ListNames_ItemCheck);
					this.ListNamespaces.ItemCheck += new ItemCheckEventHandler(ListNamespaces_ItemCheck);
					Cursor.Current = Cursors.Default;
				}
			}
		}
		
		private void ItemClear_Click(System.Object sender, System.EventArgs e)
		{
			// Clearing the hashtables along with the rows matters: a name left in Names would make
			// later merges skip that type as already listed.
			this.Names.Clear();
			this.INames.Clear();
			this.Namespaces.Clear();
			this.ListAssemblies.Items.Clear();
			this.ListNames.Items.Clear();
			this.ListNamespaces.Items.Clear();
			// No rows remain, so nothing is left to save.
			this.ItemNamespacesSave.Enabled = false;
			this.ItemNamesSave.Enabled = false;
			this.StatusBarAssemblies.Text = "No assembly loaded";
		}
		
		private void ItemNamesSave_Click(System.Object sender, System.EventArgs e)
		{
			int aInt = 0;
			int i;
			int idx = this.ListNames.Items.Count - 1;
			i = aInt;
			if (idx >= i)
			{
				idx++;
				do
				{
					// A row is saved only when its check differs from the state recorded in
					// sub-item 2. Example: a row recorded "1" that the user unchecks is written as
					// excluded and then re-recorded as "0"; rows whose check did not change are
					// skipped.
					if (this.ListNames.Items[i].Checked && string.Compare(this.GetSubitem(this.ListNames.Items[i].SubItems, 2).Text, "0") == 0 || !this.ListNames.Items[i].Checked && string.Compare(this.GetSubitem(this.ListNames.Items[i].SubItems, 2).Text, "0") != 0)
					{
						// Image index 1 marks a row whose alias came from a known type's own
						// Delphi name, so that name is kept. Other rows store an empty Delphi
						// name, so their computed alias is not frozen into the options.
						if (this.ListNames.Items[i].ImageIndex == 1)
						{
							Options.SetKnownType(this.ListNames.Items[i].Text, this.GetSubitem(this.ListNames.Items[i].SubItems, 1).Text, !this.ListNames.Items[i].Checked);
						}
						else
						{
							Options.SetKnownType(this.ListNames.Items[i].Text, "", !this.ListNames.Items[i].Checked);
						}
						if (this.ListNames.Items[i].Checked)
						{
							this.GetSubitem(this.ListNames.Items[i].SubItems, 2).Text = "1";
						}
						else
						{
							this.GetSubitem(this.ListNames.Items[i].SubItems, 2).Text = "0";
						}
					}
					i++;
				}
				while(i != idx);
			}
			// Passing the updated options back to the dialog keeps both copies the same, so the
			// next Options or Tweak dialog starts from the saved state.
			this.FormOptions.Options = this.Options;
			this.ItemNamesSave.Enabled = false;
		}
		
		private void ItemNamespacesSave_Click(System.Object sender, System.EventArgs e)
		{
			int aInt = 0;
			int i;
			int idx = this.ListNamespaces.Items.Count - 1;
			i = aInt;
			if (idx >= i)
			{
				idx++;
				do
				{
					// Same rule as for names: only namespaces whose check differs from the "1"/"0"
					// in sub-item 2 are written, together with their current prefix text from
					// sub-item 1.
					if (this.ListNamespaces.Items[i].Checked && string.Compare(this.GetSubitem(this.ListNamespaces.Items[i].SubItems, 2).Text, "0") == 0 || !this.ListNamespaces.Items[i].Checked && string.Compare(this.GetSubitem(this.ListNamespaces.Items[i].SubItems, 2).Text, "0") != 0)
					{
						Options.SetKnownNamespace(this.ListNamespaces.Items[i].Text, this.GetSubitem(this.ListNamespaces.Items[i].SubItems, 1).Text, !this.ListNamespaces.Items[i].Checked);
						if (this.ListNamespaces.Items[i].Checked)
						{
							this.GetSubitem(this.ListNamespaces.Items[i].SubItems, 2).Text = "1";
						}
						else
						{
							this.GetSubitem(this.ListNamespaces.Items[i].SubItems, 2).Text = "0";
						}
					}
					i++;
				}
				while(i != idx);
			}
			this.FormOptions.Options = this.Options;
			this.ItemNamespacesSave.Enabled = false;
		}
		
		/// <summary>
		/// Any check change, including one made by Check All or Uncheck All, enables the matching
		/// Save item; the bulk rebuilds detach this handler to avoid that.
		/// </summary>
		private void ListNamespaces_ItemCheck(System.Object sender, ItemCheckEventArgs e)
		{
			this.ItemNamespacesSave.Enabled = true;
		}
		
		private void ListNames_ItemCheck(System.Object sender, ItemCheckEventArgs e)
		{
			this.ItemNamesSave.Enabled = true;
		}
		
		private void ItemNamesTweak_Click(System.Object sender, System.EventArgs e)
		{
			DialogResult ReturnValue;
			// Tweak is enabled only when exactly one row is selected, so SelectedItems[0] is that
			// row. The dialog receives the Delphi name only for rows that have one of their own,
			// and receives exclude as the inverse of the check.
			if (this.ListNames.SelectedItems[0].ImageIndex == 1)
			{
				ReturnValue = this.FormOptions.ShowDialogName(this.ListNames.SelectedItems[0].Text, this.GetSubitem(this.ListNames.SelectedItems[0].SubItems, 1).Text, !this.ListNames.SelectedItems[0].Checked);
			}
			else
			{
				ReturnValue = this.FormOptions.ShowDialogName(this.ListNames.SelectedItems[0].Text, "", !this.ListNames.SelectedItems[0].Checked);
			}
			if (ReturnValue == DialogResult.OK)
			{
				this.Options = this.FormOptions.Options;
				// Other pending name checks are saved after the dialog's options are taken, so
				// they merge into the updated options and are not lost when rows are rebuilt.
				this.ItemNamesSave_Click(null, null);
				if (this.ListAssemblies.Items.Count > 0)
				{
					Cursor.Current = Cursors.WaitCursor;
					this.ListNames.ItemCheck -= new ItemCheckEventHandler(ListNames_ItemCheck);
					this.ListNamespaces.ItemCheck -= new ItemCheckEventHandler(ListNamespaces_ItemCheck);
					this.ListNames.BeginUpdate();
					this.ListNamespaces.BeginUpdate();
					try
					{
						// Only the assembly that first supplied the selected name is rebuilt,
						// found through the index stored in the row's Tag.
						int AListIndex = (int) this.ListNames.SelectedItems[0].Tag;
						ReflectAssembly((Assembly) this.ListAssemblies.Items[AListIndex].Tag, AListIndex, true);
					}
					finally
					{
						this.ListNames.EndUpdate();
						this.ListNamespaces.EndUpdate();
						this.ListNames.ItemCheck += new ItemCheckEventHandler(ListNames_ItemCheck);
						this.ListNamespaces.ItemCheck += new ItemCheckEventHandler(ListNamespaces_ItemCheck);
						Cursor.Current = Cursors.Default;
					}
				}
			}
		}
		
		private void ItemNamespacesTweak_Click(System.Object sender, System.EventArgs e)
		{
			if (this.FormOptions.ShowDialogNamespace(this.ListNamespaces.SelectedItems[0].Text, this.GetSubitem(this.ListNamespaces.SelectedItems[0].SubItems, 1).Text, !this.ListNamespaces.SelectedItems[0].Checked) == DialogResult.OK)
			{
				this.Options = this.FormOptions.Options;
				this.ItemNamespacesSave_Click(null, null);
				if (this.ListAssemblies.Items.Count > 0)
				{
					Cursor.Current = Cursors.WaitCursor;
					this.ListNames.ItemCheck -= new ItemCheckEventHandler(ListNames_ItemCheck);
					this.ListNamespaces.ItemCheck -= new ItemCheckEventHandler(ListNamespaces_ItemCheck);
					this.ListNames.BeginUpdate();
					this.ListNamespaces.BeginUpdate();
					try
					{
						int aInt;
						// A namespace can span several assemblies, so every assembly index
						// collected in the row's Tag is rebuilt to apply the new prefix to all of
						// its types.
						ArrayList ListIndices = (ArrayList)this.ListNamespaces.SelectedItems[0].Tag;
						int cInt = 0;
						int idx = ListIndices.Count - 1;
						aInt = cInt;
						if (idx >= aInt)
						{
							idx++;
							do
							{
								ReflectAssembly((Assembly) this.ListAssemblies.Items[((int) ListIndices[aInt])].Tag, (int) ListIndices[aInt], true);
								aInt++;
							}
							while(aInt != idx);
						}
					}
					finally
					{
						this.ListNames.EndUpdate();
						this.ListNamespaces.EndUpdate();
						this.ListNames.ItemCheck += new ItemCheckEventHandler(ListNames_ItemCheck);
						this.ListNamespaces.ItemCheck += new ItemCheckEventHandler(ListNamespaces_ItemCheck);
						Cursor.Current = Cursors.Default;
					}
				}
			}
		}
		
		private void ContextMenuNames_BeforePopup(System.Object sender, MenuPopupEventArgs e)
		{
			this.ItemNamesCheckAll.Enabled = this.ListNames.Items.Count > 0;
			this.ItemNamesUncheckAll.Enabled = this.ItemNamesCheckAll.Enabled;
			// Tweak needs exactly one selected row, because the handlers read SelectedItems[0].
			this.ItemNamesTweak.Enabled = this.ItemNamesCheckAll.Enabled && this.ListNames.SelectedItems.Count == 1;
		}
		
		private void ContextMenuNamespaces_BeforePopup(System.Object sender, MenuPopupEventArgs e)
		{
			this.ItemNamespacesCheckAll.Enabled = this.ListNamespaces.Items.Count > 0;
			this.ItemNamespacesUncheckAll.Enabled = this.ItemNamespacesCheckAll.Enabled;
			this.ItemNamespacesTweak.Enabled = this.ItemNamespacesCheckAll.Enabled && this.ListNamespaces.SelectedItems.Count == 1;
		}
		
		private void ItemPrefixUnit_BeforePopup(System.Object sender, MenuPopupEventArgs e)
		{
			// Generation is offered only when types are listed and at least one namespace is
			// checked; the first checked namespace found enables all three items and returns.
			if (this.ListNames.Items.Count > 0)
			{
				int cInt = 0;
				int idx = this.ListNamespaces.Items.Count - 1;
				int i = cInt;
				if (idx >= i)
				{
					idx++;
					do
					{
						if (this.ListNamespaces.Items[i].Checked)
						{
							this.ItemGenerate.Enabled = true;
							this.ItemGenerateTypeList.Enabled = true;
							this.ItemAppendToTypeList.Enabled = true;
							return ;
						}
						i++;
					}
					while(i != idx);
				}
			}
			this.ItemGenerate.Enabled = false;
			this.ItemGenerateTypeList.Enabled = false;
			this.ItemAppendToTypeList.Enabled = false;
		}
		
		private void ItemAssembly_BeforePopup(System.Object sender, MenuPopupEventArgs e)
		{
			// The namespace count stands in for "an assembly is loaded", since any listed assembly
			// with a public named type adds a namespace row.
			this.ItemMerge.Enabled = this.ListNamespaces.Items.Count > 0;
			this.ItemClear.Enabled = this.ItemMerge.Enabled;
		}
		
		private void ItemGenerateTypeList_Activate(System.Object sender, System.EventArgs e)
		{
			// A new type list may overwrite an existing file after a prompt, so the file does not
			// need to exist.
			DialogSave.OverwritePrompt = true;
			DialogSave.CheckFileExists = false;
			DialogSave.Title = "Save Type List";
			if (DialogSave.ShowDialog() == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
				try
				{
					GenerateTypeList(DialogSave.FileName, false);
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
			}
		}
		
		private void ItemAppendToTypeList_Activate(System.Object sender, System.EventArgs e)
		{
			// Appending needs an existing file, which is loaded and then stored back to the same
			// path.
			DialogSave.OverwritePrompt = false;
			DialogSave.CheckFileExists = true;
			DialogSave.Title = "Append to Type List";
			if (DialogSave.ShowDialog() == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
				try
				{
					GenerateTypeList(DialogSave.FileName, true);
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
			}
		}
		
		protected override void  Dispose(bool Disposing)
		{
			if (Disposing)
			{
				// Pending check changes are saved before the form closes, and then the window and
				// panel sizes are stored for the next session's OnLoad.
				this.ItemNamespacesSave_Click(null, null);
				this.ItemNamesSave_Click(null, null);
				this.ApplicationSts.PanelHeights.Assemblies = this.PanelAssemblies.Size.Height;
				this.ApplicationSts.PanelHeights.Namespaces = this.PanelNamespaces.Size.Height;
				this.ApplicationSts.MainFormSize = this.Size;
				this.ApplicationSts.Store();
				TObjectHelper.Free(this.FormOptions);
				TObjectHelper.Free(this.DialogFolder);
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(Disposing);
		}
		
		private void AllCheckedTo(bool Value, ListView List)
		{
			int aInt = 0;
			int i;
			int idx = List.Items.Count - 1;
			i = aInt;
			if (idx >= i)
			{
				idx++;
				do
				{
					// Uncheck All clears every row. Check All checks only rows whose recorded
					// state in sub-item 2 is not "0", so rows saved as excluded stay unchecked.
					List.Items[i].Checked = Value && string.Compare(this.GetSubitem(List.Items[i].SubItems, 2).Text, "0") != 0;
					i++;
				}
				while(i != idx);
			}
		}
		
		/// <summary>
		/// Returns the sub-item at Index, first adding empty sub-items until it exists. Example: a
		/// new row holds only its text as sub-item 0, so asking for index 2 adds two empty
		/// sub-items and returns the second.
		/// </summary>
		private ListViewItem.ListViewSubItem GetSubitem(ListViewItem.ListViewSubItemCollection Subitems, int Index)
		{
			while (Subitems.Count <= Index)
			{
				Subitems.Add("");
			}
			ListViewItem.ListViewSubItem Result = Subitems[Index];
			return Result;
		}
		
		/// <summary>
		/// Adds or updates rows for an assembly's public types. With Refresh false, it adds names
		/// not yet listed and their namespaces and tags them with ListIndex; with Refresh true, it
		/// only updates rows that already exist. In both modes the check, image and alias come from
		/// the current options.
		/// </summary>
		private void ReflectAssembly(Assembly AAssembly, int ListIndex, bool Refresh)
		{
			int aInt;
			int idx;
			int i;
			ListViewItem Item, ItemPackage;
			Type[] Types;
			string TypeName, NamespaceName, ClassName, DelphiNamespaceName, DelphiName;
			// Known types and namespaces are looked up by upper-cased full name, matching the
			// hashtable keys.
			Hashtable KnownTypes = this.Options.GetHashedKnownTypes();
			Hashtable KnownNamespaces = this.Options.GetHashedKnownNamespaces();
			// Records the Delphi prefix of each namespace already handled in this call, so only
			// the first type of each namespace updates its row and later types reuse the prefix.
			Hashtable NamespacePrefixes = new Hashtable();
			Types = AAssembly.GetTypes();
			int cInt = 0;
			idx = (Types != null?Types.Length:0) - 1;
			aInt = cInt;
			if (idx >= aInt)
			{
				idx++;
				do
				{
					TypeName = Types[aInt].ToString();
					// Types without a dot, such as those in the global namespace, give -1 here and
					// are skipped below.
					i = TypeName.LastIndexOf('.');
					if (Types[aInt].IsInterface && !Types[aInt].IsPrimitive)
					{
						if (Types[aInt].IsPublic || Types[aInt].IsNestedPublic)
						{
							// Names containing any of these characters are skipped, which includes
							// nested types because their names carry '+'.
							if (i >= 0 && TypeName.IndexOfAny(new char[]{'+', '-', '&', '@'})<0)
							{
								if (!this.INames.Contains(TypeName.ToUpper()))
								{
									this.INames.Add(TypeName.ToUpper(), TypeName);
								}
							}
						}
					}
					if (!Types[aInt].IsInterface && !Types[aInt].IsPrimitive)
					{
						if (Types[aInt].IsPublic || Types[aInt].IsNestedPublic)
						{
							if (i >= 0 && TypeName.IndexOfAny(new char[]{'+', '-', '&', '@'})<0)
							{
								// Example: for System.Drawing.Point, ClassName is "Point" and
								// NamespaceName is "System.Drawing".
								ClassName = TypeName.Substring(i + 1);
								NamespaceName = TypeName.Remove(i, TypeName.Length - i);
								ItemPackage = null;
								Item = null;
								if (Refresh)
								{
									Item = (ListViewItem) this.Names[TypeName.ToUpper()];
								}
								// A namespace already listed, when refreshing or merging, gives
								// its row, so its prefix is taken and its Tag extended.
								if (NamespacePrefixes[NamespaceName.ToUpper()] == null)
								{
									ItemPackage = (ListViewItem) this.Namespaces[NamespaceName.ToUpper()];
								}
								// On merge, a type name already listed from another assembly is
								// skipped, so the first assembly to supply it keeps the row. On
								// refresh, only rows that already exist are updated.
								if (Refresh && Item != null || !this.Names.ContainsKey(TypeName.ToUpper()))
								{
									DelphiNamespaceName = "";
									DelphiName = "";
									if (!Refresh && !this.Namespaces.ContainsKey(NamespaceName.ToUpper()))
									{
										ItemPackage = this.ListNamespaces.Items.Add(NamespaceName);
										this.Namespaces.Add(NamespaceName.ToUpper(), ItemPackage);
									}
									if (ItemPackage != null)
									{
										// The namespace row is reset to checked with image 0 and
										// then overridden by any known-namespace entry.
										ItemPackage.Checked = true;
										ItemPackage.ImageIndex = 0;
										Options.TKnownNamespace KnownNamespace = KnownNamespaces[NamespaceName.ToUpper()] as Options.TKnownNamespace;
										if (KnownNamespace != null)
										{
											ItemPackage.Checked = !KnownNamespace.Exclude;
											if (!string.IsNullOrEmpty(KnownNamespace.Prefix))
											{
												// Dots are removed from the prefix, so a prefix of
												// "Sys.Win" becomes "SysWin" in both the row and the
												// aliases built from it.
												DelphiNamespaceName = KnownNamespace.Prefix.Replace(".", "");
												this.GetSubitem(ItemPackage.SubItems, 1).Text = DelphiNamespaceName;
												ItemPackage.ImageIndex = 2;
											}
											else
											{
												this.GetSubitem(ItemPackage.SubItems, 1).Text = "";
											}
										}
										else
										{
											this.GetSubitem(ItemPackage.SubItems, 1).Text = "";
										}
										// Storing the prefix, even when empty, marks the namespace
										// as handled for the rest of this call.
										NamespacePrefixes.Add(NamespaceName.ToUpper(), DelphiNamespaceName);
										if (ItemPackage.Checked)
										{
											this.GetSubitem(ItemPackage.SubItems, 2).Text = "1";
										}
										else
										{
											this.GetSubitem(ItemPackage.SubItems, 2).Text = "0";
										}
										if (ItemPackage.Tag == null)
										{
											ItemPackage.Tag = new ArrayList();
										}
										ArrayList Indices = (ArrayList)ItemPackage.Tag;
										// ListIndex is added once per assembly, which gives
										// Namespaces Tweak the list of assemblies to rebuild.
										if (!Indices.Contains(ListIndex))
										{
											Indices.Add(ListIndex);
										}
									}
									else
									{
										// A later type of a namespace already handled in this call
										// reuses that namespace's prefix.
										DelphiNamespaceName = (NamespacePrefixes[NamespaceName.ToUpper()] as string);
									}
									if (!Refresh)
									{
										Item = this.ListNames.Items.Add(TypeName);
										this.Names.Add(TypeName.ToUpper(), Item);
									}
									if (Item != null)
									{
										// Image 0 is plain, 1 marks a Delphi name taken from a
										// known type, and 2 marks an alias built with a namespace
										// prefix.
										Item.ImageIndex = 0;
										Options.TKnownType KnownType = KnownTypes[TypeName.ToUpper()] as Options.TKnownType;
										if (KnownType != null)
										{
											Item.Checked = !KnownType.Exclude;
											DelphiName = KnownType.DelphiName;
											if (!string.IsNullOrEmpty(DelphiName))
											{
												Item.ImageIndex = 1;
											}
											else if (!string.IsNullOrEmpty(DelphiNamespaceName))
											{
												Item.ImageIndex = 2;
											}
										}
										else if (this.Options.DoNotRenameAttributes && Types[aInt].IsSubclassOf(typeof(System.Attribute)))
										{
											Item.Checked = false;
											if (!string.IsNullOrEmpty(DelphiNamespaceName))
											{
												Item.ImageIndex = 2;
											}
										}
										else
										{
											// A type that is not a known type is checked by
											// default unless its short name is "Unit", ignoring
											// case, presumably because that word would clash with
											// Delphi's unit keyword.
											Item.Checked = string.Compare(ClassName.ToUpper(), "UNIT") != 0;
											if (!string.IsNullOrEmpty(DelphiNamespaceName))
											{
												Item.ImageIndex = 2;
											}
										}
										if (Item.Checked)
										{
											this.GetSubitem(Item.SubItems, 2).Text = "1";
										}
										else
										{
											this.GetSubitem(Item.SubItems, 2).Text = "0";
										}
										// A known type's Delphi name is used as the alias as it
										// stands; otherwise the alias is the prefix for the type's
										// kind, then the namespace prefix, then the short name.
										if (!string.IsNullOrEmpty(DelphiName))
										{
											this.GetSubitem(Item.SubItems, 1).Text = DelphiName;
										}
										else if (Types[aInt].IsValueType)
										{
											if (Types[aInt].IsEnum)
											{
												this.GetSubitem(Item.SubItems, 1).Text = this.Options.EnumeratedPrefix + DelphiNamespaceName + ClassName;
											}
											else
											{
												this.GetSubitem(Item.SubItems, 1).Text = this.Options.RecordPrefix + DelphiNamespaceName + ClassName;
											}
										}
										else if (Types[aInt].IsSubclassOf(typeof(System.Exception)))
										{
											if (this.Options.RemoveExceptionPostfix)
											{
												// The short name is cut at the last "Exception".
												// Example: with ExceptionPrefix "E" and no namespace
												// prefix, ArgumentException becomes "EArgument".
												i = ClassName.LastIndexOf("Exception");
												if (i >= 0)
												{
													ClassName = ClassName.Remove(i, ClassName.Length - i);
												}
											}
											this.GetSubitem(Item.SubItems, 1).Text = this.Options.ExceptionPrefix + DelphiNamespaceName + ClassName;
										}
										else if (this.Options.RemoveClassPostfix && Types[aInt].IsCOMObject)
										{
											// For COM object types the name is cut at the last
											// "Class", so "ShellClass" becomes "Shell" before the
											// class prefix is added.
											i = ClassName.LastIndexOf("Class");
											if (i >= 0)
											{
												ClassName = ClassName.Remove(i, ClassName.Length - i);
											}
											this.GetSubitem(Item.SubItems, 1).Text = this.Options.ClassPrefix + DelphiNamespaceName + ClassName;
										}
										else
										{
											this.GetSubitem(Item.SubItems, 1).Text = this.Options.ClassPrefix + DelphiNamespaceName + ClassName;
										}
										// The name row records which assembly supplied it
										// first. WriteUnit and Tweak index ListAssemblies with
										// this value.
										if (!Refresh)
										{
											// The Tag is set only when the row is created, so a
											// refresh never moves a name to another assembly.
											Item.Tag = ListIndex;
										}
									}
								}
							}
						}
					}
					aInt++;
				}
				while(aInt != idx);
			}
		}
		
		private void Generate(string StoreFolderPath)
		{
			PrefixingAux TempAux;
			int aInt, idx;
			string delphiPrefix;
			// The unit name suffix is the class prefix, or "P" when none is set. Example:
			// namespace System.Drawing with ClassPrefix "T" gives unit System.Drawing.T in
			// System.Drawing.T.pas.
			if (string.IsNullOrEmpty(Options.ClassPrefix))
			{
				delphiPrefix = "P";
			}
			else
			{
				delphiPrefix = Options.ClassPrefix;
			}
			string tempStatusText = this.StatusBarAssemblies.Text;
			// A fresh map for each run, so Assemblies.txt lists only the assemblies behind the
			// units written this time.
			TempAux.CumulativeAssemblies = new Hashtable();
			try
			{
				int aInt2 = 0;
				idx = this.ListNamespaces.Items.Count - 1;
				aInt = aInt2;
				if (idx >= aInt)
				{
					idx++;
					do
					{
						if (this.ListNamespaces.Items[aInt].Checked)
						{
							this.StatusBarAssemblies.Text = string.Format("Generating: {0}.{1}.pas", new object[]{this.ListNamespaces.Items[aInt].Text, delphiPrefix});
							WriteUnit(ref TempAux, this, StoreFolderPath + Path.DirectorySeparatorChar + this.ListNamespaces.Items[aInt].Text + "." + delphiPrefix + ".pas", this.ListNamespaces.Items[aInt].Text + "." + delphiPrefix, this.ListNamespaces.Items[aInt].Text);
							this.Refresh();
						}
						aInt++;
					}
					while(aInt != idx);
				}
				this.StatusBarAssemblies.Text = "Generating assembly list";
				// Written after all units, because the map it reads is filled by the WriteUnit
				// calls.
				WriteAssembliesList(ref TempAux, StoreFolderPath + Path.DirectorySeparatorChar + "Assemblies.txt");
				TempAux.CumulativeAssemblies.Clear();
			}
			finally
			{
				// Whatever happens, the status text shown before generation is put back.
				this.StatusBarAssemblies.Text = tempStatusText;
			}
		}
		
		private void GenerateTypeList(string TypeListPath, bool Append)
		{
			TypeListAux TempAux;
			if (!Append)
			{
				TempAux.TypeList = new TypeList.TTypeList();
			}
			else
			{
				// Append mode loads the existing XML type list and adds to it, and the result is
				// stored back to the same path.
				TempAux.TypeList = TypeList.TTypeList.Load(typeof(TypeList.TTypeList), TypeListPath);
			}
			int aInt, idx;
			string tempStatusText = this.StatusBarAssemblies.Text;
			try
			{
		int cInt = 0;
		idx = this.ListNamespaces.Items.Count - 1;
		aInt = cInt;
		if (idx >= aInt)
      		{
			idx++;
			do
			{
					if (this.ListNamespaces.Items[aInt].Checked)
					{
						this.StatusBarAssemblies.Text = string.Format("Namespace: {0}", new object[]{this.ListNamespaces.Items[aInt].Text});
						WriteTypeListNamespace(ref TempAux, this, this.ListNamespaces.Items[aInt].Text);
						this.Refresh();
					}
					aInt++;
				}
				while(aInt != idx);
			}
				// Nothing is written if an earlier step throws; the finally block only restores
				// the status text.
				TempAux.TypeList.StoreTo(TypeListPath);
			}
			finally
			{
				this.StatusBarAssemblies.Text = tempStatusText;
			}
		}
		
		public TFormMain()
		{
			// InitializeComponent must run first, because everything after it sets properties on
			// the controls it creates.
			InitializeComponent();
			Text = Application.ProductName;
			// All three lists share one background colour derived from the namespace list's
			// colour.
			ListNamespaces.BackColor = BorderExtender.TweakColor(ListNamespaces.BackColor, 10);
			ListNames.BackColor = ListNamespaces.BackColor;
			ListAssemblies.BackColor = ListNamespaces.BackColor;
			// The one-pixel padding set by the designer is removed at run time.
			DockPadding.All = 0;
			PanelMore.DockPadding.All = 0;
			DialogFolder = new FolderBrowserDialog();
			DialogFolder.SelectedPath = Environment.CurrentDirectory;
			DialogLoad.InitialDirectory = Environment.CurrentDirectory;
			DialogSave.InitialDirectory = Environment.CurrentDirectory;
			FormOptions = new TFormOptions();
			// Options starts as the dialog's current option set; the two are kept in step by the
			// handlers that accept the dialog and by both Save handlers.
			Options = FormOptions.Options;
			ApplicationSts = TApplicationSts.Load();
			Names = new Hashtable();
			INames = new Hashtable();
			Namespaces = new Hashtable();
			StatusBarAssemblies.Text = "No assembly loaded";
			ItemNamespacesSave.Enabled = false;
			ItemNamesSave.Enabled = false;
		}

		/// <summary>
		/// The saved sizes are set once the form has scaled itself to its font, so that they are kept as saved.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Size = ApplicationSts.MainFormSize;
			PanelAssemblies.Size = new Size(PanelAssemblies.Size.Width, ApplicationSts.PanelHeights.Assemblies);
			PanelNamespaces.Size = new Size(PanelNamespaces.Size.Width, ApplicationSts.PanelHeights.Namespaces);
		}

		/// <summary>
		/// Writes one Delphi unit for a namespace. It opens with an info region listing the
		/// assemblies and options used, then a uses clause for the namespace, then a type section
		/// that aliases each checked type to its .NET name. Every assembly used is also recorded in
		/// e so the assembly list can be written afterwards.
		/// </summary>
		private static void WriteUnit(ref PrefixingAux e, [In] TFormMain Self, string UnitPath, string UnitName, string Namespace)
		{
			int aInt;
			StreamWriter AWriter;
			Options.TOptions XmlOptions;
			int idx, i;
			bool AInit;
			string S;
			FileStream BFS;
			Assembly BAssembly;
			Hashtable AssemblyIndices = new Hashtable();
			// FileMode.Create creates the file or truncates an existing one.
			BFS = new System.IO.FileStream(UnitPath, FileMode.Create, FileAccess.Write);
			try
			{
					AWriter = new System.IO.StreamWriter(BFS);
					try
					{
						AWriter.BaseStream.Seek(0, SeekOrigin.Begin);
						AWriter.WriteLine(string.Format("unit {0};", new object[]{UnitName}));
						AWriter.WriteLine("");
						AWriter.WriteLine("interface");
						AWriter.WriteLine("");
						AWriter.WriteLine("{$region 'Info'} {");
						AWriter.WriteLine(string.Format("This code has been generated by PrefixIt! V{0} - {1}", new object[]{Application.ProductVersion, DateTime.Now.ToString()}));
						AWriter.WriteLine("Assemblies:");
						int aInt2 = 0;
						idx = Self.ListNames.Items.Count - 1;
						aInt = aInt2;
						if (idx >= aInt)
						{
							idx++;
							do
							{
								if (Self.ListNames.Items[aInt].Checked)
								{
									S = Self.ListNames.Items[aInt].Text;
									i = S.LastIndexOf('.');
									S = S.Remove(i, S.Length - i);
									if (string.Compare(S, Namespace, true) == 0)
									{
										// The hashtable serves as a set of assembly indices, taken
										// from the Tags of checked name rows in this namespace;
										// the values are unused.
										AssemblyIndices[Self.ListNames.Items[aInt].Tag] = null;
									}
								}
								aInt++;
							}
							while(aInt != idx);
						}
						int bInt = 0;
						idx = Self.ListAssemblies.Items.Count - 1;
						aInt = bInt;
						if (idx >= aInt)
						{
							idx++;
							do
							{
								if (AssemblyIndices.Contains(aInt))
								{
									BAssembly = (Assembly) Self.ListAssemblies.Items[aInt].Tag;
									AWriter.WriteLine(string.Format(" {0}, Location={1}", new object[]{BAssembly.FullName, BAssembly.Location}));
									// Each assembly location maps to a comma-joined list of the
									// namespaces it supplied. Example: a location used by System
									// then System.IO ends up with "System,System.IO".
									if (e.CumulativeAssemblies.Contains(BAssembly.Location))
									{
										e.CumulativeAssemblies[BAssembly.Location] = (e.CumulativeAssemblies[BAssembly.Location] as string) + "," + Namespace;
									}
									else
									{
										e.CumulativeAssemblies[BAssembly.Location] = Namespace;
									}
								}
								aInt++;
							}
							while(aInt != idx);
						}
						XmlOptions = Self.Options;
						AWriter.WriteLine("Options:");
						AWriter.WriteLine(string.Format(" ClassPrefix={0}", new object[]{XmlOptions.ClassPrefix}));
						AWriter.WriteLine(string.Format(" RecordPrefix={0}", new object[]{XmlOptions.RecordPrefix}));
						AWriter.WriteLine(string.Format(" EnumeratedPrefix={0}", new object[]{XmlOptions.EnumeratedPrefix}));
						AWriter.WriteLine(string.Format(" ExceptionPrefix={0}", new object[]{XmlOptions.ExceptionPrefix}));
						AWriter.WriteLine(string.Format(" RemoveExceptionPostfix={0}", new object[]{XmlOptions.RemoveExceptionPostfix}));
						AWriter.WriteLine(string.Format(" RemoveClassPostfix={0}", new object[]{XmlOptions.RemoveClassPostfix}));
						AWriter.WriteLine(string.Format(" DoNotRenameAttributes={0}", new object[]{XmlOptions.DoNotRenameAttributes}));
						// Every known namespace and known type is listed as " x[index]=name value"
						// when included, or with a space in place of x when excluded.
						if (XmlOptions.FullOptionsInUnits)
						{
							AWriter.WriteLine(" Known Namespaces");
							int dInt = 0;
							idx = XmlOptions.KnownNamespaces.Count - 1;
							aInt = dInt;
							if (idx >= aInt)
							{
								idx++;
								do
								{
									Options.TKnownNamespace KnownNamespace = (Options.TKnownNamespace) XmlOptions.KnownNamespaces[aInt];
									S = "x";
									if (KnownNamespace.Exclude)
									{
										S = " ";
									}
									AWriter.WriteLine(string.Format(" {1}[{0}]={2} {3}", new object[]{aInt, S, KnownNamespace.Name, KnownNamespace.Prefix.Replace(".", "")}));
									aInt++;
								}
								while(aInt != idx);
							}
							AWriter.WriteLine(" Known Types");
							int eInt = 0;
							idx = XmlOptions.KnownTypes.Count - 1;
							aInt = eInt;
							if (idx >= aInt)
							{
								idx++;
								do
								{
									Options.TKnownType KnownType = (Options.TKnownType) XmlOptions.KnownTypes[aInt];
									S = "x";
									if (KnownType.Exclude)
									{
										S = " ";
									}
									AWriter.WriteLine(string.Format(" {1}[{0}]={2} {3}", new object[]{aInt, S, KnownType.NETName, KnownType.DelphiName}));
									aInt++;
								}
								while(aInt != idx);
							}
						}
						AWriter.WriteLine("}{$endregion}");
						AWriter.WriteLine("");
						AWriter.WriteLine("{$weakpackageunit on}");
						AWriter.WriteLine("{$importeddata off}");
						AWriter.WriteLine("");
						// The System namespace gets no uses clause.
						if (string.Compare(Namespace.ToUpper(), "SYSTEM") != 0)
						{
							AWriter.WriteLine("uses");
							AWriter.WriteLine(string.Format("  {0};", new object[]{Namespace}));
							AWriter.WriteLine("");
						}
						AInit = false;
						int fInt = 0;
						idx = Self.ListNames.Items.Count - 1;
						aInt = fInt;
						if (idx >= aInt)
						{
							idx++;
							do
							{
								if (Self.ListNames.Items[aInt].Checked)
								{
									S = Self.ListNames.Items[aInt].Text;
									i = S.LastIndexOf('.');
									S = S.Remove(i, S.Length - i);
									if (string.Compare(S, Namespace, true) == 0)
									{
										if (!AInit)
										{
											AWriter.WriteLine("type");
											AInit = true;
										}
										// When more than one assembly contributes to this
										// namespace, each alias line ends with a comment naming
										// its source assembly.
										if (AssemblyIndices.Count > 1)
										{
											// SubItems[1] is read directly, since ReflectAssembly
											// always fills sub-items up to index 2 on every name
											// row it creates.
											S = string.Format("  {0} = {1}; //Assembly: {2}", new object[]{Self.ListNames.Items[aInt].SubItems[1].Text, Self.ListNames.Items[aInt].Text, ((Assembly) Self.ListAssemblies.Items[((int) Self.ListNames.Items[aInt].Tag)].Tag).GetName().Name});
										}
										else
										{
											S = string.Format("  {0} = {1};", new object[]{Self.ListNames.Items[aInt].SubItems[1].Text, Self.ListNames.Items[aInt].Text});
										}
										AWriter.WriteLine(S);
									}
								}
								aInt++;
							}
							while(aInt != idx);
						}
						// Extra types from the options are added only to the System unit, after
						// the aliases; a type keyword is written first if no alias opened the
						// section.
						if (string.Compare(Namespace.ToUpper(), "SYSTEM") == 0)
						{
							if (Self.Options.SystemExtraTypes.Count > 0)
							{
								if (!AInit)
								{
									AWriter.WriteLine("type");
								}
								AWriter.WriteLine("  { Extra Types }");
							}
							int gInt = 0;
							idx = Self.Options.SystemExtraTypes.Count - 1;
							aInt = gInt;
							if (idx >= aInt)
							{
								idx++;
								do
								{
									Options.TSystemExtraType ExtraType = (Options.TSystemExtraType) Self.Options.SystemExtraTypes[aInt];
									S = string.Format("  {0} = {1};", new object[]{ExtraType.DelphiName, ExtraType.Definition});
									AWriter.WriteLine(S);
									aInt++;
								}
								while(aInt != idx);
							}
						}
						AWriter.WriteLine("");
						AWriter.WriteLine("implementation");
						AWriter.WriteLine("");
						AWriter.WriteLine("end.");
					}
					finally
					{
						AWriter.Close();
					}
			}
			finally
			{
				BFS.Close();
			}
		}
		
		/// <summary>
		/// Writes each assembly location on its own line, followed by one indented comment line for
		/// each namespace recorded for it; the line order follows the hashtable's own key order.
		/// </summary>
		private static void WriteAssembliesList(ref PrefixingAux e, string ListPath)
		{
			int aInt, idx;
			StreamWriter AWriter;
			FileStream BFS;
			BFS = new System.IO.FileStream(ListPath, FileMode.Create, FileAccess.Write);
			try
			{
				AWriter = new System.IO.StreamWriter(BFS);
				try
				{
					string[] NamespaceNames;
					foreach (string AssemblyLocation in e.CumulativeAssemblies.Keys)
					{
						// Splitting the comma-joined value undoes the joining done in WriteUnit.
						NamespaceNames = (e.CumulativeAssemblies[AssemblyLocation] as string).Split(',');
						AWriter.WriteLine(AssemblyLocation);
						int cInt = 0;
						idx = (NamespaceNames != null?NamespaceNames.Length:0) - 1;
						aInt = cInt;
						if (idx >= aInt)
						{
							idx++;
							do
							{
								AWriter.WriteLine(string.Format("  //{0}", new object[]{NamespaceNames[aInt]}));
								aInt++;
							}
							while(aInt != idx);
						}
					}
				}
				finally
				{
					AWriter.Close();
				}
			}
			finally
			{
				BFS.Close();
			}
		}
		
		/// <summary>
		/// Adds the types of one namespace to the type list. Checked rows add their Delphi alias
		/// with the flag true; every row, checked or not, adds its short .NET name with the flag
		/// false, as do the public interfaces collected in INames. For System, the extra types'
		/// Delphi names are added too.
		/// </summary>
		private static void WriteTypeListNamespace(ref TypeListAux e, [In] TFormMain Self, string Namespace)
		{
			int aInt = 0;
			int idx, i;
			string S;
			idx = Self.ListNames.Items.Count - 1;
			i = aInt;
			if (idx >= i)
			{
				idx++;
				do
				{
					S = Self.ListNames.Items[i].Text;
					// aInt is reused here to hold the last dot position, which both strips the
					// namespace and then extracts the short name below.
					aInt = S.LastIndexOf('.');
					S = S.Remove(aInt, S.Length - aInt);
					if (string.Compare(S, Namespace, true) == 0)
					{
						if (Self.ListNames.Items[i].Checked)
						{
							e.TypeList.AddType(Self.ListNames.Items[i].SubItems[1].Text, Namespace, true);
						}
						S = Self.ListNames.Items[i].Text;
						e.TypeList.AddType(S.Substring(aInt+1, S.Length - aInt - 1), Namespace, false);
					}
					i++;
				}
				while(i != idx);
			}
			// Interfaces are compared against the namespace in the same way, by the part of the
			// name before the last dot, ignoring case.
			foreach (string InterfaceName in Self.INames.Values)
			{
				S = InterfaceName;
				aInt = S.LastIndexOf('.');
				S = S.Remove(aInt, S.Length - aInt);
				if (string.Compare(S, Namespace, true) == 0)
				{
					S = InterfaceName;
					e.TypeList.AddType(S.Substring(aInt + 1, S.Length - aInt - 1), Namespace, false);
				}
			}
			// The upper-cased comparison makes this match System however it is cased, as in
			// WriteUnit.
			if (string.Compare(Namespace.ToUpper(), "SYSTEM") == 0)
			{
				int iInt = 0;
				idx = Self.Options.SystemExtraTypes.Count - 1;
				i = iInt;
				if (idx >= i)
				{
					idx++;
					do
					{
						Options.TSystemExtraType ExtraType = (Options.TSystemExtraType) Self.Options.SystemExtraTypes[i];
						e.TypeList.AddType(ExtraType.DelphiName, Namespace, false);
						i++;
					}
					while(i != idx);
				}
			}
		}
		
	}
	
}

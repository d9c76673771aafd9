/*
 * Lists the files and folders found under an opened Borland project or directory, each with a
 * check box, and deletes the checked entries when the user confirms. A path from the command line,
 * a drag-drop or a menu goes through TryOpen or the menu handlers into OpenProject or
 * OpenDirectory. These walk the tree with the Add* helpers: folders the options know are listed
 * whole as a "folder\*.*" entry, other folders are walked into, and entries that match the filters
 * are listed. PathTable and ListFile must stay in step, since the table is what keeps each path
 * listed only once. Options and window size are loaded in the constructor and stored again in
 * Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Borland.Delphi;
using TD.SandBar;
using Confirm;

namespace Main{
	public class TFormMain : System.Windows.Forms.Form{
	/// <summary>
	/// Builds the controls: ListFile is a check-box list that accepts drops, and the File menu
	/// refreshes the Reset and Clear states each time it opens.
	/// </summary>
	private void InitializeComponent()
	{
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TFormMain));
		this.BorderExtender = new Visibles.TBorderExtender();
		this.Panel = new System.Windows.Forms.Panel();
		this.ListFile = new System.Windows.Forms.ListView();
		this.TextFilters = new System.Windows.Forms.TextBox();
		this.leftSandBarDock = new TD.SandBar.ToolBarContainer();
		this.SandBarManager = new TD.SandBar.SandBarManager();
		this.bottomSandBarDock = new TD.SandBar.ToolBarContainer();
		this.rightSandBarDock = new TD.SandBar.ToolBarContainer();
		this.topSandBarDock = new TD.SandBar.ToolBarContainer();
		this.MenuBar = new TD.SandBar.MenuBar();
		this.ItemFile = new TD.SandBar.MenuBarItem();
		this.ItemOpenProject = new TD.SandBar.MenuButtonItem();
		this.ItemOpenDirectory = new TD.SandBar.MenuButtonItem();
		this.ItemReset = new TD.SandBar.MenuButtonItem();
		this.ItemClear = new TD.SandBar.MenuButtonItem();
		this.ItemExit = new TD.SandBar.MenuButtonItem();
		this.ItemMore = new TD.SandBar.MenuBarItem();
		this.ItemLoadOptions = new TD.SandBar.MenuButtonItem();
		this.ItemAbout = new TD.SandBar.MenuButtonItem();
		this.StatusBar = new System.Windows.Forms.StatusBar();
		this.StatusBarPanelAppData = new System.Windows.Forms.StatusBarPanel();
		this.StatusBarPanelFilters = new System.Windows.Forms.StatusBarPanel();
		this.CheckAppDataClear = new System.Windows.Forms.CheckBox();
		this.DialogOpenFile = new System.Windows.Forms.OpenFileDialog();
		this.ExceptionHandler = new Invisibles.TExceptionHandler();
		this.Panel.SuspendLayout();
		this.topSandBarDock.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.StatusBarPanelAppData)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.StatusBarPanelFilters)).BeginInit();
		this.SuspendLayout();
		// 
		// BorderExtender
		// 
		this.BorderExtender.SetBorder3DStyle(this.Panel, Border3DStyle.SunkenOuter);
		// 
		// Panel
		// 
		this.Panel.Controls.Add(this.ListFile);
		this.Panel.Dock = System.Windows.Forms.DockStyle.Fill;
		this.Panel.Location = new System.Drawing.Point(0, 24);
		this.Panel.Name = "Panel";
		this.Panel.Size = new System.Drawing.Size(488, 287);
		this.Panel.TabIndex = 6;
		// 
		// ListFile
		// 
		this.ListFile.AllowDrop = true;
		this.ListFile.BackColor = System.Drawing.SystemColors.Control;
		this.BorderExtender.SetBorder3DStyle(this.ListFile, Border3DStyle.Adjust);
		this.ListFile.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.ListFile.CheckBoxes = true;
		this.ListFile.Dock = System.Windows.Forms.DockStyle.Fill;
		this.ListFile.Location = new System.Drawing.Point(0, 0);
		this.ListFile.Name = "ListFile";
		this.ListFile.Size = new System.Drawing.Size(488, 287);
		this.ListFile.TabIndex = 0;
		this.ListFile.View = System.Windows.Forms.View.List;
		this.ListFile.DragDrop += new System.Windows.Forms.DragEventHandler(this.ListFile_DragDrop);
		this.ListFile.DragEnter += new System.Windows.Forms.DragEventHandler(this.ListFile_DragEnter);
		// 
		// TextFilters
		// 
		this.TextFilters.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.TextFilters.AutoSize = false;
		this.BorderExtender.SetBorder3DStyle(this.TextFilters, Border3DStyle.Adjust);
		this.TextFilters.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.TextFilters.Location = new System.Drawing.Point(136, 314);
		this.TextFilters.Name = "TextFilters";
		this.TextFilters.Size = new System.Drawing.Size(332, 18);
		this.TextFilters.TabIndex = 12;
		this.TextFilters.Text = "";
		// 
		// leftSandBarDock
		// 
		this.BorderExtender.SetBorder3DStyle(this.leftSandBarDock, Border3DStyle.Adjust);
		this.leftSandBarDock.Dock = System.Windows.Forms.DockStyle.Left;
		this.leftSandBarDock.Location = new System.Drawing.Point(0, 24);
		this.leftSandBarDock.Manager = this.SandBarManager;
		this.leftSandBarDock.Name = "leftSandBarDock";
		this.leftSandBarDock.Size = new System.Drawing.Size(0, 287);
		this.leftSandBarDock.TabIndex = 13;
		// 
		// SandBarManager
		// 
		this.SandBarManager.BottomContainer = this.bottomSandBarDock;
		this.SandBarManager.LeftContainer = this.leftSandBarDock;
		this.SandBarManager.OwnerForm = this;
		this.SandBarManager.Renderer = new TD.SandBar.Office2002Renderer();
		this.SandBarManager.RightContainer = this.rightSandBarDock;
		this.SandBarManager.TopContainer = this.topSandBarDock;
		// 
		// bottomSandBarDock
		// 
		this.BorderExtender.SetBorder3DStyle(this.bottomSandBarDock, Border3DStyle.Adjust);
		this.bottomSandBarDock.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.bottomSandBarDock.Location = new System.Drawing.Point(0, 311);
		this.bottomSandBarDock.Manager = this.SandBarManager;
		this.bottomSandBarDock.Name = "bottomSandBarDock";
		this.bottomSandBarDock.Size = new System.Drawing.Size(488, 0);
		this.bottomSandBarDock.TabIndex = 15;
		// 
		// rightSandBarDock
		// 
		this.BorderExtender.SetBorder3DStyle(this.rightSandBarDock, Border3DStyle.Adjust);
		this.rightSandBarDock.Dock = System.Windows.Forms.DockStyle.Right;
		this.rightSandBarDock.Location = new System.Drawing.Point(488, 24);
		this.rightSandBarDock.Manager = this.SandBarManager;
		this.rightSandBarDock.Name = "rightSandBarDock";
		this.rightSandBarDock.Size = new System.Drawing.Size(0, 287);
		this.rightSandBarDock.TabIndex = 14;
		// 
		// topSandBarDock
		// 
		this.BorderExtender.SetBorder3DStyle(this.topSandBarDock, Border3DStyle.Adjust);
		this.topSandBarDock.Controls.Add(this.MenuBar);
		this.topSandBarDock.Dock = System.Windows.Forms.DockStyle.Top;
		this.topSandBarDock.Location = new System.Drawing.Point(0, 0);
		this.topSandBarDock.Manager = this.SandBarManager;
		this.topSandBarDock.Name = "topSandBarDock";
		this.topSandBarDock.Size = new System.Drawing.Size(488, 24);
		this.topSandBarDock.TabIndex = 16;
		// 
		// MenuBar
		// 
		this.BorderExtender.SetBorder3DStyle(this.MenuBar, Border3DStyle.Adjust);
		this.MenuBar.Buttons.AddRange(new TD.SandBar.ToolbarItemBase[] {
																		   this.ItemFile,
																		   this.ItemMore});
		this.MenuBar.Guid = new System.Guid("af8dd691-d17b-4f58-9715-c0edd8143ba0");
		this.MenuBar.Location = new System.Drawing.Point(2, 0);
		this.MenuBar.Movable = false;
		this.MenuBar.Name = "MenuBar";
		this.MenuBar.Size = new System.Drawing.Size(486, 24);
		this.MenuBar.TabIndex = 0;
		// 
		// ItemFile
		// 
		this.ItemFile.MenuItems.AddRange(new TD.SandBar.MenuButtonItem[] {
																			 this.ItemOpenProject,
																			 this.ItemOpenDirectory,
																			 this.ItemReset,
																			 this.ItemClear,
																			 this.ItemExit});
		this.ItemFile.Text = "&File";
		this.ItemFile.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.ItemFile_BeforePopup);
		// 
		// ItemOpenProject
		// 
		this.ItemOpenProject.Image = ((System.Drawing.Image)(resources.GetObject("ItemOpenProject.Image")));
		this.ItemOpenProject.Text = "&Open BDS Project...";
		this.ItemOpenProject.Activate += new System.EventHandler(this.ItemOpenProject_Activate);
		// 
		// ItemOpenDirectory
		// 
		this.ItemOpenDirectory.Image = ((System.Drawing.Image)(resources.GetObject("ItemOpenDirectory.Image")));
		this.ItemOpenDirectory.Text = "Open &Directory...";
		this.ItemOpenDirectory.Activate += new System.EventHandler(this.ItemOpenDirectory_Activate);
		// 
		// ItemReset
		// 
		this.ItemReset.Image = ((System.Drawing.Image)(resources.GetObject("ItemReset.Image")));
		this.ItemReset.Text = "&Reset List";
		this.ItemReset.Activate += new System.EventHandler(this.ItemReset_Activate);
		// 
		// ItemClear
		// 
		this.ItemClear.BeginGroup = true;
		this.ItemClear.Image = ((System.Drawing.Image)(resources.GetObject("ItemClear.Image")));
		this.ItemClear.Text = "&Clear...";
		this.ItemClear.Activate += new System.EventHandler(this.ItemClear_Activate);
		// 
		// ItemExit
		// 
		this.ItemExit.BeginGroup = true;
		this.ItemExit.Image = ((System.Drawing.Image)(resources.GetObject("ItemExit.Image")));
		this.ItemExit.Text = "&Exit";
		this.ItemExit.Activate += new System.EventHandler(this.ItemExit_Activate);
		// 
		// ItemMore
		// 
		this.ItemMore.MenuItems.AddRange(new TD.SandBar.MenuButtonItem[] {
																			 this.ItemLoadOptions,
																			 this.ItemAbout});
		this.ItemMore.Text = "&More";
		// 
		// ItemLoadOptions
		// 
		this.ItemLoadOptions.Image = ((System.Drawing.Image)(resources.GetObject("ItemLoadOptions.Image")));
		this.ItemLoadOptions.Text = "&Reload Options";
		this.ItemLoadOptions.Activate += new System.EventHandler(this.ItemLoadOptions_Activate);
		// 
		// ItemAbout
		// 
		this.ItemAbout.BeginGroup = true;
		this.ItemAbout.Image = ((System.Drawing.Image)(resources.GetObject("ItemAbout.Image")));
		this.ItemAbout.Text = "&About...";
		this.ItemAbout.Activate += new System.EventHandler(this.ItemAbout_Activate);
		// 
		// StatusBar
		// 
		this.BorderExtender.SetBorder3DStyle(this.StatusBar, Border3DStyle.Adjust);
		this.StatusBar.Location = new System.Drawing.Point(0, 311);
		this.StatusBar.Name = "StatusBar";
		this.StatusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																					 this.StatusBarPanelAppData,
																					 this.StatusBarPanelFilters});
		this.StatusBar.ShowPanels = true;
		this.StatusBar.Size = new System.Drawing.Size(488, 22);
		this.StatusBar.TabIndex = 17;
		this.StatusBar.Text = "Filters";
		// 
		// StatusBarPanelAppData
		// 
		this.StatusBarPanelAppData.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
		this.StatusBarPanelAppData.Text = "AppData Clear";
		// 
		// StatusBarPanelFilters
		// 
		this.StatusBarPanelFilters.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
		this.StatusBarPanelFilters.Text = "Filters";
		// 
		// CheckAppDataClear
		// 
		this.CheckAppDataClear.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
		this.BorderExtender.SetBorder3DStyle(this.CheckAppDataClear, Border3DStyle.Adjust);
		this.CheckAppDataClear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.CheckAppDataClear.Location = new System.Drawing.Point(76, 318);
		this.CheckAppDataClear.Name = "CheckAppDataClear";
		this.CheckAppDataClear.Size = new System.Drawing.Size(12, 12);
		this.CheckAppDataClear.TabIndex = 18;
		this.CheckAppDataClear.Click += new System.EventHandler(this.CheckAppDataClear_Click);
		// 
		// DialogOpenFile
		// 
		this.DialogOpenFile.AddExtension = false;
		// 
		// ExceptionHandler
		// 
		this.ExceptionHandler.ExitOnError = false;
		this.ExceptionHandler.SimpleMessageBox = false;
		// 
		// TFormMain
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(488, 333);
		this.Controls.Add(this.CheckAppDataClear);
		this.Controls.Add(this.TextFilters);
		this.Controls.Add(this.Panel);
		this.Controls.Add(this.leftSandBarDock);
		this.Controls.Add(this.rightSandBarDock);
		this.Controls.Add(this.bottomSandBarDock);
		this.Controls.Add(this.topSandBarDock);
		this.Controls.Add(this.StatusBar);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.Name = "TFormMain";
		this.Panel.ResumeLayout(false);
		this.topSandBarDock.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.StatusBarPanelAppData)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.StatusBarPanelFilters)).EndInit();
		this.ResumeLayout(false);
	}
	private System.ComponentModel.Container Components;
	private System.Windows.Forms.ListView ListFile;
	private Visibles.TBorderExtender BorderExtender;
	private System.Windows.Forms.OpenFileDialog DialogOpenFile;
	private Invisibles.TExceptionHandler ExceptionHandler;
	private System.Windows.Forms.Panel Panel;
	private System.Windows.Forms.TextBox TextFilters;
	private TD.SandBar.SandBarManager SandBarManager;
	private TD.SandBar.ToolBarContainer leftSandBarDock;
	private TD.SandBar.ToolBarContainer rightSandBarDock;
	private TD.SandBar.ToolBarContainer bottomSandBarDock;
	private TD.SandBar.ToolBarContainer topSandBarDock;
	private TD.SandBar.MenuBar MenuBar;
	private TD.SandBar.MenuBarItem ItemFile;
	private TD.SandBar.MenuBarItem ItemMore;
	private TD.SandBar.MenuButtonItem ItemOpenProject;
	private TD.SandBar.MenuButtonItem ItemOpenDirectory;
	private TD.SandBar.MenuButtonItem ItemReset;
	private TD.SandBar.MenuButtonItem ItemClear;
	private TD.SandBar.MenuButtonItem ItemExit;
	private System.Windows.Forms.StatusBar StatusBar;
	private TD.SandBar.MenuButtonItem ItemLoadOptions;
	private TD.SandBar.MenuButtonItem ItemAbout;
	private System.Windows.Forms.StatusBarPanel StatusBarPanelAppData;
	private System.Windows.Forms.StatusBarPanel StatusBarPanelFilters;
	private System.Windows.Forms.CheckBox CheckAppDataClear;
	/// <summary>
	/// Created in the constructor rather than in InitializeComponent, and freed in Dispose.
	/// </summary>
	private System.Windows.Forms.FolderBrowserDialog DialogFolder;
	private Confirm.TFormConfirm FormConfirm;
	private Options.TOptions Options;
	private Options.TApplicationSts ApplicationSts;
	/// <summary>
	/// Keys are the upper-cased texts of ListFile items and values are null, so the same path in
	/// another letter case is not listed twice; every add and remove on ListFile is paired with one
	/// here.
	/// </summary>
	private Hashtable PathTable;
	/// <summary>
	/// Options must be loaded before TryOpen runs, because listing reads their filters and known
	/// folders.
	/// </summary>
	public TFormMain() {
		this.InitializeComponent();
		this.Text = Application.ProductName;
		this.DockPadding.All=0;
		this.TextFilters.BackColor = this.BorderExtender.TweakColor(this.TextFilters.BackColor, -20);
		this.ListFile.BackColor = this.BorderExtender.TweakColor(this.ListFile.BackColor, 10);
		this.DialogFolder = new System.Windows.Forms.FolderBrowserDialog();
		this.DialogFolder.SelectedPath = System.Environment.CurrentDirectory; 
		this.DialogOpenFile.InitialDirectory = System.Environment.CurrentDirectory; 
		this.FormConfirm = new Confirm.TFormConfirm();
		this.PathTable = new Hashtable();
		this.ApplicationSts = global::Options.TApplicationSts.Load(global::Options.TApplicationSts.ClassRef.Instance); 
		this.Options = global::Options.TOptions.Load(global::Options.TOptions.ClassRef.Instance); 
		// The AppData check box is usable only when the options allow AppData folders to be
		// listed.
		this.CheckAppDataClear.Enabled = this.Options.AppDataClear;
		this.TextFilters.Text = this.Options.Filters;
		String[] CmdArgs = System.Environment.GetCommandLineArgs();
		// Argument 0 is the program itself, so "prog C:\Src\App.bdsproj /a" opens the project,
		// clears it, and closes the window at the first idle; a path without "/a" is only opened.
		if ((CmdArgs != null?CmdArgs.Length:0)>2 && CmdArgs[2].CompareTo("/a") == 0 ){
			TryOpen(CmdArgs[1], true);
			Application.Idle += new System.EventHandler(this.IdleHandler);;
		}
		else if((CmdArgs != null?CmdArgs.Length:0)>1)
			TryOpen(CmdArgs[1], false);
	}
	/// <summary>
	/// The kept window size is set once the form has scaled itself to its font, so that it stays as kept.
	/// </summary>
	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		this.Size = this.ApplicationSts.MainFormSize;
	}
	private void ItemOpenProject_Activate(object sender, System.EventArgs e)
	{
		DialogOpenFile.Title = "Open Project";
		DialogOpenFile.Filter = "BDS Project File (*.bdsproj)|*.bdsproj|Any File (*.*)|*.*";
		if(DialogOpenFile.ShowDialog()==DialogResult.OK)
			OpenProject(DialogOpenFile.FileName);
	}
	private void ItemOpenDirectory_Activate(object sender, System.EventArgs e)
	{	
		if (DialogFolder.ShowDialog() == DialogResult.OK){
			OpenDirectory(DialogFolder.SelectedPath);
		}
	}
	private void ItemExit_Activate(object sender, System.EventArgs e)
	{
		this.Close();
	}
	private void ItemClear_Activate(object sender, System.EventArgs e)
	{
		if(this.FormConfirm.ShowDialog()==DialogResult.OK)
			DoClear();
	}
	private void ItemFile_BeforePopup(object sender, TD.SandBar.MenuPopupEventArgs e)
	{
		// Reset and Clear are offered only while the list has entries.
		this.ItemReset.Enabled = this.ListFile.Items.Count>0;
		this.ItemClear.Enabled = this.ItemReset.Enabled;
	}
	private void ItemReset_Activate(object sender, System.EventArgs e)
	{
		// List and table are cleared together so that the same paths can be added again
		// afterwards.
		this.ListFile.Items.Clear();
		this.PathTable.Clear();
	}
	private void ItemAbout_Activate(object sender, System.EventArgs e)
	{
		About.TFormAbout TmpForm = new About.TFormAbout();
		TmpForm.ShowDialog();
		TObjectHelper.Free(TmpForm);
	}	
	private void ItemLoadOptions_Activate(object sender, System.EventArgs e)
	{
		// The filter text box is overwritten from the reloaded options, so edits not yet used by
		// an open are lost.
		this.Options = global::Options.TOptions.Load(global::Options.TOptions.ClassRef.Instance); 
		this.CheckAppDataClear.Enabled = this.Options.AppDataClear;
		this.TextFilters.Text = this.Options.Filters;
	}
	/// <summary>
	/// Only marked AppData entries (Tag set) follow the box; opens call this with null arguments
	/// after unchecking the box, so marked entries already listed are unchecked as well.
	/// </summary>
	private void CheckAppDataClear_Click(object sender, System.EventArgs e){
		foreach(System.Windows.Forms.ListViewItem Item in this.ListFile.Items){
			if (Item.Tag!=null)
				Item.Checked = this.CheckAppDataClear.Checked;
		}
	}
	private void ListFile_DragDrop(object sender, System.Windows.Forms.DragEventArgs e){
		try{
			// Only the first dropped path is opened; an error during the drop is reported as any
			// other error of the program.
			string[] FilePath = (string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop);
			// DragEnter accepts any data, so GetData may return null here when no file list was
			// dropped.
			if((FilePath!=null?FilePath.Length:0) > 0)
				TryOpen(FilePath[0], false);
		}catch(Exception E){ System.Windows.Forms.Application.OnThreadException(E); }
	}
	private void ListFile_DragEnter(object sender, System.Windows.Forms.DragEventArgs e){
		e.Effect = System.Windows.Forms.DragDropEffects.Copy;
	}
	protected override void Dispose( bool Disposing ){
		
		// Filter text and window size are stored only on an explicit dispose, so they survive
		// until the next start.
		if( Disposing ){
			this.Options.Filters = this.TextFilters.Text;
			this.Options.Store();
			this.ApplicationSts.MainFormSize = this.Size;
			this.ApplicationSts.Store();
			TObjectHelper.Free(this.FormConfirm);
			TObjectHelper.Free(this.DialogFolder);
			if(Components != null)
				Components.Dispose();
		}
		base.Dispose(Disposing);
	}
	/// <summary>
	/// Hooked only in "/a" mode; the first idle after the clear ends the program.
	/// </summary>
	private void IdleHandler(Object Sender, System.EventArgs e){
		this.Close();
	}
	/// <summary>
	/// Tried in order: an existing .bdsproj file, an existing folder, then the folder holding the
	/// path, so "C:\Src\Unit1.pas" opens C:\Src; if nothing matches, nothing is opened, but
	/// AutoClean still clears whatever is checked.
	/// </summary>
	private void TryOpen(string Path, [DefaultParameterValue(false) ]bool AutoClean){
		if(File.Exists(Path) && System.IO.Path.GetExtension(Path).ToLower() == ".bdsproj"){//.bdsproj Projekt
			OpenProject(Path);
		}else if(Directory.Exists(Path)){//Ordner
			OpenDirectory(Path);
		}else if(Directory.Exists(System.IO.Path.GetDirectoryName(Path))){//Datei im Ordner
			OpenDirectory(System.IO.Path.GetDirectoryName(Path));
		}
		if(AutoClean)
			DoClear();
	}	
	/// <summary>
	/// The text box's filters are stored into the options before listing. The project folder is
	/// listed and walked, then the folder of each project file is listed without being walked.
	/// AppData folders are added marked and unchecked, because the box was just cleared. Entries
	/// that were already listed keep their check state.
	/// </summary>
	private void OpenProject(string ProjectPath)
	{	
		Cursor.Current = Cursors.WaitCursor; 
		ListFile.BeginUpdate();
		try{			
			this.Options.Filters = this.TextFilters.Text;
			this.CheckAppDataClear.Checked = false;
			CheckAppDataClear_Click(null, null);
			this.AddFilesToList(Path.GetDirectoryName(ProjectPath), true);
			this.AddDirectoriesToListFrom(Path.GetDirectoryName(ProjectPath), true);
			this.AddKnownDirectoriesToList(Path.GetDirectoryName(ProjectPath), true);
			string[] ProjectFiles;
			GetProjectFiles(ProjectPath, out ProjectFiles);
			// Each project file's folder gets its own files and known folders; paths already
			// listed are skipped by PathTable.
			foreach(string ProjectFilePath in ProjectFiles){
				this.AddFilesToList(Path.GetDirectoryName(ProjectFilePath), true);
				this.AddKnownDirectoriesToList(Path.GetDirectoryName(ProjectFilePath), true);
			}
			if(this.Options.AppDataClear){
				string[] AppDataPaths;
				GetProjectAppDataPaths(ProjectPath, out AppDataPaths);
				this.AddDirectoriesToList(AppDataPaths, this.CheckAppDataClear.Checked, true);
			}
		}
		finally{
			ListFile.EndUpdate();
		  Cursor.Current = Cursors.Default;  
		}
	}
	private void OpenDirectory(string Path)
	{	
		Cursor.Current = Cursors.WaitCursor; 
		ListFile.BeginUpdate();
		try{			
			this.Options.Filters = this.TextFilters.Text;
			this.CheckAppDataClear.Checked = false;
			CheckAppDataClear_Click(null, null);
			this.AddFilesToList(Path, true);
			this.AddDirectoriesToListFrom(Path, true);
		}
		finally{
			ListFile.EndUpdate();
		  Cursor.Current = Cursors.Default;  
		}
	}
	/// <summary>
	/// Runs backwards so RemoveAt does not shift indices still to be visited. An entry whose
	/// deletion fails is kept, still checked, in both list and table.
	/// </summary>
	private void DoClear()
	{
		Cursor.Current = Cursors.WaitCursor; 
		ListFile.BeginUpdate();
		try{
			for(int ItemIndex = this.ListFile.Items.Count-1; ItemIndex >= 0; ItemIndex--){
				if(this.ListFile.Items[ItemIndex].Checked){
					string FilePath = this.ListFile.Items[ItemIndex].Text;
					if(FilePath.EndsWith(Path.DirectorySeparatorChar + "*.*")){
						try{
							// "C:\P\bin\*.*" has its four-character suffix removed, and "C:\P\bin"
							// is deleted with all its contents.
							Directory.Delete(FilePath.Substring(0,FilePath.Length - (Path.DirectorySeparatorChar + "*.*").Length), true);
							this.PathTable.Remove(this.ListFile.Items[ItemIndex].Text.ToUpper());
							this.ListFile.Items.RemoveAt(ItemIndex);
						}catch(Exception){}
					}else{
						try{
							File.Delete(FilePath);
							this.PathTable.Remove(this.ListFile.Items[ItemIndex].Text.ToUpper());
							this.ListFile.Items.RemoveAt(ItemIndex);
						}catch(Exception){}
					}
				}
			}
		}
		finally{
			ListFile.EndUpdate();
		  Cursor.Current = Cursors.Default;  
		}
	}
	
	/// <summary>
	/// Keeps FileList entries that have a file name and no container id, and prefixes each with the
	/// project folder. Example: five entries of which three are kept give a three-element result; a
	/// missing FileList gives an empty one.
	/// </summary>
	private void GetProjectFiles(string ProjectPath, out string[] ProjectFiles){
		BorlandProjectSettings.TBorlandProject Project = (BorlandProjectSettings.TBorlandProject)Commons.TSettingsObject.LoadFrom(BorlandProjectSettings.TBorlandProject.ClassRef.Instance, ProjectPath);
		// From here on ProjectPath holds the project folder with a trailing separator.
		ProjectPath = System.IO.Path.GetDirectoryName(ProjectPath)+Path.DirectorySeparatorChar;
		string[] FilePaths = new String[(Project.DelphiDotNet.FileList!=null?Project.DelphiDotNet.FileList.Length:0)];
		int FilePathIndex = 0;
		if(Project.DelphiDotNet.FileList!=null)
			foreach(BorlandProjectSettings.TFileInfo FileData in Project.DelphiDotNet.FileList){
				if(!string.IsNullOrEmpty(FileData.FileName) && string.IsNullOrEmpty(FileData.ContainerId))
					FilePaths[FilePathIndex++] = ProjectPath+FileData.FileName;
			}
		string[] NewFilePaths = new String[FilePathIndex < 0 ? 0 : FilePathIndex];
		if(FilePathIndex > 0 && FilePaths != null)
			Array.Copy(FilePaths, NewFilePaths, FilePathIndex<=FilePaths.Length?FilePathIndex:FilePaths.Length);
		ProjectFiles = NewFilePaths;
	}
	/// <summary>
	/// Application.LocalUserAppDataPath and UserAppDataPath end in company\product\version for this
	/// program, so cutting three parts leaves the local and the roaming app-data root. Each root is
	/// searched for a project folder. Index moves on only after a hit, so with just the roaming hit
	/// the result has one element.
	/// </summary>
	private void GetProjectAppDataPaths(string ProjectPath, out string[] DataPaths){
		int Index;
		String ProjectName = Path.GetFileNameWithoutExtension(ProjectPath);
		String[] Paths = new String[2];
		Paths[Index=0] = CutPathTail(System.Windows.Forms.Application.LocalUserAppDataPath, 3);
		Paths[Index] = FindSubDirectory(Paths[Index], ProjectName);
		if(Paths[Index]!="")Index++;
		Paths[Index] = CutPathTail(System.Windows.Forms.Application.UserAppDataPath, 3);
		Paths[Index] = FindSubDirectory(Paths[Index], ProjectName);
		if(Paths[Index]!="")Index++;
		string[] NewPaths = new String[Index < 0 ? 0 : Index];
		if(Index > 0 && Paths != null)
			Array.Copy(Paths, NewPaths, Index<=Paths.Length?Index:Paths.Length);
		DataPaths = NewPaths;
	}
	/// <summary>
	/// A known folder is listed as one entry and not entered; any other folder has its matching
	/// entries listed and is walked in turn.
	/// </summary>
	private void AddDirectoriesToListFrom(string Path, bool IsChecked){
		string[] Directories = System.IO.Directory.GetDirectories(Path);
		foreach(string SubDirectory in Directories){
			if(this.Options.IsKnownDirectory(SubDirectory)){
				this.AddDirectoryToList(SubDirectory, IsChecked, false);
			}else{
				this.AddFilesToList(SubDirectory, IsChecked);
				this.AddDirectoriesToListFrom(SubDirectory, IsChecked);
			}
		}
	}
	/// <summary>
	/// An empty or null path lists nothing. Directory.GetFileSystemEntries returns both files and
	/// folders that match a pattern, and an entry matching two filters is listed once thanks to
	/// PathTable.
	/// </summary>
	private void AddFilesToList(string Path, bool IsChecked){
		if(!string.IsNullOrEmpty(Path)){
			string[] FileNames;
			if((this.Options.FilterArray!=null?this.Options.FilterArray.Length:0) > 0){
				foreach(string Filter in this.Options.FilterArray){
					FileNames = System.IO.Directory.GetFileSystemEntries(Path, Filter);
					foreach(string FilePath in FileNames){
						this.AddFileToList(FilePath, IsChecked, false);
					}
				}
			}else{
				FileNames = System.IO.Directory.GetFileSystemEntries(Path);
				foreach(string FilePath in FileNames){
					this.AddFileToList(FilePath, IsChecked, false);
				}
			}
		}
	}
	/// <summary>
	/// An entry already present is left as it is, check state included. Tag 1 marks AppData entries
	/// for CheckAppDataClear_Click.
	/// </summary>
	private void AddFileToList(string Path, bool IsChecked, bool IsMarked){
		if(!this.PathTable.ContainsKey(Path.ToUpper())){
			this.PathTable.Add(Path.ToUpper(), null);
			System.Windows.Forms.ListViewItem NewItem = this.ListFile.Items.Add(Path);
			NewItem.Checked = IsChecked;
			if(IsMarked) NewItem.Tag = (byte)1;
		}
	}
	/// <summary>
	/// A folder is listed as "folder\*.*", the form DoClear recognises; a folder that does not
	/// exist is ignored.
	/// </summary>
	private void AddDirectoryToList(string Path, bool IsChecked, bool IsMarked){
		if(System.IO.Directory.Exists(Path)){
			this.AddFileToList((Path+System.IO.Path.DirectorySeparatorChar) + "*.*", IsChecked, IsMarked);
		}
	}
	private void AddDirectoriesToList(string[] Paths, bool IsChecked, bool IsMarked){
		for(int PathsIndex=0; PathsIndex < (Paths!=null ? Paths.Length : 0); PathsIndex++){
			AddDirectoryToList(Paths[PathsIndex], IsChecked, IsMarked);
		}
	}
	private void AddKnownDirectoriesToList(string Path, bool IsChecked){
		if(this.Options.KnownDirectoryArray!=null)
			foreach(string KnownDirectory in this.Options.KnownDirectoryArray){
				// Known folder names are joined to Path, and only those that exist end up listed.
				this.AddDirectoryToList(Path + System.IO.Path.DirectorySeparatorChar + KnownDirectory, IsChecked, false);
			}
	}
	/// <summary>
	/// The loop runs TailN times, each pass dropping the last separator and what follows, so
	/// "C:\U\AppData\Roaming\Co\Prod\1.0" with 3 gives "C:\U\AppData\Roaming". With fewer
	/// separators than TailN, LastIndexOf returns -1 and Substring throws.
	/// </summary>
	private static String CutPathTail(String S, int TailN) {
		for(int TailIndex=1, Index=TailN - TailIndex + 1; Index > 0; Index = Index - 1){
			S = S.Substring(0, S.LastIndexOf(Path.DirectorySeparatorChar));
		}
		return S;
	}
	/// <summary>
	/// Looks one level below each child of Path for a folder whose name starts with Target, first
	/// by search pattern, then with spaces removed from the names. The first hit in enumeration
	/// order wins, and "" means none was found.
	/// </summary>
	private static String FindSubDirectory(String Path, String Target) {
		String result = "";
		string[] DirectoriesRoot, DirectoriesSub, DirectoriesSubCleaned;
		int DirectoriesSubIndex;
		DirectoriesRoot = Directory.GetDirectories(Path);
		foreach(string DirectoryRoot in DirectoriesRoot){
			DirectoriesSub = Directory.GetDirectories(DirectoryRoot, Target+"*");
			if((DirectoriesSub!=null?DirectoriesSub.Length:0)>0){
				result = DirectoriesSub[0];
				break;
			}else{//try to cleaned name
				DirectoriesSub = Directory.GetDirectories(DirectoryRoot);
				DirectoriesSubCleaned = new String[(DirectoriesSub!=null?DirectoriesSub.Length:0)];
				for(DirectoriesSubIndex = 0; DirectoriesSubIndex <= (DirectoriesSub!=null?DirectoriesSub.Length:0)-1; DirectoriesSubIndex = DirectoriesSubIndex + 1){
					// Spaces are removed from the whole path, but only the final name is compared
					// below.
					DirectoriesSubCleaned[DirectoriesSubIndex] = DirectoriesSub[DirectoriesSubIndex].Replace(" ", "");
				}
				for(DirectoriesSubIndex = 0; DirectoriesSubIndex <= (DirectoriesSub!=null?DirectoriesSub.Length:0)-1; DirectoriesSubIndex = DirectoriesSubIndex + 1){
					// The sub folder's name without spaces must start with Target: "My Proj" for MyProj.
					if(System.IO.Path.GetFileName(DirectoriesSubCleaned[DirectoriesSubIndex]).StartsWith(Target)){
						result = DirectoriesSub[DirectoriesSubIndex];
						break;
					}
				}
				if(result!="")
					break;
			}
		}
	return result;
	}
	}
}

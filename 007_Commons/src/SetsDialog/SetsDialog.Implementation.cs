/*
 * Keeps named sets of a project's options in a ".bdsproj.sets" file beside the project, and lets
 * the user make, delete and activate them from a small dialog. The constructor reads the project's
 * current options once into CurrentSet, loads the sets file when there are project options and the
 * file exists, and fills the combo with the set names in list order. New and New Debug/Release add
 * sets, and Delete removes one. Each of these saves the file and restores the in-memory list if
 * the save throws. Activate writes a set's values into the project options. Static fields carry
 * the dialog's size and place from one instance to the next. A helper at the end releases a COM
 * object and clears the caller's reference.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Borland.Delphi;
using Borland.Studio.ToolsAPI;
using Visibles;
using Options;
using ProjectOptionsSets;
using Commons.Utils;

namespace SetsDialog
{
	[TUnitName("SetsDialog")]
	public partial class TSetsDialog : Form
	{
		
		private IContainer components;
		private Panel Panel1;
		private Button BtnCancel;
		private ComboBox ComboSetsNames;
		private Button BtnNew;
		private Label LabelSetsName;
		private TBorderExtender BorderExtender;
		private Label LabelProject;
		private Button BtnDelete;
		private Button BtnActivate;
		private TTrimmingLabel LabelProjectPath;
		private Button BtnNewDebugRelease;
		/// <summary>
		/// Shared by every dialog in the process; an empty size means no dialog has been shown yet.
		/// </summary>
		private static Size KeptSize = new Size(0, 0);
		private static Point KeptLocation = new Point(0, 0);
		private static bool KeptSizeScaled = false;
		
		private string FProjectPath;
		
		private IOTAProjectOptions FOTAOptions;
		
		private string FCurrentSetName;
		
		private TSetsDialogMessageEvent FSetsDialogMessage;
		
		private TOptions Options;
		
		private TProjectOptionsSets OptionsSets;
		
		/// <summary>
		/// Options read once at construction; New clones it and Syncronize copies its values.
		/// </summary>
		private TProjectOptionsSet CurrentSet;
		
		public TSetsDialog(string AProjectPath, IOTAProjectOptions AOTAOptions, TSetsDialogMessageEvent ASetsDialogMessage, TOptions AOptions)
		{
			InitializeComponent();
			// The first dialog of the session opens in the middle of the screen, later ones where
			// the last one was left.
			if (KeptSize.IsEmpty)
			{
				KeptSize = this.Size;
				// Centres the first dialog, e.g. a work area 1024 wide and a form 480 wide give x
				// = (1024 - 480) / 2 = 272.
				KeptLocation = new Point((Screen.PrimaryScreen.WorkingArea.Width - KeptSize.Width) / 2, (Screen.PrimaryScreen.WorkingArea.Height - KeptSize.Height) / 2);
			}
			this.Size = KeptSize;
			this.Location = KeptLocation;
			this.Load += new EventHandler(this.TSetsDialog_Load);
			ProjectPath = AProjectPath;
			FOTAOptions = AOTAOptions;
			FSetsDialogMessage = ASetsDialogMessage;
			Options = AOptions;
			CurrentSet = ReadCurrentSet();
			// Without project options (no open project, or only a rename to do) there are no sets
			// to read or make.
			OptionsSets = new TProjectOptionsSets();
			if (FOTAOptions != null && File.Exists(ProjectSetsPath(FProjectPath)))
			{
				OptionsSets = (TProjectOptionsSets)TProjectOptionsSets.LoadFrom(new Commons.TSettingsObject.MetaClass(typeof(TProjectOptionsSets)), ProjectSetsPath(FProjectPath));
			}
			// Disabling the panel locks the combo and the New, Delete and New Debug/Release
			// buttons when there are no project options.
			Panel1.Enabled = FOTAOptions != null;
			// Names go in the same order as OptionsSets.Item, so a combo index is also a set
			// index; Delete and Activate rely on this.
			for (int I = 0, stop = OptionsSets.Item.Count - 1; I <= stop; I++)
			{
				ComboSetsNames.Items.Add(((TProjectOptionsSet)OptionsSets.Item[I]).Name);
			}
			FCurrentSetName = OptionsSets.LastActivated;
			ComboSetsNames.Text = FCurrentSetName;
			EnableBtns();
		}
		
		/// <summary>
		/// BtnDelete and BtnNewDebugRelease sit at the same point, and EnableBtns shows only one of
		/// them. The minimum and maximum heights differ by one pixel, so the user can in effect
		/// resize only the width.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.Panel1 = new Panel();
			this.BtnNewDebugRelease = new Button();
			this.BtnDelete = new Button();
			this.LabelProject = new Label();
			this.LabelSetsName = new Label();
			this.BtnNew = new Button();
			this.ComboSetsNames = new ComboBox();
			this.LabelProjectPath = new TTrimmingLabel(this.components);
			this.BtnCancel = new Button();
			this.BorderExtender = new TBorderExtender();
			this.BtnActivate = new Button();
			this.Panel1.SuspendLayout();
			base.SuspendLayout();
			this.Panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.Panel1.BackColor = SystemColors.Control;
			this.BorderExtender.SetBorder3DStyle(this.Panel1, Border3DStyle.SunkenOuter);
			this.Panel1.Controls.Add(this.BtnDelete);
			this.Panel1.Controls.Add(this.LabelProject);
			this.Panel1.Controls.Add(this.LabelSetsName);
			this.Panel1.Controls.Add(this.BtnNew);
			this.Panel1.Controls.Add(this.ComboSetsNames);
			this.Panel1.Controls.Add(this.LabelProjectPath);
			this.Panel1.Controls.Add(this.BtnNewDebugRelease);
			this.Panel1.DockPadding.All = 1;
			this.Panel1.Location = new Point(0, 0);
			this.Panel1.Name = "Panel1";
			this.Panel1.Size = new Size(472, 65);
			this.Panel1.TabIndex = 0;
			this.BtnNewDebugRelease.BackColor = Color.LightSteelBlue;
			this.BorderExtender.SetBorder3DStyle(this.BtnNewDebugRelease, Border3DStyle.Adjust);
			this.BtnNewDebugRelease.FlatStyle = FlatStyle.Flat;
			this.BtnNewDebugRelease.Location = new Point(311, 36);
			this.BtnNewDebugRelease.Name = "BtnNewDebugRelease";
			this.BtnNewDebugRelease.Size = new Size(118, 22);
			this.BtnNewDebugRelease.TabIndex = 5;
			this.BtnNewDebugRelease.Text = "New Debug/Release";
			this.BtnNewDebugRelease.Visible = false;
			this.BtnNewDebugRelease.Click += new EventHandler(this.BtnNewDebugRelease_Click);
			this.BtnDelete.BackColor = Color.LightSteelBlue;
			this.BorderExtender.SetBorder3DStyle(this.BtnDelete, Border3DStyle.Adjust);
			this.BtnDelete.FlatStyle = FlatStyle.Flat;
			this.BtnDelete.Location = new Point(311, 36);
			this.BtnDelete.Name = "BtnDelete";
			this.BtnDelete.Size = new Size(71, 22);
			this.BtnDelete.TabIndex = 7;
			this.BtnDelete.Text = "&Delete";
			this.BtnDelete.Click += new EventHandler(this.BtnDelete_Click);
			this.LabelProject.BackColor = SystemColors.Control;
			this.BorderExtender.SetBorder3DStyle(this.LabelProject, Border3DStyle.Adjust);
			this.LabelProject.Location = new Point(4, 11);
			this.LabelProject.Name = "LabelProject";
			this.LabelProject.Size = new Size(100, 16);
			this.LabelProject.TabIndex = 0;
			this.LabelProject.Text = "Project Path";
			this.LabelProject.TextAlign = ContentAlignment.MiddleRight;
			this.LabelSetsName.BackColor = SystemColors.Control;
			this.BorderExtender.SetBorder3DStyle(this.LabelSetsName, Border3DStyle.Adjust);
			this.LabelSetsName.Location = new Point(4, 38);
			this.LabelSetsName.Name = "LabelSetsName";
			this.LabelSetsName.Size = new Size(100, 16);
			this.LabelSetsName.TabIndex = 2;
			this.LabelSetsName.Text = "Settings Set Name";
			this.LabelSetsName.TextAlign = ContentAlignment.MiddleRight;
			this.BtnNew.BackColor = Color.LightSteelBlue;
			this.BorderExtender.SetBorder3DStyle(this.BtnNew, Border3DStyle.Adjust);
			this.BtnNew.FlatStyle = FlatStyle.Flat;
			this.BtnNew.Location = new Point(236, 36);
			this.BtnNew.Name = "BtnNew";
			this.BtnNew.Size = new Size(71, 22);
			this.BtnNew.TabIndex = 4;
			this.BtnNew.Text = "&New";
			this.BtnNew.Click += new EventHandler(this.BtnNew_Click);
			this.BorderExtender.SetBorder3DStyle(this.ComboSetsNames, Border3DStyle.Adjust);
			this.ComboSetsNames.Location = new Point(112, 36);
			this.ComboSetsNames.Name = "ComboSetsNames";
			this.ComboSetsNames.Size = new Size(121, 21);
			this.ComboSetsNames.TabIndex = 3;
			this.ComboSetsNames.TextChanged += new EventHandler(this.ComboSetsNames_TextChanged);
			this.ComboSetsNames.Click += new EventHandler(this.ComboSetsNames_Click);
			this.LabelProjectPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.BorderExtender.SetBorder3DStyle(this.LabelProjectPath, Border3DStyle.Adjust);
			this.LabelProjectPath.BorderStyle = BorderStyle.Fixed3D;
			this.LabelProjectPath.Location = new Point(112, 10);
			this.LabelProjectPath.Name = "LabelProjectPath";
			this.LabelProjectPath.Size = new Size(352, 18);
			this.LabelProjectPath.TabIndex = 1;
			this.LabelProjectPath.TextAlign = ContentAlignment.MiddleLeft;
			this.LabelProjectPath.Trimming = StringTrimming.EllipsisPath;
			this.BtnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.BtnCancel.BackColor = Color.LightSteelBlue;
			this.BorderExtender.SetBorder3DStyle(this.BtnCancel, Border3DStyle.Adjust);
			this.BtnCancel.DialogResult = DialogResult.Cancel;
			this.BtnCancel.FlatStyle = FlatStyle.Flat;
			this.BtnCancel.Location = new Point(378, 72);
			this.BtnCancel.Name = "BtnCancel";
			this.BtnCancel.Size = new Size(86, 23);
			this.BtnCancel.TabIndex = 7;
			this.BtnCancel.Text = "&Cancel";
			this.BtnActivate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.BtnActivate.BackColor = Color.LightSteelBlue;
			this.BorderExtender.SetBorder3DStyle(this.BtnActivate, Border3DStyle.Adjust);
			this.BtnActivate.DialogResult = DialogResult.OK;
			this.BtnActivate.FlatStyle = FlatStyle.Flat;
			this.BtnActivate.Location = new Point(288, 72);
			this.BtnActivate.Name = "BtnActivate";
			this.BtnActivate.Size = new Size(86, 23);
			this.BtnActivate.TabIndex = 6;
			this.BtnActivate.Text = "&Activate";
			this.BtnActivate.Click += new EventHandler(this.BtnActivate_Click);
			this.AcceptButton = this.BtnActivate;
			this.AutoScaleBaseSize = new Size(5, 13);
			this.CancelButton = this.BtnCancel;
			this.ClientSize = new Size(472, 100);
			this.Controls.Add(this.BtnActivate);
			this.Controls.Add(this.BtnCancel);
			this.Controls.Add(this.Panel1);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MaximumSize = new Size(4096, 125);
			this.MinimizeBox = false;
			this.MinimumSize = new Size(480, 124);
			this.Name = "TSetsDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Project Options Sets";
			this.Panel1.ResumeLayout(false);
			base.ResumeLayout(false);
		}
		
		private void BtnNew_Click(Object sender, EventArgs e)
		{
			var Clone = (TProjectOptionsSet)CurrentSet.Clone();
			Clone.Name = ComboSetsNames.Text;
			
			for (int I = 0, stop = OptionsSets.Item.Count - 1; I <= stop; I++)
			{
				// The check ignores case, while EnableBtns matches exactly, so typing "debug"
				// beside "Debug" enables New but gets this message and adds nothing.
				if (string.Compare(((TProjectOptionsSet)OptionsSets.Item[I]).Name, Clone.Name, true) == 0)
				{
					if (FSetsDialogMessage != null)
					{
						FSetsDialogMessage(this, new TSetsDialogMessageEventArgs(string.Format("A Options Set named {0} already exist", Clone.Name)));
					}
					return ;
				}
			}

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// The set is added and saved before the combo gets the name, so a failed save
				// leaves the name out of the list, and the set is taken back out of the sets.
				OptionsSets.Item.Add(Clone);
				try
				{
					OptionsSets.StoreTo(ProjectSetsPath(FProjectPath));
				}
				catch
				{
					OptionsSets.Item.Remove(Clone);
					throw;
				}
				ComboSetsNames.SelectedIndex = ComboSetsNames.Items.Add(Clone.Name);
				EnableBtns();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		
		private void BtnDelete_Click(Object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// A typed name selects nothing in the combo: the set deleted is the one named, as
				// EnableBtns has it.
				ComboSetsNames.SelectedIndex = ComboSetsNames.Items.IndexOf(ComboSetsNames.Text.Trim());
				// Deleting the last activated set clears LastActivated and CurrentSetName, so
				// neither names a set that is gone.
				if (string.Compare(((TProjectOptionsSet)OptionsSets.Item[ComboSetsNames.SelectedIndex]).Name, OptionsSets.LastActivated, true) == 0)
				{
					OptionsSets.LastActivated = "";
					FCurrentSetName = "";
				}
				// Kept so the set can go back at the same index if the save fails.
				object Deleted = OptionsSets.Item[ComboSetsNames.SelectedIndex];
				OptionsSets.Item.RemoveAt(ComboSetsNames.SelectedIndex);
				try
				{
					OptionsSets.StoreTo(ProjectSetsPath(FProjectPath));
				}
				catch
				{
					OptionsSets.Item.Insert(ComboSetsNames.SelectedIndex, Deleted);
					throw;
				}

				// SelectedIndex is read before the combo item is removed; the store to disk
				// happens first, so a failed save leaves the combo and the sets unchanged.
				ComboSetsNames.Items.RemoveAt(ComboSetsNames.SelectedIndex);
				ComboSetsNames.Text = "";
				EnableBtns();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		
		private void TSetsDialog_Load(Object sender, EventArgs e)
		{
			// The form is scaled to its font as it loads; a size kept from a dialog shown before
			// is scaled already, so it is put back.
			if (KeptSizeScaled)
			{
				this.Size = KeptSize;
			}
			// From the second dialog on, Load puts the kept, already scaled size back.
			KeptSizeScaled = true;
		}
		
		private void BtnNewDebugRelease_Click(Object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// Both sets start from the current options; the release set is then changed by the
				// options' release rules. Each is read anew, so the two share no option objects.
				var Debug = ReadCurrentSet();
				Debug.Name = "Debug";
				var Release = ReadCurrentSet();
				Release.Name = "Release";
				Options.ModifyAsRelease(Release);
				OptionsSets.Item.Add(Debug);
				OptionsSets.Item.Add(Release);
				try
				{
					OptionsSets.StoreTo(ProjectSetsPath(FProjectPath));
				}
				catch
				{
					OptionsSets.Item.Remove(Debug);
					OptionsSets.Item.Remove(Release);
					throw;
				}
				// This button shows only when there are no sets, so Debug and Release become the
				// first two names and Debug is selected.
				ComboSetsNames.SelectedIndex = ComboSetsNames.Items.Add(Debug.Name);
				ComboSetsNames.Items.Add(Release.Name);
				EnableBtns();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		
		private void BtnActivate_Click(Object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// The set named in the combo gives its values to the project options; the plug-in
				// saves the project once the dialog has closed with OK.
				var OptionsSet = (TProjectOptionsSet)OptionsSets.Item[ComboSetsNames.Items.IndexOf(ComboSetsNames.Text.Trim())];
				foreach (TProjectOption Option in OptionsSet.Values)
				{
					FOTAOptions.SetOptionValue(Option.Name, Option.Value);
				}
				// Stored so the next dialog preselects this name and Syncronize knows which set to
				// update.
				OptionsSets.LastActivated = OptionsSet.Name;
				FCurrentSetName = OptionsSet.Name;
				OptionsSets.StoreTo(ProjectSetsPath(FProjectPath));
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		
		/// <summary>
		/// Brings the last activated set in step with the project's options as they are saved.
		/// </summary>
		public void Syncronize()
		{
			// Every set whose name matches LastActivated, ignoring case, gets the current values,
			// and the file is saved once per match.
			for (int I = 0, stop = OptionsSets.Item.Count - 1; I <= stop; I++)
			{
				if (string.Compare(((TProjectOptionsSet)OptionsSets.Item[I]).Name, OptionsSets.LastActivated, true) == 0)
				{
					((TProjectOptionsSet)OptionsSets.Item[I]).Values = CurrentSet.Values;
					OptionsSets.StoreTo(ProjectSetsPath(FProjectPath));
				}
			}
		}
		
		/// <summary>
		/// The project was renamed from AOldPath to ProjectPath: its sets file follows it.
		/// </summary>
		public void Rename(string AOldPath)
		{
			// The comparison ignores case, so a rename that changes only letter case moves
			// nothing. The file moves only if it exists under the old name.
			if (string.Compare(ProjectSetsPath(AOldPath), ProjectSetsPath(FProjectPath), true) != 0 && File.Exists(ProjectSetsPath(AOldPath)))
			{
				File.Move(ProjectSetsPath(AOldPath), ProjectSetsPath(FProjectPath));
			}
		}
		
		/// <summary>
		/// The project's options as they are now, without those the options say to ignore; empty
		/// without project options.
		/// </summary>
		private TProjectOptionsSet ReadCurrentSet()
		{
			var Result = new TProjectOptionsSet();
			if (FOTAOptions != null)
			{
				foreach (string Name in FOTAOptions.GetOptionNames())
				{
					// Names are upper-cased before the lookup, so entries in HashedIgnoreOptions
					// must be upper case to match.
					if (!Options.HashedIgnoreOptions.Contains(Name.ToUpper()))
					{
						var Option = new TProjectOption();
						Option.Name = Name;
						Option.Value = FOTAOptions.GetOptionValue(Name);
						Result.Values.Add(Option);
					}
				}
			}
			return Result;
		}
		
		private void ComboSetsNames_TextChanged(Object sender, EventArgs e)
		{
			EnableBtns();
		}
		
		private void ComboSetsNames_Click(Object sender, EventArgs e)
		{
			EnableBtns();
		}
		
		protected override void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				// Saved for the next dialog's constructor.
				KeptSize = this.Size;
				KeptLocation = this.Location;
				CurrentSet.Free();
				OptionsSets.Free();
				if (components != null)
				{
					components.Dispose();}
			}
			base.Dispose(Disposing);
		}
		
		private string ProjectSetsPath(string APath)
		{
			// For example "Proj\App.dpr" gives "Proj\App.bdsproj.sets", because the extension is
			// dropped and the suffix added.
			string Result = Path.GetDirectoryName(APath) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(APath) + ".bdsproj.sets";
			return Result;
		}
		
		private void EnableBtns()
		{
			// When sets exist, Delete shows in the shared spot; otherwise New Debug/Release shows
			// there.
			if (OptionsSets.Item.Count > 0 || ComboSetsNames.Items.Count > 0)
			{
				BtnDelete.Show();
				BtnNewDebugRelease.Hide();
			} else
			{
				BtnDelete.Hide();
				BtnNewDebugRelease.Show();
			}
			// Activate and Delete need the trimmed text to match an item exactly; New needs
			// non-empty text that matches no item. With an empty combo, all three are disabled.
			BtnActivate.Enabled = string.Compare(ComboSetsNames.Text.Trim(), "") != 0 && ComboSetsNames.Items.Contains(ComboSetsNames.Text.Trim());
			BtnDelete.Enabled = BtnActivate.Enabled;
			BtnNew.Enabled = string.Compare(ComboSetsNames.Text.Trim(), "") != 0 && !ComboSetsNames.Items.Contains(ComboSetsNames.Text.Trim());
		}
		
		[Browsable(false)]
		public string ProjectPath
		{
			get {
				return FProjectPath;}
			set {
				// The label trims long paths with an ellipsis in the middle.
				FProjectPath = value;
				LabelProjectPath.Text = value;
			}
		}
		
		[Browsable(false)]
		public IOTAProjectOptions OTAOptions
		{
			get {
				return FOTAOptions;}
		}
		
		[Browsable(false)]
		public string CurrentSetName
		{
			get {
				return FCurrentSetName;}
		}
		
		[Browsable(false)]
		public event TSetsDialogMessageEvent SetsDialogMessage
		{
			// Handlers added here join the one passed to the constructor, and all of them get the
			// duplicate-name message.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				FSetsDialogMessage = System.Delegate.Combine(FSetsDialogMessage, value) as TSetsDialogMessageEvent;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				FSetsDialogMessage = System.Delegate.Remove(FSetsDialogMessage, value) as TSetsDialogMessageEvent;
			}
		}
	}
	
	
	[TUnitName("SetsDialog")]
	public partial class TSetsDialogMessageEventArgs : EventArgs
	{
		
		/// <summary>
		/// Text for the user, such as the duplicate-name message from New.
		/// </summary>
		public string Message;
		
		public TSetsDialogMessageEventArgs(string AMessage)
		{
			Message = AMessage;
		}
	}
}

namespace Commons.Utils
{
	
	[TClassHelper(typeof(Marshal))]
	[ComVisible(false)]
	[CLSCompliant(false)]
	public class TMarshalHelper : TClassHelperBase
	{
		
		[TMethod(36)]
		public static int ReleaseComObject(ref object Ref)
		{
			int Result;
			// A null reference gives 0 without a call; otherwise it returns what
			// Marshal.ReleaseComObject returns and sets the caller's variable to null, so the
			// released object is not used again.
			if (Ref != null)
			{
				Result = Marshal.ReleaseComObject(Ref);
				Ref = null;
			} else
			{
				Result = 0;
			}
			return Result;
		}
	}
}

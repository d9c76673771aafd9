/*
 * Adds a "Uses Reformat" menu to the Borland IDE that rewrites the selected uses clause in the
 * current source buffer, opens a namespace lookup dialog, and shows the unit-prefixing state in
 * tray panels. IDERegister builds the component, and its constructor loads options and type list,
 * creates the menu items and hooks shutdown, idle, file and menu events. Menu handlers turn the
 * option items' check marks into a TPersonality, which AdjustSelection hands to ReformatUses.
 * OTAProjectSync keeps menu enablement and the tray in step with the active project, and the
 * shutdown handler removes the menu and a tray panel again.
 */
#pragma warning disable 1591

namespace IDEPlugin
{

	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Borland.Delphi;
	using Borland.Studio.ToolsAPI;
	using TrayAreaInjector;
	using System.Runtime.InteropServices;
	using Commons.Utils;

	[Borland.Delphi.TUnitNameAttribute("IDEPlugin")]
	public partial class TIDEPlugin : System.ComponentModel.Component
	{
		/// <summary>
		/// Owns ImageList, so disposing the container also disposes the image list.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Holds the 16x16 menu bitmaps: index 0 for Reformat and Reformat Interface, 1 for
		/// Reformat Implementation, 2 for Non Prefix Units Removal.
		/// </summary>
		private System.Windows.Forms.ImageList ImageList;

		/// <summary>
		/// Loads the image strip from the class's resources. The constructor must call this before
		/// adding menu items, because they take their bitmaps from ImageList.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TIDEPlugin));
			this.ImageList = new System.Windows.Forms.ImageList(this.components);
			// 
			// ImageList
			// 
			this.ImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.ImageList.ImageStream = (System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList.ImageStream"));
			this.ImageList.TransparentColor = System.Drawing.Color.Transparent;

		}

		#region Dispose
		protected override void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				// Empties the table of projects seen by OTAProjectSync before the container and
				// its ImageList are disposed.
				HashProjects.Clear();
				if (components != null)
					components.Dispose();
			}

			base.Dispose(Disposing);
		}
		#endregion

		/// <summary>
		/// Replaced together with TypeList by OnMenuExecutedReload. It supplies the unit postfix,
		/// indent, known namespaces, defaults, shortcuts and the tray switch.
		/// </summary>
		private Options.TOptions Options;
		private TypeList.TTypeList TypeList;
		private TIDEPlugin.TShutdownWizard ShutdownWizard;
		private Borland.Studio.ToolsAPI.IOTAService OTAService;
		private Borland.Studio.ToolsAPI.IOTAIdleNotifier IdleNotifier;
		private Borland.Studio.ToolsAPI.IOTAModuleServices ModuleServices;
		private Borland.Studio.ToolsAPI.IOTAMessageService MessageService;
		/// <summary>
		/// The project last passed to OTAProjectSync, or null. The prefix toggle reads its
		/// personality for the tray.
		/// </summary>
		private Borland.Studio.ToolsAPI.IOTAProject Project;
		/// <summary>
		/// Maps each project object seen by OTAProjectSync to its file name. A key here means its
		/// Closed and Renamed handlers are already attached.
		/// </summary>
		private System.Collections.Hashtable HashProjects;
		private TrayAreaInjector.ITrayArea TrayArea;
		/// <summary>
		/// Tray panel indexes. -1 means the panel does not exist yet, and TrayAreaUpdate then adds
		/// it instead of setting its text.
		/// </summary>
		private int TrayAreaPersonalityPanel;
		private int TrayAreaPanel;
		/// <summary>
		/// Set by the first idle event. Until then OTAProjectSync leaves the tray alone.
		/// </summary>
		private bool Idled;

		/// <summary>
		/// The new instance is not stored anywhere here; its constructor attaches it to the IDE's
		/// menus and events.
		/// </summary>
		public static void IDERegister()
		{
			new TIDEPlugin();
		}

		public TIDEPlugin()
		{
			InitializeComponent();
			// TypeList is loaded from the path that the freshly loaded Options supplies, so these
			// two loads must stay in this order.
			Options = global::Options.TOptions.Load(global::Options.TOptions.ClassRef.Instance);
			TypeList = global::TypeList.TTypeList.Load(global::TypeList.TTypeList.ClassRef.Instance, Options.TypeListPath);
			HashProjects = new System.Collections.Hashtable();
			MainMenuService = (Borland.Studio.ToolsAPI.IOTAMainMenuService)Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(Borland.Studio.ToolsAPI.IOTAMainMenuService));
			// The submenu "PUsesItem" is placed after the item named "HTMLTidySubmenuItem", and
			// the items below are added as its children. The shutdown handler removes these same
			// names.
			MenuItemUses = MainMenuService.AddMenuItem("HTMLTidySubmenuItem", Borland.Studio.ToolsAPI.OTAMenuItemLocation.otamlAfter, "PUsesItem", "Uses Reformat");
			MenuItemUses.Category = "Edit";
			MenuItemReload = MainMenuService.AddMenuItem("PUsesItem", Borland.Studio.ToolsAPI.OTAMenuItemLocation.otamlChild, "PUsesReloadOptionsItem", "Reload &Options");
			MenuItemReload.Category = "Edit";
			MenuItemRemoveNonTOption = MainMenuService.AddMenuItem("PUsesItem", Borland.Studio.ToolsAPI.OTAMenuItemLocation.otamlChild, "PUsesNonTUnitsRemovalItem", "&Non Prefix Units Removal", ((System.Drawing.Bitmap)(this.ImageList.Images[2])).GetHbitmap());
			MenuItemRemoveNonTOption.Category = "Edit";
			MenuItemTOption = MainMenuService.AddMenuItem("PUsesItem", Borland.Studio.ToolsAPI.OTAMenuItemLocation.otamlChild, "PUsesTUnitsInsertionItem", "&Prefix Units Insertion");
			MenuItemTOption.Category = "Edit";
			MenuItemSeparator = MainMenuService.AddMenuItem("PUsesItem", Borland.Studio.ToolsAPI.OTAMenuItemLocation.otamlChild, "", "-", System.IntPtr.Zero);
			MenuItemSeparator.Category = "Edit";
			MenuItemFindNamespaces = MainMenuService.AddMenuItem("PUsesItem", Borland.Studio.ToolsAPI.OTAMenuItemLocation.otamlChild, "PUsesFindNamespacesItem", "&Find Namespaces");
			MenuItemFindNamespaces.Category = "Edit";
			MenuItemImplementation = MainMenuService.AddMenuItem("PUsesItem", Borland.Studio.ToolsAPI.OTAMenuItemLocation.otamlChild, "PUsesReformatImplUsesItem", "Reformat Im&plementation Uses", ((System.Drawing.Bitmap)(this.ImageList.Images[1])).GetHbitmap());
			MenuItemImplementation.Category = "Edit";
			MenuItemInterface = MainMenuService.AddMenuItem("PUsesItem", Borland.Studio.ToolsAPI.OTAMenuItemLocation.otamlChild, "PUsesReformatIntUsesItem", "Reformat &Interface Uses", ((System.Drawing.Bitmap)(this.ImageList.Images[0])).GetHbitmap());
			MenuItemInterface.Category = "Edit";
			MenuItemReformat = MainMenuService.AddMenuItem("PUsesItem", Borland.Studio.ToolsAPI.OTAMenuItemLocation.otamlChild, "PUsesReformatUsesItem", "&Reformat Uses", ((System.Drawing.Bitmap)(this.ImageList.Images[0])).GetHbitmap());
			MenuItemReformat.Category = "Edit";
			// Prefix insertion can only start checked when at least one known namespace exists, so
			// it never starts checked while disabled.
			MenuItemRemoveNonTOption.Checked = Options.RemoveUnprefixedDefault;
			MenuItemTOption.Enabled = Options.KnownNamespaceHash.Count > 0;
			MenuItemTOption.Checked = Options.AddPrefixDefault && MenuItemTOption.Enabled;
			MenuItemFindNamespaces.Enabled = TypeList.KnownTypeHash.Count > 0;
			// Same visibility rule as OnMenuExecutedTOption. With prefixing on, Interface,
			// Implementation and Non Prefix Removal show; with it off, only Reformat shows.
			MenuItemRemoveNonTOption.Visible = MenuItemTOption.Checked;
			MenuItemReformat.Visible = !MenuItemTOption.Checked;
			MenuItemInterface.Visible = !MenuItemReformat.Visible;
			MenuItemImplementation.Visible = !MenuItemReformat.Visible;
			// The wizard registers itself with the IDE inside its own constructor.
			ShutdownWizard = new TIDEPlugin.TShutdownWizard();
			OTAService = (Borland.Studio.ToolsAPI.IOTAService)Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(Borland.Studio.ToolsAPI.IOTAService));
			IdleNotifier = (Borland.Studio.ToolsAPI.IOTAIdleNotifier)Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(Borland.Studio.ToolsAPI.IOTAIdleNotifier));
			ModuleServices = (Borland.Studio.ToolsAPI.IOTAModuleServices)Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(Borland.Studio.ToolsAPI.IOTAModuleServices));
			MessageService = (Borland.Studio.ToolsAPI.IOTAMessageService)Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(Borland.Studio.ToolsAPI.IOTAMessageService));
			// Events are hooked only after every service has been fetched, because the handlers
			// use those services.
			ShutdownWizard.IDEShutdown += new EventHandler(this.IDEShutdownHandler);
			IdleNotifier.Idle += new EventHandler(this.IdleHandler);
			OTAService.FileNotification += new Borland.Studio.ToolsAPI.FileNotificationHandler(this.FileNotificationHandler);
			MenuItemReload.Executed += new EventHandler(OnMenuExecutedReload);
			MenuItemTOption.Executed += new EventHandler(OnMenuExecutedTOption);
			MenuItemRemoveNonTOption.Executed += new EventHandler(OnMenuExecutedRemoveNonTOption);
			MenuItemFindNamespaces.Executed += new EventHandler(OnMenuExecutedFindNamespaces);
			MenuItemInterface.Executed += new EventHandler(OnMenuExecutedInterface);
			MenuItemImplementation.Executed += new EventHandler(OnMenuExecutedImplementation);
			// Reformat shares the Implementation handler. It is visible only while prefixing is
			// off, so AddT is false and the Interface flag then has no effect.
			MenuItemReformat.Executed += new EventHandler(OnMenuExecutedImplementation);
			// ActiveProject may be null, which leaves the uses menu disabled.
			OTAProjectSync(ModuleServices.ActiveProject);
			// These indexes are set only after OTAProjectSync. That call reaches TrayAreaUpdate
			// only when Idled is true or prefixing is checked but disabled, and neither can hold
			// yet.
			TrayAreaPersonalityPanel = -1;
			TrayAreaPanel = -1;
			Idled = false;
		}

		static TIDEPlugin()
		{
			// Touching TIDEPlugin first runs the unit initializer below, which readies the units
			// this plugin depends on.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::IDEPlugin.Units.IDEPlugin).TypeHandle);
		}

		/// <summary>
		/// Packs Keys into the integer that menu items take as Shortcut: Ctrl adds 0x4000, Shift
		/// 0x2000, Alt 0x8000, and the key code fills the low bits. For example, Ctrl+Shift+F5
		/// gives 0x4000 | 0x2000 | 0x74 = 0x6074.
		/// </summary>
		private static int KeysToShortCut(System.Windows.Forms.Keys ShortCut)
		{
			int Result = 0;
			if ((ShortCut & Keys.Control) != 0)
				Result |= 0x4000;
			if ((ShortCut & Keys.Shift) != 0)
				Result |= 0x2000;
			if ((ShortCut & Keys.Alt) != 0)
				Result |= 0x8000;
			// Masking with KeyCode drops the modifier bits already handled and leaves only the
			// key, such as 0x52 for R.
			ShortCut &= Keys.KeyCode;
			Result |= System.Convert.ToInt32(ShortCut);
			return Result;
		}

		/// <summary>
		/// Rebuilds a uses clause from SelectedText and writes the result back into it. UnitList
		/// keeps each unit's spelling, and UnitHash keeps its upper-case form at the same index;
		/// names added later go into UnitList only. Personality decides whether postfixed partner
		/// units are added, whether unprefixed originals are blanked and whether System plus
		/// postfix is kept. The list is sorted and written one unit per line, ending in ';', and an
		/// ArgumentException is thrown when no unit remains.
		/// </summary>
		private static void ReformatUses([System.Runtime.InteropServices.In] TIDEPlugin Self, [System.Runtime.InteropServices.In] ref TPersonality Personality, ref System.String SelectedText)
		{
			int i;
			System.Collections.ArrayList UnitList = new System.Collections.ArrayList();
			System.Text.StringBuilder SortedUnitsText;
			System.Collections.ArrayList UnitHash = new System.Collections.ArrayList();
			SortedUnitsText = new System.Text.StringBuilder();
			string[] Units;
			System.String Unit;
			bool UsesFound = false;
			// Splitting on white space, comma and semicolon leaves empty pieces between separators.
			// Those are dropped below, so "uses A, B;" gives the units A and B.
			Units = SelectedText.Split(new char[] { ' ', '\t', '\r', '\n', ',', ';' });
			for (i = 0; i < Units.Length; i++)
			{
				Unit = Units[i].Trim();
				if (!Unit.Equals(""))
				{
					// The keyword is matched case-insensitively and kept out of the unit list. It
					// is only remembered so the output starts with a "uses" line.
					if (Unit.ToUpper().Equals("USES"))
						UsesFound = true;
					else
					{
						UnitList.Add(Unit);
						UnitHash.Add(Unit.ToUpper());
					}
				}
			}
			if (Personality.AddT)
			{
				// Looping to UnitHash.Count visits only the original units, because partner names
				// are appended to UnitList alone. Index i therefore names the same unit in both
				// lists.
				for (i = 0; i < UnitHash.Count; i++)
				{
					Unit = UnitHash[i] as System.String;
					// UnitHash holds upper-case names, so the postfix is compared against an
					// upper-case name.
					if (!Unit.EndsWith(Self.Options.UnitPostfix))
					{
						// A known namespace gets its postfixed partner unless the selection
						// already has it. For example, with ".T" and SYSTEM.XML known,
						// "System.Xml" also brings in "System.Xml.T".
						if (Self.Options.KnownNamespaceHash.ContainsKey(Unit))
						{
							if (!UnitHash.Contains(Unit + Self.Options.UnitPostfix))
								UnitList.Add((UnitList[i] as System.String) + Self.Options.UnitPostfix);
							// Blanking instead of removing keeps the indexes aligned with
							// UnitHash. Empty entries are skipped when the text is written.
							if (Personality.RemoveNonT)
								UnitList[i] = "";
						}
					}
					else
					{
						// Strips the postfix so the base name can be checked against the known
						// namespaces. With ".T", "SYSTEM.XML.T" becomes "SYSTEM.XML".
						Unit = Unit.Substring(0, Unit.Length - Self.Options.UnitPostfix.Length);
						// This is the reverse case. A postfixed unit whose known base is missing
						// gets the base added, cut from the original spelling, unless unprefixed
						// units are being removed.
						if (Self.Options.KnownNamespaceHash.ContainsKey(Unit) && !UnitHash.Contains(Unit) && !Personality.RemoveNonT)
							UnitList.Add((UnitList[i] as System.String).Substring(0, Unit.Length));
					}
				}
				// Only the interface pass adds System plus postfix; the implementation pass
				// removes an existing one. The index from UnitHash still matches UnitList for
				// original entries, and UnitHash is not read after this.
				if (Personality.AddSystemT)
				{
					if (!UnitHash.Contains("SYSTEM" + Self.Options.UnitPostfix))
						UnitList.Add("System" + Self.Options.UnitPostfix);
				}
				else
				{
					i = UnitHash.IndexOf("SYSTEM" + Self.Options.UnitPostfix);
					if (i >= 0)
						UnitList.RemoveAt(i);
				}
			}
			else
			{
				// Without prefixing, postfixed units turn back into base names. The loop runs
				// backwards so that RemoveAt does not shift entries not yet visited.
				for (i = UnitHash.Count - 1; i >= 0; i--)
				{
					Unit = UnitHash[i] as System.String;
					if (Unit.EndsWith(Self.Options.UnitPostfix))
					{
						Unit = Unit.Substring(0, Unit.Length - Self.Options.UnitPostfix.Length);
						// A postfixed unit is dropped when its base is already listed or is
						// SYSTEM; otherwise it is renamed in both lists. For example, "Classes,
						// Classes.T, System.T, Xml.T" with ".T" leaves Classes and Xml.
						if (UnitHash.Contains(Unit) || Unit.Equals("SYSTEM"))
						{
							UnitHash.RemoveAt(i);
							UnitList.RemoveAt(i);
						}
						else
						{
							UnitHash[i] = Unit;
							Unit = UnitList[i] as System.String;
							UnitList[i] = Unit.Substring(0, Unit.Length - Self.Options.UnitPostfix.Length);
						}
					}
				}
			}
			// Sorts with the default string comparison. Blank entries left by RemoveNonT go to the
			// front and are skipped below.
			UnitList.Sort();
			if (UsesFound)
			{
				SortedUnitsText.Append("uses");
				SortedUnitsText.Append(System.Environment.NewLine);
			}
			for (i = 0; i < UnitList.Count; i++)
			{
				if (!(UnitList[i] as System.String).Equals(""))
				{
					SortedUnitsText.Append(Self.Options.UsesIndent);
					SortedUnitsText.Append(UnitList[i]);
					SortedUnitsText.Append(',');
					SortedUnitsText.Append(System.Environment.NewLine);
				}
			}
			// Every kept unit ends in ",\r\n", so this index lands on the last comma and turns it
			// into ';'. Without units (nothing written, or "uses" alone) there is no comma there,
			// and this throws.
			if (SortedUnitsText[SortedUnitsText.Length - 1 - System.Environment.NewLine.Length] != ',')
				throw new System.ArgumentException("No units to reformat");
			SortedUnitsText[SortedUnitsText.Length - 1 - System.Environment.NewLine.Length] = ';';
			SelectedText = SortedUnitsText.ToString();
			UnitList.Clear();
			UnitHash.Clear();
		}

		#region ShutdownWizard
		/// <summary>
		/// Registered with the IDE wizard service when constructed. Its Destroyed callback raises
		/// IDEShutdown, which TIDEPlugin uses to take down its menu and tray panel; Execute does
		/// nothing.
		/// </summary>
		public class TShutdownWizard : Borland.Studio.ToolsAPI.IOTAWizard, System.IDisposable
		{
			/// <summary>
			/// Index returned by AddWizard, which Dispose needs in order to unregister.
			/// </summary>
			private int WizardIndex;
			private Borland.Studio.ToolsAPI.IOTAWizardService Service;
			private System.EventHandler FIDEShutdown;
			/// <summary>
			/// Set once the wizard is unregistered, so a second Dispose does not call RemoveWizard
			/// again.
			/// </summary>
			protected internal bool Disposed_;

			public string IDString
			{
				get { return "TIDEPlugin.PUses.TShutdownWizard"; }
			}

			public string Name
			{
				get { return "IDEPlugin PUses ShutdownWizard"; }
			}

			[System.ComponentModel.Browsable(false)]
			public event System.EventHandler IDEShutdown
			{
				// Synchronized locks on the instance, so concurrent subscribers cannot lose each
				// other's combined delegate.
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add
				{
					FIDEShutdown = System.Delegate.Combine(FIDEShutdown, value) as System.EventHandler;
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove
				{
					FIDEShutdown = System.Delegate.Remove(FIDEShutdown, value) as System.EventHandler;
				}
			}

			public void Execute()
			{
			}

			/// <summary>
			/// Raises IDEShutdown with empty arguments. With no subscribers, nothing happens.
			/// </summary>
			public void Destroyed()
			{
				if (FIDEShutdown != null)
					FIDEShutdown(this, new System.EventArgs());
			}

			public TShutdownWizard()
			{
				Service = (Borland.Studio.ToolsAPI.IOTAWizardService)Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(Borland.Studio.ToolsAPI.IOTAWizardService));
				WizardIndex = Service.AddWizard(this);
			}

			public virtual void Dispose()
			{
				if (!Disposed_)
				{
					Service.RemoveWizard(WizardIndex);
					Disposed_ = true;
				}
			}

			/// <summary>
			/// Hands the object to TObjectHelper.Free; the plugin's shutdown handler calls this.
			/// </summary>
			public void Free()
			{
				Borland.Delphi.TObjectHelper.Free(this);
			}

			static TShutdownWizard()
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::IDEPlugin.Units.IDEPlugin).TypeHandle);
			}
		}
		#endregion

		private Borland.Studio.ToolsAPI.IOTAMainMenuService MainMenuService;
		private Borland.Studio.ToolsAPI.IOTAMenuItem MenuItemUses;
		private Borland.Studio.ToolsAPI.IOTAMenuItem MenuItemReformat;
		private Borland.Studio.ToolsAPI.IOTAMenuItem MenuItemInterface;
		private Borland.Studio.ToolsAPI.IOTAMenuItem MenuItemImplementation;
		private Borland.Studio.ToolsAPI.IOTAMenuItem MenuItemFindNamespaces;
		private Borland.Studio.ToolsAPI.IOTAMenuItem MenuItemSeparator;
		private Borland.Studio.ToolsAPI.IOTAMenuItem MenuItemRemoveNonTOption;
		private Borland.Studio.ToolsAPI.IOTAMenuItem MenuItemTOption;
		private Borland.Studio.ToolsAPI.IOTAMenuItem MenuItemReload;

		/// <summary>
		/// Adds a line to the IDE message view under the "Uses Reformat" group, then brings the
		/// view up.
		/// </summary>
		private void ShowToolMessage(System.String Message)
		{
			MessageService.AddToolMessage("", Message, "Uses Reformat", 0, 0);
			MessageService.ShowMessageView(null);
		}

		#region CanGetSelectedText
		/// <summary>
		/// Finds the first source editor among the current module's files and its single edit view,
		/// and returns them through the ref parameters. Callers pass SourceEditor as null, because
		/// the check after the loop relies on it. Returns false after a message when there is no
		/// module, no source editor, zero or several views, or a column block; View is set before
		/// the block check.
		/// </summary>
		private bool CanGetSelectedText(ref Borland.Studio.ToolsAPI.IOTASourceEditor SourceEditor, ref Borland.Studio.ToolsAPI.IOTAEditView View)
		{
			int i;
			bool Result = false;
			Borland.Studio.ToolsAPI.IOTAModule Module = ModuleServices.CurrentModule;
            if (Module == null)
                ShowToolMessage("No Module found");
			else
			{
				for (i = 0; i < Module.ModuleFileCount; i++)
				{
					Borland.Studio.ToolsAPI.IOTAEditor Editor = Module.ModuleFileEditors(i);
					if (Editor is Borland.Studio.ToolsAPI.IOTASourceEditor)
					{
						SourceEditor = Editor as Borland.Studio.ToolsAPI.IOTASourceEditor;
						break;
					}
				}
				if (SourceEditor == null)
					ShowToolMessage("No Source Editor found");
				else if (SourceEditor.EditViewCount > 1)
					ShowToolMessage("Too many views open, please close all but one");
				else if (SourceEditor.EditViewCount < 1)
					ShowToolMessage("No Source Editor View found");
				else
				{
					View = SourceEditor.GetEditView(0);
					if (SourceEditor.BlockType == Borland.Studio.ToolsAPI.OTABlockType.btColumn)
						ShowToolMessage("Wrong Selection mode");
					else
						Result = true;
				}
			}
			return Result;
		}
		#endregion

		#region AdjustSelection
		/// <summary>
		/// Reformats the uses clause on the selected lines, widened to whole lines, in the buffer;
		/// Interface adds the System prefix unit. Failures go to the message view.
		/// </summary>
		private void AdjustSelection(bool AddT, bool RemoveNonT, bool Interface)
		{
			Borland.Studio.ToolsAPI.IOTASourceEditor SourceEditor = null;
			Borland.Studio.ToolsAPI.IOTAEditView View = null;
			TPersonality Personality;
			// On failure the reason is already in the message view, and nothing below runs.
			if (!CanGetSelectedText(ref SourceEditor, ref View))
				return;
			// TPersonality is a struct local, so all three fields must be assigned before it can
			// be passed by ref.
			Personality.AddT = AddT;
			Personality.RemoveNonT = RemoveNonT;
			Personality.AddSystemT = Interface;
			try
			{
				Borland.Studio.ToolsAPI.OTACharPos Start = SourceEditor.BlockStart;
				Borland.Studio.ToolsAPI.OTACharPos After = SourceEditor.BlockAfter;
				// A selection ending inside a line takes that whole line.
				Start.CharIndex = 0;
				// A selection ending at column 0 already ends at a line start; otherwise the end
				// moves to the start of the next line. For example, 10:5 to 12:3 becomes 10:0 to
				// 13:0.
				if (After.CharIndex > 0)
				{
					After.CharIndex = 0;
					After.Line++;
				}
				// These are buffer offsets shared by the reader and the writer. ReadText treats
				// them as UTF-8 byte offsets.
				int StartPos = View.CharPosToPos(Start);
				int EndPos = View.CharPosToPos(After);
				System.String SelectedText = ReadText(SourceEditor, StartPos, EndPos);
				ReformatUses(this, ref Personality, ref SelectedText);
				// Copies the buffer up to StartPos, drops the old text up to EndPos and inserts
				// the rebuilt clause in its place.
				Borland.Studio.ToolsAPI.IOTAFileWriter Writer = SourceEditor.CreateWriter();
				Writer.CopyTo(StartPos);
				Writer.DeleteTo(EndPos);
				Writer.Insert(SelectedText);
				Writer.Close();
				SourceEditor.MarkModified();
			}
			catch (System.Exception)
			{
				// An exception from ReformatUses, such as "No units to reformat", happens before
				// the writer is created, so the buffer stays untouched in that case.
				ShowToolMessage("Unable to reformat the selected text");
			}
			// Runs after both success and failure, and brings the editor back into view.
			SourceEditor.Show();
		}

		/// <summary>
		/// The buffer's text from StartPos up to EndPos (UTF-8 byte offsets).
		/// </summary>
		private static System.String ReadText(Borland.Studio.ToolsAPI.IOTASourceEditor SourceEditor, int StartPos, int EndPos)
		{
			Borland.Studio.ToolsAPI.IOTAFileReader Reader = SourceEditor.CreateReader();
			try
			{
				// The result of this first read is discarded. The second read then takes EndPos -
				// StartPos bytes, so the returned text covers StartPos up to EndPos.
				Reader.Read(StartPos, 0);
				return System.Text.Encoding.UTF8.GetString(Reader.Read(EndPos - StartPos, 0));
			}
			finally
			{
				// The reader is closed even when reading or decoding throws.
				Reader.Close();
			}
		}
		#endregion

		#region IDEShutdownHandler
		/// <summary>
		/// Undoes the constructor's setup when the wizard reports shutdown. It removes the prefix
		/// panel, releases the tray COM object and removes the named menu items. It then unhooks
		/// the file and idle events and frees the wizard.
		/// </summary>
		private void IDEShutdownHandler(System.Object Sender, System.EventArgs Args)
		{
			TrayArea.RemovePanel(TrayAreaPanel);
			object TrayAreaObject = TrayArea;
			// The helper gets the reference by ref, and the field is reassigned from whatever
			// comes back.
			TMarshalHelper.ReleaseComObject(typeof(System.Runtime.InteropServices.Marshal), ref TrayAreaObject);
			TrayArea = TrayAreaObject as TrayAreaInjector.ITrayArea;
			MainMenuService.RemoveMenuItem("PUsesReformatUsesItem");
			MainMenuService.RemoveMenuItem("PUsesReformatIntUsesItem");
			MainMenuService.RemoveMenuItem("PUsesFindNamespacesItem");
			MainMenuService.RemoveMenuItem("PUsesReformatImplUsesItem");
			MainMenuService.RemoveMenuItem("PUsesTUnitsInsertionItem");
			MainMenuService.RemoveMenuItem("PUsesNonTUnitsRemovalItem");
			MainMenuService.RemoveMenuItem("PUsesReloadOptionsItem");
			// The parent submenu goes last, after its named children.
			MainMenuService.RemoveMenuItem("PUsesItem");
			OTAService.FileNotification -= new Borland.Studio.ToolsAPI.FileNotificationHandler(this.FileNotificationHandler);
			IdleNotifier.Idle -= new EventHandler(this.IdleHandler);
			ShutdownWizard.Free();
		}
		#endregion
		#region IdleHandler
		/// <summary>
		/// Runs once, on the first idle. It unhooks itself, sets Idled and makes the first tray
		/// update, using the active project's personality or an empty one without a project.
		/// </summary>
		private void IdleHandler(System.Object Sender, System.EventArgs Args)
		{
			if (!Idled)
			{
				IdleNotifier.Idle -= new EventHandler(this.IdleHandler);
				Idled = true;
				Borland.Studio.ToolsAPI.IOTAProject ActiveProject = ModuleServices.ActiveProject;
				if (ActiveProject != null)
					TrayAreaUpdate(MenuItemTOption.Checked && MenuItemUses.Enabled, ActiveProject.Personality);
				else
					TrayAreaUpdate(MenuItemTOption.Checked && MenuItemUses.Enabled, "");
			}
		}
		#endregion
		#region ProjectClosedHandler
		/// <summary>
		/// Syncs with no project, which disables the menu. The closed project stays in
		/// HashProjects, so its events are not hooked again if the same object returns.
		/// </summary>
		private void ProjectClosedHandler(System.Object Sender, System.EventArgs Args)
		{
			OTAProjectSync(null);
		}
		#endregion
		#region ProjectRenamedHandler
		/// <summary>
		/// A rename resyncs with whatever project is active now.
		/// </summary>
		private void ProjectRenamedHandler(System.Object Sender, System.EventArgs Args)
		{
			OTAProjectSync(ModuleServices.ActiveProject);
		}
		#endregion
		#region OTAProjectSync
		/// <summary>
		/// Follows the active project (or none): its Closed and Renamed events are hooked once, the
		/// menu is enabled only for the Delphi personalities, the items follow the loaded options
		/// and type list, and after the first idle the tray shows the state.
		/// </summary>
		private void OTAProjectSync(Borland.Studio.ToolsAPI.IOTAProject AProject)
		{
			Project = AProject;
			// HashProjects makes sure each project object gets its Closed and Renamed handlers
			// only once, however often it becomes active.
			if (Project != null && !HashProjects.ContainsKey(Project))
			{
				HashProjects.Add(Project, Project.FileName);
				Project.Closed += new EventHandler(this.ProjectClosedHandler);
				Project.Renamed += new EventHandler(this.ProjectRenamedHandler);
			}
			// The menu works only for a project with the Delphi or Delphi for .NET personality;
			// with no project it is disabled.
			MenuItemUses.Enabled = Project != null && (Project.Personality == Borland.Studio.ToolsAPI.OTAIDEPersonalities.sDelphiPersonality || Project.Personality == Borland.Studio.ToolsAPI.OTAIDEPersonalities.sDelphiDotNetPersonality);
			MenuItemTOption.Enabled = Options.KnownNamespaceHash.Count > 0;
			MenuItemFindNamespaces.Enabled = TypeList.KnownTypeHash.Count > 0;
			// Prefix insertion stays checked only while known namespaces exist.
			if (MenuItemTOption.Checked && !MenuItemTOption.Enabled)
				OnMenuExecutedTOption(this, System.EventArgs.Empty);
			else if (Idled)
				TrayAreaUpdate(MenuItemTOption.Checked && MenuItemUses.Enabled, Project != null ? Project.Personality : "");
		}
		#endregion
		#region TrayAreaUpdate
		/// <summary>
		/// Shows prefixing on or off and the personality in two tray panels when the options ask
		/// for them (a panel index of -1 means not created), and removes them otherwise.
		/// </summary>
		private void TrayAreaUpdate(bool Prefixing, System.String Personality)
		{
			System.String Text = Prefixing ? "Prefix Units: On" : "Prefix Units: Off";
			// The tray object is created on first use.
			if (TrayArea == null)
				TrayArea = new TrayAreaInjector.TrayAreaClass();
			// With the tray switched off in the options, both panels are removed and their indexes
			// reset, so a later call with it on adds them again.
			if (!Options.TrayAreaInjector)
			{
				TrayArea.RemovePanel(TrayAreaPanel);
				TrayArea.RemovePanel(TrayAreaPersonalityPanel);
				TrayAreaPanel = -1;
				TrayAreaPersonalityPanel = -1;
				return;
			}
			// The first panel shows prefixing On or Off, and the second shows the personality
			// name, which is empty without a project.
			if (TrayAreaPanel == -1)
				TrayAreaPanel = TrayArea.AddPanel(Text);
			else
				TrayArea.SetPanelText(TrayAreaPanel, Text);
			if (TrayAreaPersonalityPanel == -1)
				TrayAreaPersonalityPanel = TrayArea.AddPanel(Personality);
			else
				TrayArea.SetPanelText(TrayAreaPersonalityPanel, Personality);
		}
		#endregion
		#region FileNotificationHandler
		/// <summary>
		/// Reapplies shortcuts from the options when a package is installed or uninstalled or a
		/// file is opened. A zero key leaves that item's shortcut as it is. A change of active
		/// project resyncs the menu and tray.
		/// </summary>
		private void FileNotificationHandler(System.Object Sender, Borland.Studio.ToolsAPI.FileNotificationEventArgs Args)
		{
			if ((Args.NotifyCode == Borland.Studio.ToolsAPI.OTAFileNotification.ofnPackageInstalled) || (Args.NotifyCode == Borland.Studio.ToolsAPI.OTAFileNotification.ofnPackageUninstalled) || (Args.NotifyCode == Borland.Studio.ToolsAPI.OTAFileNotification.ofnFileOpened))
			{
				// For example, a stored Ctrl+R is set as 0x4052.
				if (this.Options.ItemImplementationShortcut != 0)
					MenuItemImplementation.Shortcut = KeysToShortCut(this.Options.ItemImplementationShortcut);
				if (this.Options.ItemInterfaceShortcut != 0)
					MenuItemInterface.Shortcut = KeysToShortCut(this.Options.ItemInterfaceShortcut);
				// Reformat reuses the Implementation shortcut. Only one of the two items is
				// visible at a time, as set by the prefix toggle.
				if (this.Options.ItemImplementationShortcut != 0)
					MenuItemReformat.Shortcut = KeysToShortCut(this.Options.ItemImplementationShortcut);
				if (this.Options.ItemRemoveNonPrefixShortCut != 0)
					MenuItemRemoveNonTOption.Shortcut = KeysToShortCut(this.Options.ItemRemoveNonPrefixShortCut);
				if (this.Options.ItemFindNamespacesShortCut != 0)
					MenuItemFindNamespaces.Shortcut = KeysToShortCut(this.Options.ItemFindNamespacesShortCut);
			}
			if (Args.NotifyCode == Borland.Studio.ToolsAPI.OTAFileNotification.ofnActiveProjectChanged)
				OTAProjectSync(ModuleServices.ActiveProject);
		}
		#endregion

		#region OnMenuExecute
		/// <summary>
		/// Interface pass: AddSystemT is true, so System plus postfix is added when prefixing is
		/// on.
		/// </summary>
		private void OnMenuExecutedInterface(System.Object Sender, System.EventArgs Args)
		{
			AdjustSelection(MenuItemTOption.Checked, MenuItemRemoveNonTOption.Checked, true);
		}

		/// <summary>
		/// Implementation pass: with prefixing on, an existing System plus postfix is removed.
		/// Reformat uses this handler too.
		/// </summary>
		private void OnMenuExecutedImplementation(System.Object Sender, System.EventArgs Args)
		{
			AdjustSelection(MenuItemTOption.Checked, MenuItemRemoveNonTOption.Checked, false);
		}

		/// <summary>
		/// Toggles prefixing and swaps which reformat items show. The tray is updated here even
		/// before the first idle, which creates the tray object if needed.
		/// </summary>
		private void OnMenuExecutedTOption(System.Object Sender, System.EventArgs Args)
		{
			MenuItemTOption.Checked = !MenuItemTOption.Checked;
			MenuItemRemoveNonTOption.Visible = MenuItemTOption.Checked;
			MenuItemReformat.Visible = !MenuItemTOption.Checked;
			MenuItemInterface.Visible = !MenuItemReformat.Visible;
			MenuItemImplementation.Visible = !MenuItemReformat.Visible;
			if (Project != null)
				TrayAreaUpdate(MenuItemTOption.Checked && MenuItemUses.Enabled, Project.Personality);
			else
				TrayAreaUpdate(MenuItemTOption.Checked && MenuItemUses.Enabled, "");
		}

		/// <summary>
		/// Only flips the check mark; AdjustSelection reads it on the next reformat.
		/// </summary>
		private void OnMenuExecutedRemoveNonTOption(System.Object Sender, System.EventArgs Args)
		{
			MenuItemRemoveNonTOption.Checked = !MenuItemRemoveNonTOption.Checked;
		}

		/// <summary>
		/// Opens the namespaces dialog on the selected type name.
		/// </summary>
		private void OnMenuExecutedFindNamespaces(System.Object Sender, System.EventArgs Args)
		{
			Borland.Studio.ToolsAPI.IOTASourceEditor SourceEditor = null;
			Borland.Studio.ToolsAPI.IOTAEditView View = null;
			if (CanGetSelectedText(ref SourceEditor, ref View))
			{
				global::NamespacesDialog.TNamespacesDialog Dialog = new global::NamespacesDialog.TNamespacesDialog(TypeList);
				try
				{
					// Unlike AdjustSelection, this uses the selection exactly as marked, not
					// widened to whole lines, and trims it to form the type name.
					Dialog.TypeName = ReadText(SourceEditor, View.CharPosToPos(SourceEditor.BlockStart), View.CharPosToPos(SourceEditor.BlockAfter)).Trim();
					Dialog.ShowDialog();
				}
				finally
				{
					// The dialog is disposed even if reading the selection or showing the dialog
					// throws.
					Dialog.Dispose();
				}
			}
		}

		/// <summary>
		/// Frees and reloads the options and type list, then resyncs so menu enablement follows the
		/// new namespace and type counts. The wait cursor is reset even if loading throws.
		/// </summary>
		private void OnMenuExecutedReload(System.Object Sender, System.EventArgs Args)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				TypeList.Free();
				Options.Free();
				// TypeList's path comes from Options, so Options is reloaded first and TypeList
				// after it.
				Options = global::Options.TOptions.Load(global::Options.TOptions.ClassRef.Instance);
				TypeList = global::TypeList.TTypeList.Load(global::TypeList.TTypeList.ClassRef.Instance, Options.TypeListPath);
				OTAProjectSync(ModuleServices.ActiveProject);
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}
		#endregion
	}

	#region Structs
	#region TPersonality
	/// <summary>
	/// Carries the three reformat switches from the menu into ReformatUses. Auto layout lets the
	/// runtime order the fields.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct TPersonality
	{
		/// <summary>
		/// Adds postfixed partners of known namespaces; when false, postfixed units are turned back
		/// into base names.
		/// </summary>
		public bool AddT;
		/// <summary>
		/// With AddT, blanks the unprefixed originals of known namespaces and skips adding missing
		/// base units.
		/// </summary>
		public bool RemoveNonT;
		/// <summary>
		/// With AddT, adds System plus postfix; when false, removes it.
		/// </summary>
		public bool AddSystemT;
	}
	#endregion
	#endregion
}
#pragma warning restore 1591

namespace IDEPlugin.Units
{
	/// <summary>
	/// Runs the type initializers of the units TIDEPlugin depends on, in this order, before any
	/// TIDEPlugin code runs. Initialize is empty.
	/// </summary>
	public sealed class IDEPlugin
	{
		static IDEPlugin()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Borland.Delphi.Units.System).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Commons.Units.Settings).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Options.Units.Options).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::TypeList.Units.TypeList).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Commons.Utils.Units.InteropServices).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::NamespacesDialog.Units.NamespacesDialog).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
		}
	}

}

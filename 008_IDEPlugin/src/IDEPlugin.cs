/*
 * Adds a Regionalize submenu to the IDE that wraps the selected whole lines of the current source
 * editor in region directives, or removes such a wrapper, in Delphi or C# syntax. IDERegister
 * builds a TIDEPlugin, whose constructor adds the menu items, loads the shortcut options,
 * registers a shutdown wizard and subscribes to IDE file notifications. A menu click runs
 * AdjustSelection, which reads the selection widened to full lines, rewrites it with
 * ToggleRegionDirective and writes it back. When the wizard's Destroyed fires, IDEShutdownHandler
 * removes the menu items and the notification handler, then frees the wizard.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Borland.Studio.ToolsAPI;
using Options;

namespace IDEPlugin {

	[Borland.Delphi.TUnitNameAttribute("IDEPlugin")]
	public class TIDEPlugin : System.ComponentModel.Component {
		/// <summary>
		/// Owns the ImageList, so disposing it in Dispose also releases the image list.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Holds the menu icon loaded from resources; the constructor uses Images[0] for the Make
		/// Region item.
		/// </summary>
		private System.Windows.Forms.ImageList ImageList;
		/// <summary>
		/// Its IDEShutdown event is the plugin's only cue to undo what the constructor registered.
		/// </summary>
		private IDEPlugin.TIDEPlugin.TShutdownWizard ShutdownWizard;
		private Borland.Studio.ToolsAPI.IOTAService OTAService;
		private Borland.Studio.ToolsAPI.IOTAModuleServices OTAModuleServices;
		private Borland.Studio.ToolsAPI.IOTAMessageService OTAMessageService;
		/// <summary>
		/// The project whose Closed event is subscribed; null when no project is active, which also
		/// keeps the Regionalize item disabled.
		/// </summary>
		private Borland.Studio.ToolsAPI.IOTAProject OTAProject;
		private Borland.Studio.ToolsAPI.IOTAMainMenuService MainMenuService;
		private Borland.Studio.ToolsAPI.IOTAMenuItem MenuItemRegionalize;
		private Borland.Studio.ToolsAPI.IOTAMenuItem MenuItemAdd;
		private Borland.Studio.ToolsAPI.IOTAMenuItem MenuItemRemove;
		/// <summary>
		/// Supplies the shortcuts applied to the Add and Remove items on file notifications.
		/// </summary>
		private Options.TOptions Options;

		/// <summary>
		/// Must run before the constructor reads ImageList.Images[0].
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(IDEPlugin.TIDEPlugin));
			this.ImageList = new System.Windows.Forms.ImageList(this.components);
			this.ImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.ImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList.ImageStream")));
			this.ImageList.TransparentColor = System.Drawing.Color.Transparent;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool Disposing) {
			// Managed components are released only on an explicit dispose, not from a finalizer
			// path.
			if (Disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(Disposing);
		}

		/// <summary>
		/// An IOTAWizard registered only so the IDE calls Destroyed, which is turned into the
		/// IDEShutdown event.
		/// </summary>
		public class TShutdownWizard : Borland.Studio.ToolsAPI.IOTAWizard, System.IDisposable {
			/// <summary>
			/// Index returned by AddWizard; RemoveWizard needs it to unregister this wizard.
			/// </summary>
			private int WizardIndex;
			private Borland.Studio.ToolsAPI.IOTAWizardService Service;
			private System.EventHandler FIDEShutdown;
			/// <summary>
			/// Guards Dispose so RemoveWizard runs at most once.
			/// </summary>
			protected internal bool Disposed_;

			public string IDString {
				get {
					return "TIDEPlugin.Regionalize.TShutdownWizard";
				}
			}
			public string Name {
				get {
					return "IDEPlugin Regionalize ShutdownWizard";
				}
			}
			[BrowsableAttribute(false)]
			public event System.EventHandler IDEShutdown { 
			// Synchronized accessors lock the instance, so concurrent add and remove calls cannot
			// lose a handler from the combined delegate.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { 
				this.FIDEShutdown = (System.EventHandler)Delegate.Combine(this.FIDEShutdown, value); 
			} 
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { 
				this.FIDEShutdown = (System.EventHandler)Delegate.Remove(this.FIDEShutdown, value); 
			} 
			}

			/// <summary>
			/// Left empty: the wizard does no work when executed.
			/// </summary>
			public void Execute() {
			}

			public void Destroyed() {
				// Raised only when a handler is attached.
				if (this.FIDEShutdown != null) {
					this.FIDEShutdown(this, new EventArgs());
				}
			}

			/// <summary>
			/// Creating the wizard registers it with the IDE's wizard service right away.
			/// </summary>
			public TShutdownWizard() : base() {
				this.Service = ((Borland.Studio.ToolsAPI.IOTAWizardService)(Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(Borland.Studio.ToolsAPI.IOTAWizardService))));
				this.WizardIndex = this.Service.AddWizard(this);
			}

			public virtual void Dispose() {
				if (!this.Disposed_) {
					this.Service.RemoveWizard(this.WizardIndex);
					this.Disposed_ = true;
				}
			}

			/// <summary>
			/// This is what IDEShutdownHandler calls to release the wizard.
			/// </summary>
			public void Free()
			{
				Borland.Delphi.TObjectHelper.Free(this);
			}
		}
		#region Called from IDE

		/// <summary>
		/// Detaches from the old project's Closed event before switching, so a previous project can
		/// no longer trigger a callback. The item stays enabled only while a non-null project is
		/// held.
		/// </summary>
		private void OTAProjectSync(IOTAProject Project) {
			if (OTAProject != null) {
				OTAProject.Closed -=  ProjectClosedHandler;
			}
			MenuItemRegionalize.Enabled = false;
			OTAProject = Project;
			if (OTAProject != null) {
				OTAProject.Closed += ProjectClosedHandler;
				MenuItemRegionalize.Enabled = true;
			}
		}

		/// <summary>
		/// Undoes the constructor's registrations; the two child items are removed before their
		/// parent RegionalizeItem.
		/// </summary>
		private void IDEShutdownHandler(object Sender,EventArgs Args) {
			OTAService.FileNotification -= FileNotificationHandler;
			MainMenuService.RemoveMenuItem("RegionalizeMakeRegionItem");
			MainMenuService.RemoveMenuItem("RegionalizeRemoveRegionItem");
			MainMenuService.RemoveMenuItem("RegionalizeItem");
			ShutdownWizard.Free();
  		}

		/// <summary>
		/// Syncing to null detaches from the closed project and disables the menu item.
		/// </summary>
		private void ProjectClosedHandler(object Sender,EventArgs Args) {
			OTAProjectSync(null);
		}

		/// <summary>
		/// Shortcuts are reapplied when packages are installed or uninstalled and when a file
		/// opens; Keys.None leaves an item's current shortcut as it is.
		/// </summary>
		private void FileNotificationHandler(object Sender,FileNotificationEventArgs Args) {
			if ((Args.NotifyCode == OTAFileNotification.ofnPackageInstalled) || (Args.NotifyCode == OTAFileNotification.ofnPackageUninstalled) || (Args.NotifyCode == OTAFileNotification.ofnFileOpened)) {
				if (Options.ItemRemoveShortcut != Keys.None) {
					MenuItemRemove.Shortcut = ToMenuShortcut(Options.ItemRemoveShortcut);
				}
				if (Options.ItemAddShortcut != Keys.None) {
					MenuItemAdd.Shortcut = ToMenuShortcut(Options.ItemAddShortcut);
				}
			}
			if (Args.NotifyCode == OTAFileNotification.ofnActiveProjectChanged) {
				OTAProjectSync(OTAModuleServices.ActiveProject);
			}
		}

		/// <summary>
		/// Checks the IDE state step by step and reports each failure through ShowError instead of
		/// throwing.
		/// </summary>
		private void AdjustSelection(bool Add,string Text) {
			  
			  IOTAModule Module;
			  EditorContext Context = default;
			  int Count;
			  int I;
			  IOTAProject Project;
			  IOTAEditor Editor;
			  IOTAEditView View;
			  IOTAFileReader Reader;
			  IOTAFileWriter Writer;
			  OTACharPos Start;
			  OTACharPos After;
			  int StartPos;
			  int EndPos;
			  bool IsDelphi;
			  
			  Module = OTAModuleServices.CurrentModule;
			  if (Module == null) {
				  ShowError(ref Context,this,"No Module found");
				  return;
			  }
			  Project = OTAModuleServices.ActiveProject;
			  if (Project == null) {
				  // Without an active project, Delphi syntax is assumed.
				  IsDelphi = true;
			  }
			  else {
				  IsDelphi = (Project.Personality == OTAIDEPersonalities.sDelphiPersonality) || (Project.Personality == OTAIDEPersonalities.sDelphiDotNetPersonality);
			  }
			  Count = Module.ModuleFileCount;
			  // Takes the first source editor among the module's files.
			  for (I = 0; I < Count; I++) {
				  Editor = Module.ModuleFileEditors(I);
				  if (Editor is IOTASourceEditor) {
					  Context.SourceEditor = Editor as IOTASourceEditor;
					  break;
				  }
			  }
			  if (Context.SourceEditor == null) {
				  ShowError(ref Context,this,"No Source Editor found");
				  return;
			  }
			  // Exactly one view is required, because view 0 is used to turn character positions
			  // into buffer offsets.
			  if (Context.SourceEditor.EditViewCount > 1) {
				  ShowError(ref Context,this,"Too many views open, please close all but one");
				  return;
			  }
			  if (Context.SourceEditor.EditViewCount < 1) {
				  ShowError(ref Context,this,"No Source Editor View found");
				  return;
			  }
			  View = Context.SourceEditor.GetEditView(0);
			  // Column blocks are refused because the rewrite works on whole lines.
			  if (Context.SourceEditor.BlockType == OTABlockType.btColumn) {
				  ShowError(ref Context,this,"Wrong Selection mode");
				  return;
			  }
			  try {
				  Start = Context.SourceEditor.BlockStart;
				  After = Context.SourceEditor.BlockAfter;
				  Start.CharIndex = 0;
				  if (After.CharIndex > 0) {
					  After.CharIndex = 0;
					  After.Line = After.Line + 1;
				  }
				  StartPos = View.CharPosToPos(Start);
				  EndPos = View.CharPosToPos(After);
				  // The read length is one less than the span between the offsets, so StartPos 100
				  // and EndPos 160 read 59 characters. A span below 2 gives nothing to read and is
				  // reported as an error.
				  if (EndPos - StartPos - 1 > 0) {
					  Reader = Context.SourceEditor.CreateReader();
					  Reader.Read(StartPos,0);
					  string SelectionText = Encoding.UTF8.GetString(Reader.Read(EndPos - StartPos - 1,0));
					  Reader.Close();
					  ToggleRegionDirective(ref SelectionText,Add,IsDelphi);
					  // The writer copies the text before StartPos, deletes up to EndPos and
					  // inserts the rebuilt text, which ends with a line break. These calls must
					  // stay in this forward order.
					  Writer = Context.SourceEditor.CreateWriter();
					  Writer.CopyTo(StartPos);
					  Writer.DeleteTo(EndPos);
					  Writer.Insert(SelectionText);
					  Writer.Close();
					  Context.SourceEditor.MarkModified();
				  }
				  else {
					  ShowError(ref Context,this,"Unreformattable text selection");
				  }
			  }
			  catch (ERegionFormat E) {
				  ShowError(ref Context,this,E.Message);
			  }
			  catch (Exception) {
				  ShowError(ref Context,this,"Unable to reformat the selected text");
			  }
			  // Refocuses the editor whether or not the rewrite succeeded.
			  Context.SourceEditor.Show();
		}

		private void OnMenuExecutedAdd(object Sender,EventArgs Args) {
			AdjustSelection(true,"");
		}

		private void OnMenuExecutedRemove(object Sender,EventArgs Args) {
			AdjustSelection(false,"");
		}
		#endregion
		#region Helper Routines

		/// <summary>
		/// Converts a System.Windows.Forms.Keys value to an IDE menu shortcut
		/// </summary>
		private static int ToMenuShortcut(Keys ShortCut) {
			int Result = 0;
			if ((ShortCut & Keys.Control) != 0) {
				Result |= 0x4000;
			}
			if ((ShortCut & Keys.Shift) != 0) {
				Result |= 0x2000;
			}
			if ((ShortCut & Keys.Alt) != 0) {
				Result |= 0x8000;
			}
			ShortCut = ShortCut & Keys.KeyCode;
			Result |= Convert.ToInt32(ShortCut);
			return Result;
		}

		/// <summary>
		/// Splits the text into lines and rebuilds it. Adding keeps the lines and puts region
		/// directives around them, or turns a leading comment into the region title. Removing
		/// strips the directives. The first line's leading whitespace is used to indent any lines
		/// that are created.
		/// </summary>
		private static void ToggleRegionDirective(ref string SelectedText,bool Add,bool IsDelphi) {
			string Open;
			string UntitledRegion;
			string OpenRegion;
			string CloseRegion;
			string CloseRegionText;
			ArrayList Lines;
			StringReader LineReader;
			StringBuilder StringBuilder;
			int I;
			string LeadingWhitespace;
			string TrimmedLine;
			string Line;
			bool TextIsRegion;
			bool TextIsLineComment;
			bool TextIsBlockComment;
			bool TextIsComment;
			bool TextIsAroundWhole;
			
			if (IsDelphi) {
				Open = "{$region";
				UntitledRegion = "{$region}";
				// The doubled braces are string.Format escapes, so a title of Setup gives {$region
				// 'Setup'}.
				OpenRegion = "{{$region '{0}'}}";
				CloseRegion = "{$endregion";
				CloseRegionText = "{$endregion}";
			}
			else {
				Open = "#region";
				UntitledRegion = Open;
				OpenRegion = "#region {0}";
				CloseRegion = "#endregion";
				CloseRegionText = CloseRegion;
			}
			Lines = new ArrayList();
			LineReader = new StringReader(SelectedText);
			try {
				string NextLine = LineReader.ReadLine();
				if (NextLine != null) {
					do {
						Lines.Add(NextLine);
						NextLine = LineReader.ReadLine();
					} while (!(NextLine == null));
				}
				// At least two lines are needed, one for the opening directive and one for the
				// closing one.
				if (Lines.Count < 2) {
					throw new ERegionFormat("The selected text contains less then 2 lines");
				}
				TrimmedLine = ((string)Lines[0]).TrimStart(' ','\u0009');
				LeadingWhitespace = ((string)Lines[0]).Substring(0,((string)Lines[0]).Length - TrimmedLine.Length);
				StringBuilder = new StringBuilder();
				if (Add) {
					TextIsLineComment = (TrimmedLine.Length >= 2) && (TrimmedLine.Substring(0,2) == "//");
					// A lowercase search for the directive, in the second line when the first is a
					// // comment, refuses text that already starts a region.
					if ((!TextIsLineComment && ((string)Lines[0]).ToLower().IndexOf(Open) >= 0) || (TextIsLineComment && ((string)Lines[1]).ToLower().IndexOf(Open) >= 0)) {
						TextIsRegion = true;
					}
					else {
						TextIsRegion = false;
					}
					if (IsDelphi && !TextIsRegion) {
						// In Delphi, a first line starting with { or (* counts as a comment only
						// if the last line ends with the matching closer; otherwise the text is
						// rejected.
						TextIsBlockComment = (TrimmedLine.Length >= 1) && (TrimmedLine.Substring(0,1) == "{");
						TextIsComment = (TrimmedLine.Length >= 2) && (TrimmedLine.Substring(0,2) == "(*");
						if (TextIsBlockComment | TextIsComment) {
							Line = ((string)Lines[Lines.Count - 1]).TrimEnd(' ','\u0009');
							if (TextIsBlockComment && !Line.EndsWith("}")) {
								TextIsBlockComment = false;
							}
							if (TextIsComment && !Line.EndsWith("*)")) {
								TextIsComment = false;
							}
							if (!TextIsBlockComment && !TextIsComment) {
								throw new ERegionFormat("The selected text is a badly formatted comment");
							}
						}
					}
					else {
						TextIsBlockComment = false;
						TextIsComment = false;
					}
					if (TextIsRegion) {
						throw new ERegionFormat("The selected text starts with a region directive");
					}
					if (TextIsBlockComment | TextIsComment) {
						if (TextIsComment) {
							Line = TrimmedLine.Substring(2).Trim();
						}
						else {
							Line = TrimmedLine.Substring(1).Trim();
						}
						if (Line.Trim() != "") {
							// The comment text moves into the title, and the comment opener is put
							// back after the directive. For example, "  { Helpers" becomes "
							// {$region 'Helpers'}{".
							StringBuilder.Append(LeadingWhitespace + string.Format(OpenRegion,new Object[] {Line}));
						}
						else {
							StringBuilder.Append(LeadingWhitespace + UntitledRegion);
						}
						if (TextIsBlockComment) {
							StringBuilder.Append('{');
						}
						else {
							StringBuilder.Append("(*");
						}
						StringBuilder.Append(Environment.NewLine);
					}
					else if (TextIsLineComment) {
						// The // line itself becomes the directive, so "// Setup" becomes "#region
						// Setup" in C#.
						StringBuilder.Append(LeadingWhitespace + string.Format(OpenRegion,new Object[] {TrimmedLine.Substring(2).Trim()}));
						StringBuilder.Append(Environment.NewLine);
					}
					else {
						// Plain text gets an untitled directive inserted above it, and the first
						// line is kept.
						StringBuilder.Append(LeadingWhitespace + UntitledRegion);
						StringBuilder.Append(Environment.NewLine);
						StringBuilder.Append(Lines[0]);
						StringBuilder.Append(Environment.NewLine);
					}
					// The middle lines are copied unchanged.
					for (I = 1; I <= Lines.Count - 2; I++) {
						StringBuilder.Append(Lines[I]);
						StringBuilder.Append(Environment.NewLine);
					}
					if (TextIsBlockComment | TextIsComment) {
						// For a comment, the close directive is appended to the last line, right
						// after the comment's closer.
						StringBuilder.Append(((string)Lines[Lines.Count - 1]) + CloseRegionText);
						StringBuilder.Append(Environment.NewLine);
					}
					else {
						StringBuilder.Append(Lines[Lines.Count - 1]);
						StringBuilder.Append(Environment.NewLine);
						StringBuilder.Append(LeadingWhitespace + CloseRegionText);
						StringBuilder.Append(Environment.NewLine);
					}
					SelectedText = StringBuilder.ToString();
				}
				else if (!Add) {
					// Removal needs an open directive on the first line and a close directive on
					// the last; both are found by a lowercase search.
					TextIsRegion = ((string)Lines[0]).ToLower().IndexOf(Open) >= 0;
					TextIsAroundWhole = ((string)Lines[Lines.Count - 1]).ToLower().IndexOf(CloseRegion) >= 0;
					if (IsDelphi & TextIsRegion) {
						// Unlike the detection above, this replacement is case-sensitive.
						Line = TrimmedLine.Replace(Open,"");
						TextIsComment = Line.IndexOf("(*") >= 0;
						if (TextIsComment || Line.IndexOf('{') < 0) {
							TextIsBlockComment = false;
						}
						else {
							TextIsBlockComment = true;
						}
					}
					else {
						TextIsBlockComment = false;
						TextIsComment = false;
					}
					// Text after the directive is treated as a title and put back as a // comment.
					if (TextIsRegion && TrimmedLine.Substring(UntitledRegion.Length) != "") {
						TextIsLineComment = true;
					}
					else {
						TextIsLineComment = false;
					}
					if (!TextIsRegion) {
						throw new ERegionFormat("The selected text does not start with a region directive");
					}
					if (!TextIsAroundWhole) {
						throw new ERegionFormat("The selected text does not end with a endregion directive");
					}
					if (TextIsBlockComment | TextIsComment) {
						TrimmedLine = TrimmedLine.Replace(Open + " ","").Replace(Open,"");
						TrimmedLine = TrimmedLine.Replace("}","").Replace("'","").Replace("{","").Replace("(*","");
						if (TextIsBlockComment) {
							TrimmedLine = LeadingWhitespace + "{" + TrimmedLine;
						}
						else {
							TrimmedLine = LeadingWhitespace + "(*" + TrimmedLine;
						}
						StringBuilder.Append(TrimmedLine);
						StringBuilder.Append(Environment.NewLine);
					}
					else if (TextIsLineComment) {
						if (IsDelphi) {
							TrimmedLine = TrimmedLine.Replace(Open + " ","").Replace("}","").Replace("'","");
						}
						else {
							TrimmedLine = TrimmedLine.Replace(Open + " ","");
						}
						// For example, "    #region Setup" becomes "    //Setup", with no space
						// after the slashes.
						TrimmedLine = LeadingWhitespace + "//" + TrimmedLine;
						StringBuilder.Append(TrimmedLine);
						StringBuilder.Append(Environment.NewLine);
					}
					// A last line without a comment is dropped, and so is an untitled first line,
					// leaving only the middle lines.
					for (I = 1; I <= Lines.Count - 2; I++) {
						StringBuilder.Append(Lines[I]);
						StringBuilder.Append(Environment.NewLine);
					}
					if (TextIsBlockComment | TextIsComment) {
						Line = ((string)Lines[Lines.Count - 1]);
						StringBuilder.Append(Line.Replace(CloseRegionText,""));
						StringBuilder.Append(Environment.NewLine);
					}
					SelectedText = StringBuilder.ToString();
				}
			} finally {
				Lines.Clear();
				LineReader.Close();
			}
		}
	  
		  /// <summary>
		  /// Static, so the plugin instance is passed in to reach the message service; errors
		  /// appear under the Regionalize group.
		  /// </summary>
		  private static void ShowError(ref EditorContext Context, [System.Runtime.InteropServices.In] TIDEPlugin Self, string Message)
		  {
			  Self.OTAMessageService.AddToolMessage("",Message,"Regionalize",0,0);
			  Self.OTAMessageService.ShowMessageView(null);
			  if (Context.SourceEditor != null) {
				  Context.SourceEditor.Show();
			  }
		  }
		#endregion

		/// <summary>
		/// Called by IDE to register this DLL
		/// </summary>
		public static void IDERegister()
		{
			// The instance is not stored here.
			new TIDEPlugin();
		}

		/// <summary>
		/// The order matters: InitializeComponent runs before Images[0] is read, the parent
		/// RegionalizeItem is added before its children, and OTAModuleServices is fetched before
		/// the first project sync.
		/// </summary>
		public TIDEPlugin() : base()
		{
			InitializeComponent();
			Options = TOptions.Load(typeof(TOptions));
			MainMenuService = ((Borland.Studio.ToolsAPI.IOTAMainMenuService)(BorlandIDE.GetService(typeof(Borland.Studio.ToolsAPI.IOTAMainMenuService))));
			MenuItemRegionalize = MainMenuService.AddMenuItem("HTMLTidySubmenuItem",Borland.Studio.ToolsAPI.OTAMenuItemLocation.otamlAfter,"RegionalizeItem","&Regionalize");
			MenuItemRegionalize.Category = "Edit";
			MenuItemRemove = MainMenuService.AddMenuItem("RegionalizeItem",Borland.Studio.ToolsAPI.OTAMenuItemLocation.otamlChild,"RegionalizeRemoveRegionItem","&Remove Region around Selection");
			MenuItemRemove.Category = "Edit";
			MenuItemAdd = MainMenuService.AddMenuItem("RegionalizeItem",Borland.Studio.ToolsAPI.OTAMenuItemLocation.otamlChild,"RegionalizeMakeRegionItem","&Make Region of Selection",((Bitmap)(ImageList.Images[0])).GetHbitmap());
			MenuItemAdd.Category = "Edit";
			MenuItemAdd.Executed += new System.EventHandler(OnMenuExecutedAdd);
			MenuItemRemove.Executed += new System.EventHandler(OnMenuExecutedRemove);
			OTAMessageService = ((Borland.Studio.ToolsAPI.IOTAMessageService)(Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(Borland.Studio.ToolsAPI.IOTAMessageService))));
			ShutdownWizard = new TShutdownWizard();
			OTAService = ((Borland.Studio.ToolsAPI.IOTAService)(Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(Borland.Studio.ToolsAPI.IOTAService))));
			OTAService.FileNotification += new Borland.Studio.ToolsAPI.FileNotificationHandler(FileNotificationHandler);
			ShutdownWizard.IDEShutdown += new System.EventHandler(IDEShutdownHandler);
			OTAModuleServices = ((Borland.Studio.ToolsAPI.IOTAModuleServices)(Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(Borland.Studio.ToolsAPI.IOTAModuleServices))));
			OTAProjectSync(OTAModuleServices.ActiveProject);
		}
	}

	/// <summary>
	/// Carries the source editor once found, so ShowError can bring it back into view.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct EditorContext {
		public Borland.Studio.ToolsAPI.IOTASourceEditor SourceEditor;
	}

	/// <summary>
	/// Thrown by ToggleRegionDirective when the selection has the wrong shape; AdjustSelection
	/// shows its message to the user.
	/// </summary>
	internal class ERegionFormat : System.Exception {
		public ERegionFormat() {
		}

		public ERegionFormat(string message) : base(message) {
		}

		public ERegionFormat(string message, System.Exception innerException) : base(message, innerException) {
		}
	}
}

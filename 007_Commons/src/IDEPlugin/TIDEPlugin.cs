/*
 * Adds an "Options Sets" command to the Borland IDE's Project menu and keeps its caption and two
 * status-area panels showing the active project's set name and personality. Registration builds
 * one component that subscribes to IDE idle, file and wizard events, and OTAProjectSync is the
 * central path: on each project change it moves the Closed, Renamed and BeforeSave handlers to the
 * new project and reads the set name through a short-lived TSetsDialog. The bracketed part of the
 * menu caption doubles as stored state, read back on the first idle. The nested wizard's Destroyed
 * callback triggers teardown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Borland.Studio.ToolsAPI;
using Commons.Utils;
using Options;
using SetsDialog;
using TrayAreaInjector;

namespace IDEPlugin
{
    #region Interface

    public partial class TIDEPlugin : Component
    {
        /// <summary>
        /// Registers itself with the wizard service on construction; Execute is empty, and its use
        /// here is Destroyed, which raises IDEShutdown.
        /// </summary>
        public class TShutdownWizard : IOTAWizard, IDisposable
        {
            /// <summary>
            /// Index returned by AddWizard, needed to remove exactly this wizard again.
            /// </summary>
            private int WizardIndex;
            private IOTAWizardService Service;
            /// <summary>
            /// Guards Dispose so RemoveWizard runs at most once.
            /// </summary>
            private bool Disposed;

            public TShutdownWizard()
            {
                Service = (IOTAWizardService)BorlandIDE.GetService(typeof(IOTAWizardService));
                WizardIndex = Service.AddWizard(this);
            }

            public string IDString
            {
                get { return "TIDEPlugin.OptionsSets.TShutdownWizard"; }
            }

            public string Name
            {
                get { return "IDEPlugin OptionsSets ShutdownWizard"; }
            }

            [Browsable(false)]
            public event EventHandler IDEShutdown;

            public void Execute()
            {
            }

            public void Destroyed()
            {
                if (IDEShutdown != null)
                    IDEShutdown(this, new EventArgs());
            }

            public virtual void Dispose()
            {
                if (!Disposed)
                {
                    Service.RemoveWizard(WizardIndex);
                    Disposed = true;
                }
            }
        }

        private IContainer components;
        private ImageList ImageList;
        private TOptions Options;
        private TShutdownWizard ShutdownWizard;
        private IOTAService OTAService;
        private IOTAIdleNotifier IdleNotifier;
        private IOTAModuleServices ModuleServices;
        private IOTAMessageService MessageService;
        private IOTAProject Project;
        private ITrayArea TrayArea;
        private int TrayAreaPersonalityPanel;
        private int TrayAreaPanel;
        private bool Idled;
        private string CurrentProjectPath;
        private IOTAMainMenuService MainMenuService;
        private IOTAMenuItem MenuItemOptionsSets;

        /// <summary>
        /// The instance is not stored; the IDE services keep it reachable through the handlers its
        /// constructor subscribes.
        /// </summary>
        public static void IDERegister()
        {
            new TIDEPlugin();
        }

        public TIDEPlugin()
        {
            InitializeComponent();
            this.Options = TOptions.Load(typeof(TOptions));
            MainMenuService = (IOTAMainMenuService)BorlandIDE.GetService(typeof(IOTAMainMenuService));
            // The icon is the first image of the resource image list, so InitializeComponent must
            // run before this line.
            MenuItemOptionsSets = MainMenuService.AddMenuItem("ProjectOptionsItem", OTAMenuItemLocation.otamlAfter, "ProjectOptionsSetsItem", "&Options Sets...[]", (ImageList.Images[0] as Bitmap).GetHbitmap());
            // When no item can be placed after the Project Options item and AddMenuItem returns
            // null, the item goes after the dependencies item instead.
            if (MenuItemOptionsSets == null)
                MenuItemOptionsSets = MainMenuService.AddMenuItem("ProjectDependenciesItem", OTAMenuItemLocation.otamlAfter, "ProjectOptionsSetsItem", "&Options Sets...[]", (ImageList.Images[0] as Bitmap).GetHbitmap());
            MenuItemOptionsSets.Category = "Project";
            ShutdownWizard = new TShutdownWizard();
            OTAService = (IOTAService)BorlandIDE.GetService(typeof(IOTAService));
            IdleNotifier = (IOTAIdleNotifier)BorlandIDE.GetService(typeof(IOTAIdleNotifier));
            ModuleServices = (IOTAModuleServices)BorlandIDE.GetService(typeof(IOTAModuleServices));
            MessageService = (IOTAMessageService)BorlandIDE.GetService(typeof(IOTAMessageService));
            ShutdownWizard.IDEShutdown += new EventHandler(IDEShutdownHandler);
            IdleNotifier.Idle += new EventHandler(IdleHandler);
            OTAService.FileNotification += new FileNotificationHandler(FileNotificationHandler);
            MenuItemOptionsSets.Executed += new EventHandler(OnMenuExecutedOptionsSets);
            // Project is still null here, so this sync always runs; TrayAreaUpdate does nothing
            // yet because Idled is false, so the panel indices set below are not read before they
            // become -1.
            OTAProjectSync(ModuleServices.ActiveProject, null);
            // -1 marks a panel not yet added to the status area.
            TrayAreaPersonalityPanel = -1;
            TrayAreaPanel = -1;
            Idled = false;
        }

        private void InitializeComponent()
        {
            components = new Container();
            ResourceManager Resources = new ResourceManager(typeof(TIDEPlugin));
            ImageList = new ImageList(components);
            ImageList.ImageSize = new Size(16, 16);
            ImageList.ImageStream = Resources.GetObject("ImageList.ImageStream") as ImageListStreamer;
            ImageList.TransparentColor = Color.Transparent;
        }

        protected override void Dispose(bool Disposing)
        {
            if (Disposing && components != null)
                components.Dispose();
            base.Dispose(Disposing);
        }

        /// <summary>
        /// Forwards dialog messages to the IDE message view under the "Options Sets" group and
        /// brings that view up.
        /// </summary>
        private void SetsDialogMessageHandler(object Sender, TSetsDialogMessageEventArgs Args)
        {
            MessageService.AddToolMessage("", Args.Message, "Options Sets", 0, 0);
            MessageService.ShowMessageView(null);
        }

        /// <summary>
        /// Shows the set name and the personality in two panels of the IDE's status area, made on
        /// first use; the status area is only there from the first idle on, and the panels only when
        /// the options ask for the tray area injector.
        /// </summary>
        private void TrayAreaUpdate(string SetName, string Personality)
        {
            if (Idled)
            {
                // The COM tray object is only made once the IDE has gone idle.
                if (TrayArea == null)
                    TrayArea = new TrayAreaClass();
                if (Options.TrayAreaInjector)
                {
                    // The first call adds the panel and keeps its index; later calls only replace
                    // its text.
                    if (TrayAreaPanel == -1)
                        TrayAreaPanel = TrayArea.AddPanel(SetName);
                    else
                        TrayArea.SetPanelText(TrayAreaPanel, SetName);
                    if (TrayAreaPersonalityPanel == -1)
                        TrayAreaPersonalityPanel = TrayArea.AddPanel(Personality);
                    else
                        TrayArea.SetPanelText(TrayAreaPersonalityPanel, Personality);
                }
            }
        }

        /// <summary>
        /// Acts only when either project is null or the file names differ ignoring case; for
        /// example "A.dpr" against "a.DPR" compares equal and nothing changes. A passed dialog
        /// supplies the set name directly instead of a temporary one.
        /// </summary>
        private void OTAProjectSync(IOTAProject AProject, TSetsDialog SetsDialog)
        {
            if (Project == null || AProject == null || string.Compare(Project.FileName, AProject.FileName, true) != 0)
            {
                // Unhooks the old project first so a closed or replaced project no longer calls
                // into this plugin.
                if (Project != null)
                {
                    Project.Closed -= new EventHandler(ProjectClosedHandler);
                    Project.Renamed -= new EventHandler(ProjectRenamedHandler);
                    Project.BeforeSave -= new EventHandler(ProjectBeforeSaveHandler);
                }
                // Reset before assigning; with a null project the path stays empty and the item
                // stays hidden.
                CurrentProjectPath = "";
                MenuItemOptionsSets.Visible = false;
                Project = AProject;
                if (Project != null)
                {
                    CurrentProjectPath = Project.FileName;
                    Project.Closed += new EventHandler(ProjectClosedHandler);
                    Project.Renamed += new EventHandler(ProjectRenamedHandler);
                    Project.BeforeSave += new EventHandler(ProjectBeforeSaveHandler);
                    MenuItemOptionsSets.Visible = true;
                    // Only Delphi and Delphi for .NET projects enable the item; other projects get
                    // an empty bracket and only their personality in the status area.
                    MenuItemOptionsSets.Enabled = Project.Personality == OTAIDEPersonalities.sDelphiPersonality
                        || Project.Personality == OTAIDEPersonalities.sDelphiDotNetPersonality;
                    if (!MenuItemOptionsSets.Enabled)
                    {
                        MenuItemOptionsSets.Text = "&Options Sets...[]";
                        TrayAreaUpdate("", Project.Personality);
                    }
                    else if (SetsDialog != null)
                    {
                        MenuItemOptionsSets.Text = string.Format("&Options Sets...[{0}]", SetsDialog.CurrentSetName);
                        TrayAreaUpdate(SetsDialog.CurrentSetName, Project.Personality);
                    }
                    else
                    {
                        // Built only to read the project's current set name, then disposed.
                        TSetsDialog Dialog = new TSetsDialog(Project.FileName, Project.ProjectOptions, new TSetsDialogMessageEvent(SetsDialogMessageHandler), this.Options);
                        MenuItemOptionsSets.Text = string.Format("&Options Sets...[{0}]", Dialog.CurrentSetName);
                        TrayAreaUpdate(Dialog.CurrentSetName, Project.Personality);
                        Dialog.Dispose();
                    }
                }
                else
                {
                    MenuItemOptionsSets.Text = "&Options Sets...[]";
                    TrayAreaUpdate("", "");
                }
            }
        }

        private void IDEShutdownHandler(object Sender, EventArgs Args)
        {
            // Tray cleanup; TrayArea takes whatever the release helper leaves in the object
            // reference.
            TrayArea.RemovePanel(TrayAreaPanel);
            object ComObject = TrayArea;
            TMarshalHelper.ReleaseComObject(ref ComObject);
            TrayArea = ComObject as ITrayArea;
            // Removes the item by the name it was added under.
            MainMenuService.RemoveMenuItem("ProjectOptionsSetsItem");
            OTAService.FileNotification -= new FileNotificationHandler(FileNotificationHandler);
            IdleNotifier.Idle -= new EventHandler(IdleHandler);
            ShutdownWizard.Dispose();
        }

        /// <summary>
        /// Runs once: it unsubscribes itself and sets Idled, which lets TrayAreaUpdate work. The
        /// set name comes from the caption: "&amp;Options Sets...[Release]" split on '[' and ']'
        /// gives "&amp;Options Sets...", "Release" and "", so Parts[0] becomes "Release"; a caption
        /// without brackets leaves it empty.
        /// </summary>
        private void IdleHandler(object Sender, EventArgs Args)
        {
            if (!Idled)
            {
                IdleNotifier.Idle -= new EventHandler(IdleHandler);
                Idled = true;
                string[] Parts = MenuItemOptionsSets.Text.Split(new char[] { '[', ']' });
                Parts[0] = "";
                if (Parts.Length > 1)
                    Parts[0] = Parts[1];
                if (Project != null)
                    TrayAreaUpdate(Parts[0], Project.Personality);
                else
                    TrayAreaUpdate(Parts[0], "");
            }
        }

        private void ProjectClosedHandler(object Sender, EventArgs Args)
        {
            // Null clears the current project, unhooks its handlers and hides the menu item.
            OTAProjectSync(null, null);
        }

        private void ProjectRenamedHandler(object Sender, EventArgs Args)
        {
            // Needs the old path: a dialog built for the new file name, without project options,
            // is told the previous path through Rename, then the stored path follows the new name
            // so a later rename starts from it.
            if (Project != null && !string.IsNullOrEmpty(CurrentProjectPath))
            {
                TSetsDialog Dialog = new TSetsDialog(Project.FileName, null, new TSetsDialogMessageEvent(SetsDialogMessageHandler), this.Options);
                Dialog.Rename(CurrentProjectPath);
                Dialog.Dispose();
                CurrentProjectPath = Project.FileName;
            }
        }

        private void ProjectBeforeSaveHandler(object Sender, EventArgs Args)
        {
            // Picks up the active project if none is tracked yet.
            if (Project == null)
                OTAProjectSync(ModuleServices.ActiveProject, null);
            // Syncs the sets only when the options are marked modified and the item is enabled,
            // that is, for a Delphi personality.
            if (Project != null && Project.ProjectOptions.ModifiedState && MenuItemOptionsSets.Enabled)
            {
                TSetsDialog Dialog = new TSetsDialog(Project.FileName, Project.ProjectOptions, new TSetsDialogMessageEvent(SetsDialogMessageHandler), this.Options);
                Dialog.Syncronize();
                Dialog.Dispose();
            }
        }

        private void FileNotificationHandler(object Sender, FileNotificationEventArgs Args)
        {
            // Other file notifications are ignored.
            if (Args.NotifyCode == OTAFileNotification.ofnActiveProjectChanged)
                OTAProjectSync(ModuleServices.ActiveProject, null);
        }

        private void OnMenuExecutedOptionsSets(object Sender, EventArgs Args)
        {
            if (Project == null)
                OTAProjectSync(ModuleServices.ActiveProject, null);
            if (Project != null)
            {
                // Pending option changes are saved first; DoEvents processes waiting window
                // messages before the dialog opens.
                if (Project.ProjectOptions.ModifiedState)
                {
                    ModuleServices.SaveAll();
                    Application.DoEvents();
                }
                TSetsDialog Dialog = new TSetsDialog(Project.FileName, Project.ProjectOptions, new TSetsDialogMessageEvent(SetsDialogMessageHandler), this.Options);
                // OK saves all modules again; either way the caption and panels then show the
                // dialog's current set name.
                if (Dialog.ShowDialog() == DialogResult.OK)
                    ModuleServices.SaveAll();
                MenuItemOptionsSets.Text = string.Format("&Options Sets...[{0}]", Dialog.CurrentSetName);
                TrayAreaUpdate(Dialog.CurrentSetName, Project.Personality);
                Dialog.Dispose();
            }
            else
            {
                // Without a project the dialog still opens, under a placeholder name and with no
                // project options.
                TSetsDialog Dialog = new TSetsDialog("<No Open Project>", null, new TSetsDialogMessageEvent(SetsDialogMessageHandler), this.Options);
                Dialog.ShowDialog();
                Dialog.Dispose();
            }
        }
    }

    #endregion
}

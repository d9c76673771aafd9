/*
 * Adds a Dynamic Error Insight submenu to the IDE's Project menu. It holds a Check item that
 * mirrors and toggles the IDE's EditorOptionsErrorInsight option, and a Dynamic Mode item. In
 * dynamic mode, an active-project change turns checking off and the next compile turns it back on.
 * The constructor reads the options, builds the menu, registers a shutdown wizard and subscribes
 * to the IDE services. The first idle event shows the state in a tray panel, and each later change
 * updates it. When the wizard's Destroyed call raises IDEShutdown, the handler removes the panel,
 * the menu items and the subscriptions.
 */
using IDEPlugin.Units;
using Borland.Delphi;
using Borland.Delphi.Units;
using Borland.Studio.ToolsAPI;
using Commons.Utils.Units;
using Options;
using Options.Units;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IDEPlugin
{
  [TUnitName("IDEPlugin")]
  public partial class TIDEPlugin : Component
  {
    [CLSCompliant(false)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class __AliasType1 : Borland.Delphi.__AliasType
    {
      public __AliasType1()
      {
        FInstanceTypeHandle = typeof(TIDEPlugin).TypeHandle;
      }
      static __AliasType1()
      {
        trTIDEPlugin = new __AliasType1();
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TIDEPlugin).TypeHandle);
      }
      public virtual object __CreateInstance()
      {
        object result = new TIDEPlugin();
        return result;
      }
    }
    private IContainer components;
    private ImageList ImageList;
    private TOptions Options;
    private TShutdownWizard ShutdownWizard;
    private IOTAService OTAService;
    private IOTAModuleServices ModuleServices;
    private IOTAIdleNotifier IdleNotifier;
    private TrayAreaInjector.ITrayArea TrayArea;
    /// <summary>
    /// Index of the tray panel, or -1 while no panel has been added. The constructor sets -1, and
    /// TrayAreaUpdate adds the panel the first time it shows the state.
    /// </summary>
    private int TrayAreaPanel;
    /// <summary>
    /// Set by the first idle event so that the tray setup in IdleHandler runs only once.
    /// </summary>
    private bool Idled;
    private IOTAMainMenuService MainMenuService;
    private IOTAMenuItem MainMenuItem;
    private IOTAMenuItem MenuItemDynamicEnabled;
    private IOTAMenuItem MenuItemCheck;
    private void InitializeComponent()
    {
      components = new Container();
      ResourceManager resources = new ResourceManager(typeof(TIDEPlugin));
      ImageList = new ImageList(components);
      ImageList.ImageSize = new System.Drawing.Size(16, 16);
      ImageList.ImageStream = (resources.GetObject("ImageList.ImageStream") as ImageListStreamer);
      ImageList.TransparentColor = System.Drawing.Color.Transparent;
    }
    protected override void Dispose(bool Disposing)
    {
      if (Disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(Disposing);
    }
    /// <summary>
    /// Runs once, when the shutdown wizard is destroyed. It undoes everything the constructor and
    /// TrayAreaUpdate set up, then frees the wizard itself.
    /// </summary>
    private void IDEShutdownHandler(object Sender, EventArgs Args)
    {
      TrayArea.RemovePanel(TrayAreaPanel);
      object Ref = TrayArea;
      // The helper releases the COM tray object and nulls Ref. The next line therefore leaves
      // TrayArea null, so the tray object is not used after release.
      Commons.Utils.TMarshalHelper.ReleaseComObject(null, ref Ref);
      TrayArea = Ref as TrayAreaInjector.ITrayArea;
      // The two child items are removed before "DEInsightItem", the parent they were added under.
      MainMenuService.RemoveMenuItem("DEInsightCheckItem");
      MainMenuService.RemoveMenuItem("DEInsightDynamicEnableItem");
      MainMenuService.RemoveMenuItem("DEInsightItem");
      OTAService.AfterCompile -= AfterCompileHandler;
      OTAService.FileNotification -= FileNotificationHandler;
      IdleNotifier.Idle -= IdleHandler;
      ShutdownWizard.Free();
    }
    private void IdleHandler(object Sender, EventArgs Args)
    {
      // The handler unsubscribes itself on the first idle. The Idled flag also stops a second run
      // if another idle call still arrives, so the tray shows the state once the IDE is idle
      // rather than during construction.
      if (!Idled)
      {
        IdleNotifier.Idle -= IdleHandler;
        Idled = true;
        TrayAreaUpdate(MenuItemCheck.Checked);
      }
    }
    private void FileNotificationHandler(object Sender, FileNotificationEventArgs Args)
    {
      // Package install or uninstall, or an opened file, makes the handler re-apply the configured
      // shortcut. With Keys.None, the Check item keeps whatever shortcut the IDE gives it.
      if (Args.NotifyCode == OTAFileNotification.ofnPackageInstalled || Args.NotifyCode == OTAFileNotification.ofnPackageUninstalled || Args.NotifyCode == OTAFileNotification.ofnFileOpened)
      {
        if (Options.ItemCheckShortcut != Keys.None)
          MenuItemCheck.Shortcut = KeyToShortCut(Options.ItemCheckShortcut);
      }
      else if (Args.NotifyCode == OTAFileNotification.ofnActiveProjectChanged && MenuItemDynamicEnabled.Checked && MenuItemCheck.Checked)
      {
        MenuItemCheck.Checked = false;
        IOTAEnvironmentOptions EnvironmentOptions = OTAService.EnvironmentOptions;
        EnvironmentOptions.SetOptionValue("EditorOptionsErrorInsight", false);
        TrayAreaUpdate(MenuItemCheck.Checked);
      }
    }
    private void AfterCompileHandler(object Sender, AfterCompileEventArgs Args)
    {
      // The other half of the dynamic mode: checking that an active project change turned off comes
      // back on once the project is compiled.
      if (MenuItemDynamicEnabled.Checked && !MenuItemCheck.Checked)
      {
        // The menu check, the IDE option and the tray text are all switched on together, mirroring
        // the switch-off done on a project change.
        MenuItemCheck.Checked = true;
        IOTAEnvironmentOptions EnvironmentOptions = OTAService.EnvironmentOptions;
        EnvironmentOptions.SetOptionValue("EditorOptionsErrorInsight", true);
        TrayAreaUpdate(MenuItemCheck.Checked);
      }
    }
    private void OnMenuExecutedDynamicEnabled(object Sender, EventArgs Args)
    {
      // Only the check mark changes here. The file-notification and after-compile handlers read it
      // when their events arrive, and nothing here writes it back to Options.
      MenuItemDynamicEnabled.Checked = !MenuItemDynamicEnabled.Checked;
    }
    private void OnMenuExecutedCheck(object Sender, EventArgs Args)
    {
      int Limit;
      int I;
      // The new check state is written to the IDE option and the tray.
      MenuItemCheck.Checked = !MenuItemCheck.Checked;
      IOTAEnvironmentOptions EnvironmentOptions = OTAService.EnvironmentOptions;
      EnvironmentOptions.SetOptionValue("EditorOptionsErrorInsight", MenuItemCheck.Checked);
      TrayAreaUpdate(MenuItemCheck.Checked);
      // With no current module, nothing is marked modified.
      IOTAModule CurrentModule = ModuleServices.CurrentModule;
      if (CurrentModule != null)
      {
        I = 0;
        Limit = CurrentModule.ModuleFileCount - 1;
        if (Limit >= I)
        {
          Limit++;
          do
          {
            IOTAEditor Current = CurrentModule.ModuleFileEditors(I);
            if (Current is IOTASourceEditor)
            {
              IOTASourceEditor SourceEditor = (Current as IOTASourceEditor);
              // Only the first source editor of the module is marked modified; the break stops the
              // search there.
              SourceEditor.MarkModified();
              break;
            }
            I++;
          }
          while (I != Limit);
        }
      }
    }
    public static void IDERegister()
    {
      // The instance is not stored here; the constructor does all the registration.
      new TIDEPlugin();
    }
    public TIDEPlugin()
    {
      // InitializeComponent must run first, because the Check item below takes ImageList.Images[0]
      // as its bitmap.
      InitializeComponent();
      Options = TOptions.Load(TOptions.__AliasType2.trTOptions);
      MainMenuService = (IOTAMainMenuService)Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(IOTAMainMenuService));
      // The parent item "DEInsightItem" is added before the Project compile item, and it must
      // exist before the two child items that name it as their parent.
      MainMenuItem = MainMenuService.AddMenuItem("ProjectCompileItem", OTAMenuItemLocation.otamlBefore, "DEInsightItem", "&Dynamic Error Insight");
      MainMenuItem.Category = "Project";
      MenuItemDynamicEnabled = MainMenuService.AddMenuItem("DEInsightItem", OTAMenuItemLocation.otamlChild, "DEInsightDynamicEnableItem", "&Dynamic Mode Enable");
      MenuItemDynamicEnabled.Category = "Project";
      // The dynamic mode starts from the loaded options, while the Check state comes from the
      // IDE's own option below.
      MenuItemDynamicEnabled.Checked = Options.DynamicEnabledDefault;
      MenuItemCheck = MainMenuService.AddMenuItem("DEInsightItem", OTAMenuItemLocation.otamlChild, "DEInsightCheckItem", "&Check", (ImageList.Images[0] as System.Drawing.Bitmap).GetHbitmap());
      MenuItemCheck.Category = "Project";
      ShutdownWizard = new TShutdownWizard();
      OTAService = (IOTAService)Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(IOTAService));
      IOTAEnvironmentOptions EnvironmentOptions = OTAService.EnvironmentOptions;
      // GetOptionValue returns an object, which is unboxed to bool here.
      MenuItemCheck.Checked = (bool)EnvironmentOptions.GetOptionValue("EditorOptionsErrorInsight");
      ModuleServices = (IOTAModuleServices)Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(IOTAModuleServices));
      IdleNotifier = (IOTAIdleNotifier)Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(IOTAIdleNotifier));
      ShutdownWizard.IDEShutdown += new EventHandler(IDEShutdownHandler);
      IdleNotifier.Idle += new EventHandler(IdleHandler);
      OTAService.FileNotification += new FileNotificationHandler(FileNotificationHandler);
      OTAService.AfterCompile += new AfterCompileHandler(AfterCompileHandler);
      MenuItemDynamicEnabled.Executed += new EventHandler(OnMenuExecutedDynamicEnabled);
      MenuItemCheck.Executed += new EventHandler(OnMenuExecutedCheck);
      // The tray panel is not created here. TrayAreaUpdate adds it on the first update after the
      // IDE is idle.
      TrayAreaPanel = -1;
      Idled = false;
    }
    /// <summary>
    /// Builds a shortcut integer from Keys. Control adds 0x4000, Shift adds 0x2000 and Alt adds
    /// 0x8000, and Keys.KeyCode strips the modifier bits before the key code is ORed in. For
    /// example, Ctrl+Shift+E gives 0x4000 | 0x2000 | 0x45 = 0x6045.
    /// </summary>
    private static int KeyToShortCut(Keys ShortCut)
    {
      int Result = 0;
      if ((ShortCut & Keys.Control) != 0)
      {
        Result |= 0x4000;
      }
      if ((ShortCut & Keys.Shift) != 0)
      {
        Result |= 0x2000;
      }
      if ((ShortCut & Keys.Alt) != 0)
      {
        Result |= 0x8000;
      }
      ShortCut &= Keys.KeyCode;
      Result |= Convert.ToInt32(ShortCut);
      return Result;
    }
    /// <summary>
    /// Shows the checking state in a panel of the IDE's tray when the options' TrayAreaInjector is
    /// set; the panel is added on the first call that shows it. The tray itself is taken on the
    /// first call in any case, as shutdown removes the panel (-1: none) from it.
    /// </summary>
    private void TrayAreaUpdate(bool Checked)
    {
      string Text;
      if (TrayArea == null)
        TrayArea = new TrayAreaInjector.TrayAreaClass();
      // The tray object is created above even when TrayAreaInjector is off, so shutdown always has
      // a tray to release.
      if (Options.TrayAreaInjector)
      {
        if (Checked)
          Text = "Error Insight: On";
        else
          Text = "Error Insight: Off";
        if (TrayAreaPanel == -1)
          TrayAreaPanel = TrayArea.AddPanel(Text);
        else
          TrayArea.SetPanelText(TrayAreaPanel, Text);
      }
    }
    static TIDEPlugin()
    {
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Units.IDEPlugin).TypeHandle);
    }
    public partial class TShutdownWizard : IOTAWizard, IDisposable
    {
      [CLSCompliant(false)]
      [System.Runtime.InteropServices.ComVisible(false)]
      public partial class __AliasType3 : Borland.Delphi.__AliasType
      {
        public __AliasType3()
        {
          FInstanceTypeHandle = typeof(TIDEPlugin.TShutdownWizard).TypeHandle;
        }
        static __AliasType3()
        {
          trTShutdownWizard = new __AliasType3();
          System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TIDEPlugin.TShutdownWizard).TypeHandle);
        }
        public virtual object __CreateInstance()
        {
          object result = new TIDEPlugin.TShutdownWizard();
          return result;
        }
      }
      /// <summary>
      /// Guards Dispose so that the wizard is removed from the service at most once.
      /// </summary>
      protected internal bool Disposed_;
      /// <summary>
      /// Index returned by AddWizard. Dispose needs it to remove this wizard again.
      /// </summary>
      private int WizardIndex;
      private IOTAWizardService Service;
      private EventHandler FIDEShutdown;
      /// <summary>
      /// The wizard exists only to learn about shutdown, so Execute does nothing.
      /// </summary>
      public void Execute()
      {
      }
      /// <summary>
      /// The wizard service calls Destroyed when it destroys the wizard. This turns that call into
      /// the IDEShutdown event and does nothing when no handler is attached.
      /// </summary>
      public void Destroyed()
      {
        if (FIDEShutdown != null)
        {
          FIDEShutdown(this, new EventArgs());
        }
      }
      [System.ComponentModel.BrowsableAttribute(false)]
      public event EventHandler IDEShutdown
      {
        // Adding and removing handlers is synchronized on the instance, so concurrent subscribers
        // cannot lose each other's delegates.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
          FIDEShutdown = (System.Delegate.Combine(FIDEShutdown, value) as EventHandler);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
          FIDEShutdown = (System.Delegate.Remove(FIDEShutdown, value) as EventHandler);
        }
      }
      public string IDString
      {
        get
        {
          // Fixed identifier under which the wizard service knows this wizard.
          string Result = "TIDEPlugin.DEInsight.TShutdownWizard";
          return Result;
        }
      }
      public string Name
      {
        get
        {
          string Result = "IDEPlugin DEInsight ShutdownWizard";
          return Result;
        }
      }
      public TShutdownWizard()
      {
        Service = (IOTAWizardService)Borland.Studio.ToolsAPI.BorlandIDE.GetService(typeof(IOTAWizardService));
        // The wizard registers itself as it is built, so creating one is enough to get the
        // Destroyed call.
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
      public void Free()
      {
        Borland.Delphi.TObjectHelper.Free(this);
      }
      [return: TAliasType(typeof(Borland.Delphi.__AliasType))]
      public Borland.Delphi.__AliasType ClassType()
      {
        return Borland.Delphi.TObjectHelper.ClassType(this);
      }
      [TMethod(4u)]
      public static string ClassName(TIDEPlugin.TShutdownWizard.__AliasType3 Self)
      {
        return Borland.Delphi.TObjectHelper.ClassName(Self);
      }
      [TMethod(4u)]
      public static bool ClassNameIs(TIDEPlugin.TShutdownWizard.__AliasType3 Self, [In] string Name)
      {
        return Borland.Delphi.TObjectHelper.ClassNameIs(Self, Name);
      }
      [TMethod(4u)]
      [return: TAliasType(typeof(Borland.Delphi.__AliasType))]
      public static Borland.Delphi.__AliasType ClassParent(TIDEPlugin.TShutdownWizard.__AliasType3 Self)
      {
        return Borland.Delphi.TObjectHelper.ClassParent(Self);
      }
      [TMethod(4u)]
      public static Type ClassInfo(TIDEPlugin.TShutdownWizard.__AliasType3 Self)
      {
        return Borland.Delphi.TObjectHelper.ClassInfo(Self);
      }
      [TMethod(4u)]
      public static bool InheritsFrom(TIDEPlugin.TShutdownWizard.__AliasType3 Self, Borland.Delphi.__AliasType AClass)
      {
        return Borland.Delphi.TObjectHelper.InheritsFrom(Self, AClass);
      }
      [TMethod(4u)]
      public static MemberInfo MethodAddress(TIDEPlugin.TShutdownWizard.__AliasType3 Self, [In] string AName)
      {
        return Borland.Delphi.TObjectHelper.MethodAddress(Self, AName);
      }
      [TMethod(4u)]
      public static string MethodName(TIDEPlugin.TShutdownWizard.__AliasType3 Self, MemberInfo ACode)
      {
        return Borland.Delphi.TObjectHelper.MethodName(Self, ACode);
      }
      public object FieldAddress([In] string AName)
      {
        return Borland.Delphi.TObjectHelper.FieldAddress(this, AName);
      }
      public void Dispatch(ref object Message)
      {
        Borland.Delphi.TObjectHelper.Dispatch(this, ref Message);
      }
      static TShutdownWizard()
      {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Units.IDEPlugin).TypeHandle);
      }
    }
  }
}
namespace IDEPlugin.Units
{
  public sealed class IDEPlugin
  {
    static IDEPlugin()
    {
      // Runs the System, Options and InteropServices unit initializations, in that order, before
      // this unit's empty __InitSection.
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Options.Units.Options).TypeHandle);
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Commons.Utils.Units.InteropServices).TypeHandle);
      __InitSection();
    }
    public static void __InitSection()
    {
    }
    sealed class __AliasMappings
    {
      TIDEPlugin TIDEPlugin;
    }
  }
}

/*
 * Holds the plugin's options as public fields, which the inherited XML save and load read and
 * write. The fields are the default for dynamic mode, the Check item's shortcut, and whether the
 * tray panel is shown.
 */
using Commons.Units;
using Options.Units;
using Borland.Delphi;
using Borland.Delphi.Units;
using System;
using System.Windows.Forms;

namespace Options
{
  [TUnitName("Options")]
  public partial class TOptions : Commons.TSettingsObject
  {
    public bool DynamicEnabledDefault;
    public Keys ItemCheckShortcut;
    public bool TrayAreaInjector;
    [CLSCompliant(false)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class __AliasType2 : Commons.TSettingsObject.__AliasType0
    {
      public __AliasType2()
      {
        FInstanceTypeHandle = typeof(TOptions).TypeHandle;
        // Records TSettingsObject's class reference as the parent of this one.
        FClassParent = Commons.TSettingsObject.__AliasType0.trTSettingsObject;
      }
      static __AliasType2()
      {
        trTOptions = new __AliasType2();
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TOptions).TypeHandle);
      }
      public override object __CreateInstance()
      {
        object result = new TOptions();
        return result;
      }
    }
    public TOptions()
    {
      // ItemCheckShortcut starts at Keys.None, which the plugin's file-notification handler treats
      // as keeping the IDE's shortcut. Both bool fields start false.
      ItemCheckShortcut = Keys.None;
    }
    static TOptions()
    {
      // Runs the Options unit's initialization. That initialization first runs the System and
      // Settings units, so TSettingsObject's setup comes before TOptions is used.
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Units.Options).TypeHandle);
    }
  }
}
namespace Options.Units
{
  public sealed class Options
  {
    static Options()
    {
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Commons.Units.Settings).TypeHandle);
      __InitSection();
    }
    public static void __InitSection()
    {
    }
    sealed class __AliasMappings
    {
      TOptions TOptions;
    }
  }
}

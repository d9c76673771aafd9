/*
 * Adds a null-tolerant ReleaseComObject to Marshal. It releases a COM object only when the
 * reference is set, and leaves the caller's variable null in both cases.
 */
using Commons.Utils.Units;
using Borland.Delphi;
using Borland.Delphi.Units;
using System;
using System.Runtime.InteropServices;

namespace Commons.Utils
{
  [ComVisible(false)]
  [CLSCompliant(false)]
  [TClassHelper(typeof(Marshal))]
  public class TMarshalHelper : TClassHelperBase
  {
    [TMethod(36u)]
    public static int ReleaseComObject(Borland.Delphi.__AliasType Self, ref object Ref)
    {
      int result;
      if (Ref != null)
      {
        // The result is the count that Marshal.ReleaseComObject reports, or 0 for a null
        // reference, where nothing is released. Ref is cleared so the caller's variable cannot
        // reach the released object afterwards.
        result = Marshal.ReleaseComObject(Ref);
        Ref = null;
      }
      else
        result = 0;
      return result;
    }
    public TMarshalHelper()
    {
    }
  }
}
namespace Commons.Utils.Units
{
  public sealed class InteropServices
  {
    static InteropServices()
    {
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
      __InitSection();
    }
    public static void __InitSection()
    {
    }
    sealed class __AliasMappings
    {
      TMarshalHelper TMarshalHelper;
    }
  }
}

using Borland.Delphi;
using System;

namespace Commons
{
  public abstract partial class TSettingsObject
  {
    public partial class __AliasType0
    {
      /// <summary>
      /// The class reference of TSettingsObject, set by the metaclass's static constructor.
      /// </summary>
      public static __AliasType0 trTSettingsObject;
    }
  }
}

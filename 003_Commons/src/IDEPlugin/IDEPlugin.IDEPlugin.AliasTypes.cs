using Borland.Delphi;
using System;

namespace IDEPlugin
{
  public partial class TIDEPlugin
  {
    public partial class __AliasType1
    {
      /// <summary>
      /// The class reference of TIDEPlugin, set by the metaclass's static constructor.
      /// </summary>
      public static __AliasType1 trTIDEPlugin;
    }
    public partial class TShutdownWizard
    {
      public partial class __AliasType3
      {
        /// <summary>
        /// The class reference of TShutdownWizard, set by the metaclass's static constructor.
        /// </summary>
        public static __AliasType3 trTShutdownWizard;
      }
    }
  }
}

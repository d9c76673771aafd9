using Borland.Delphi;
using System;
using System.IO;

namespace Options
{
  public partial class TOptions
  {
    public partial class __AliasType2
    {
      /// <summary>
      /// The class reference of TOptions, set by the metaclass's static constructor.
      /// </summary>
      public static __AliasType2 trTOptions;
    }
    /// <summary>
    /// Reads the options of the class Self from the file next to the plugin's assembly (its path
    /// with the extension .xml); without that file the defaults of a new instance are used.
    /// </summary>
    [TMethod(4u)]
    public static TOptions Load(Commons.TSettingsObject.__AliasType0 Self)
    {
      TOptions Result;
      string FileName = Path.ChangeExtension(ClassInfo(Self).Assembly.Location, ".xml");
      if (File.Exists(FileName))
        Result = (TOptions)LoadFrom(Self, FileName);
      else
        Result = (TOptions)Self.__CreateInstance();
      return Result;
    }
  }
}

/*
 * Saves a settings object as XML to a stream, a file or an XmlDocument, and rebuilds an object of
 * a given class from the same three kinds of source. Clone is a save followed by a reload through
 * memory. The file and document forms of StoreTo go through the stream form, so each save ends in
 * XmlSerializer.Serialize. A serializer for the runtime class is built on the first save, or
 * handed over by a load, and is cached on the instance for later saves and clones. The nested
 * alias type and the static constructors connect the class to its class reference and run the
 * unit's initialization before first use.
 */
using Commons;
using Commons.Units;
using Borland.Delphi;
using Borland.Delphi.Units;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Commons
{
  [TUnitName("Commons.Settings")]
  public abstract partial class TSettingsObject : ICloneable
  {
    /// <summary>
    /// Cached serializer for the object's runtime class. It is null until the first StoreTo, or
    /// until LoadFrom sets it on the object it returns. XmlSerializer writes only public members,
    /// so this internal field is never part of the stored XML.
    /// </summary>
    internal XmlSerializer Serializer;
    public void StoreTo(Stream Stream)
    {
      if (Serializer == null)
      {
        // The serializer is built from the runtime class rather than from TSettingsObject, so the
        // public fields that a derived class declares are written too.
        Serializer = new XmlSerializer(ClassInfo(ClassType() as TSettingsObject.__AliasType0));
      }
      Serializer.Serialize(Stream, this);
    }
    public void StoreTo([In] string FileName)
    {
      // FileMode.Create creates the file if it is missing and truncates it if it exists, so a
      // shorter save leaves none of the old bytes behind.
      Stream Output = new FileStream(FileName, FileMode.Create);
      try
      {
        StoreTo(Output);
      }
      finally
      {
        Output.Close();
        Borland.Delphi.TObjectHelper.Free(Output);
      }
    }
    public void StoreTo(System.Xml.XmlDocument Node)
    {
      Stream Buffer = new MemoryStream();
      try
      {
        StoreTo(Buffer);
        // After the write, the position is at the end of the stream. Rewinding it lets Load read
        // the XML from its first byte.
        Buffer.Position = 0;
        Node.RemoveAll();
        Node.Load(Buffer);
      }
      finally
      {
        Buffer.Close();
        Borland.Delphi.TObjectHelper.Free(Buffer);
      }
    }
    [TMethod(4u)]
    public static object LoadFrom(TSettingsObject.__AliasType0 Self, Stream Stream)
    {
      // A new serializer is built on each call for the class passed as Self. That class decides
      // which type the XML is read back into.
      XmlSerializer Serializer = new XmlSerializer(ClassInfo(Self));
      System.Xml.XmlReaderSettings ReaderSettings = new System.Xml.XmlReaderSettings();
      // Ignore skips any DTD in the input instead of failing on it. The null resolver means no
      // external resource is fetched while the XML is read.
      ReaderSettings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
      ReaderSettings.XmlResolver = null;
      TSettingsObject result = (TSettingsObject)Serializer.Deserialize(System.Xml.XmlReader.Create(Stream, ReaderSettings));
      // The serializer is handed to the result, so the result's first StoreTo or Clone reuses it
      // instead of building another.
      result.Serializer = Serializer;
      return result;
    }
    [TMethod(4u)]
    public static object LoadFrom(TSettingsObject.__AliasType0 Self, [In] string FileName)
    {
      // The file is opened read-only. If the file is missing, the FileStream constructor throws
      // before the try is entered, so there is nothing to close in that case.
      Stream Input = new FileStream(FileName, FileMode.Open, FileAccess.Read);
      try
      {
        return LoadFrom(Self, Input);
      }
      finally
      {
        Input.Close();
        Borland.Delphi.TObjectHelper.Free(Input);
      }
    }
    [TMethod(4u)]
    public static object LoadFrom(TSettingsObject.__AliasType0 Self, System.Xml.XmlDocument Node)
    {
      // Delegates to the XmlNode overload, which reads the whole document through an
      // XmlNodeReader.
      object Result = LoadFrom(Self, (System.Xml.XmlNode)Node);
      return Result;
    }
    [TMethod(4u)]
    public static object LoadFrom(TSettingsObject.__AliasType0 Self, System.Xml.XmlNode Node)
    {
      XmlSerializer Serializer = new XmlSerializer(ClassInfo(Self));
      TSettingsObject result = (TSettingsObject)Serializer.Deserialize(new System.Xml.XmlNodeReader(Node));
      result.Serializer = Serializer;
      return result;
    }
    public object Clone()
    {
      // The object is written to memory and read back as a new instance. Because StoreTo runs
      // first, Serializer is set before Deserialize uses it. The copy's own Serializer stays null
      // until its first save.
      MemoryStream Buffer = new MemoryStream();
      StoreTo(Buffer);
      Buffer.Position = 0;
      TSettingsObject result = (TSettingsObject)Serializer.Deserialize(Buffer);
      Borland.Delphi.TObjectHelper.Free(Buffer);
      return result;
    }
    [CLSCompliant(false)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class __AliasType0 : Borland.Delphi.__AliasType
    {
      public __AliasType0()
      {
        FInstanceTypeHandle = typeof(TSettingsObject).TypeHandle;
      }
      static __AliasType0()
      {
        // Creates the single shared class reference trTSettingsObject, then runs TSettingsObject's
        // static constructor so that the unit initialization has run.
        trTSettingsObject = new __AliasType0();
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TSettingsObject).TypeHandle);
      }
      public virtual object __CreateInstance()
      {
        object result = Activator.CreateInstance(typeof(TSettingsObject));
        return result;
      }
    }
    public TSettingsObject()
    {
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
    public static string ClassName(TSettingsObject.__AliasType0 Self)
    {
      return Borland.Delphi.TObjectHelper.ClassName(Self);
    }
    [TMethod(4u)]
    public static bool ClassNameIs(TSettingsObject.__AliasType0 Self, [In] string Name)
    {
      return Borland.Delphi.TObjectHelper.ClassNameIs(Self, Name);
    }
    [TMethod(4u)]
    [return: TAliasType(typeof(Borland.Delphi.__AliasType))]
    public static Borland.Delphi.__AliasType ClassParent(TSettingsObject.__AliasType0 Self)
    {
      return Borland.Delphi.TObjectHelper.ClassParent(Self);
    }
    [TMethod(4u)]
    public static Type ClassInfo(TSettingsObject.__AliasType0 Self)
    {
      return Borland.Delphi.TObjectHelper.ClassInfo(Self);
    }
    [TMethod(4u)]
    public static bool InheritsFrom(TSettingsObject.__AliasType0 Self, Borland.Delphi.__AliasType AClass)
    {
      return Borland.Delphi.TObjectHelper.InheritsFrom(Self, AClass);
    }
    [TMethod(4u)]
    public static MemberInfo MethodAddress(TSettingsObject.__AliasType0 Self, [In] string AName)
    {
      return Borland.Delphi.TObjectHelper.MethodAddress(Self, AName);
    }
    [TMethod(4u)]
    public static string MethodName(TSettingsObject.__AliasType0 Self, MemberInfo ACode)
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
    static TSettingsObject()
    {
      // Runs the Settings unit's static constructor first. That constructor runs the Borland
      // System unit's initialization and then this unit's empty __InitSection.
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Units.Settings).TypeHandle);
    }
  }
  [TClassRef(typeof(TSettingsObject))]
  public class TSettingsObjectClass : TAliasTypeBase
  {
    public TSettingsObjectClass()
    {
    }
    public Type GetOriginalType()
    {
      // Maps this class-reference type back to TSettingsObject's alias type.
      Type result = typeof(TSettingsObject.__AliasType0);
      return result;
    }
  }
}
namespace Commons.Units
{
  public sealed class Settings
  {
    static Settings()
    {
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
      __InitSection();
    }
    public static void __InitSection()
    {
    }
    sealed class __AliasMappings
    {
      TSettingsObject TSettingsObject;
    }
  }
}

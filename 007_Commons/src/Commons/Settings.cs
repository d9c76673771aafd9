/*
 * Saves settings objects as XML and reads them back through XmlSerializer, for any class derived
 * from TSettingsObject. LoadFrom takes a class reference (MetaClass) that picks the type to
 * deserialize. It keeps the serializer it built on the result, so later StoreTo and Clone calls
 * reuse it; otherwise StoreTo builds one on first use. The file and XmlDocument overloads all lead
 * into the stream or node versions. The remaining members forward to the Delphi runtime helpers,
 * and the static constructors make the Settings unit's initialization run before any of this code.
 */
namespace Commons
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Xml;
    using System.Xml.Serialization;
    
    using Borland.Delphi;
    
    [Borland.Delphi.TUnitName("Commons.Settings")]
    public abstract partial class TSettingsObject : System.ICloneable
    {
        #region Fields
        /// <summary>
        /// Serializer for this object's class, created lazily by StoreTo or assigned by LoadFrom;
        /// Clone relies on the StoreTo call it makes first having set it.
        /// </summary>
        internal System.Xml.Serialization.XmlSerializer Serializer;
        
        #endregion
        
        /// <summary>
        /// The class reference of TSettingsObject and of its descendants that declare none: it holds
        /// the class it stands for, so LoadFrom builds that class.
        /// </summary>
        public class MetaClass : Borland.Delphi.__AliasType
        {
            public MetaClass() : this(typeof(TSettingsObject))
            {
            }
            
            /// <summary>
            /// Stores the handle of AClass so that this class reference stands for that type, as
            /// Options.Load does with the type it is given.
            /// </summary>
            public MetaClass(Type AClass)
            {
                this.FInstanceTypeHandle = AClass.TypeHandle;
            }
        }
        
        #region Methods
        public void StoreTo(System.IO.Stream Stream)
        {
            // Built once and kept, so repeated stores reuse the same serializer instead of
            // creating a new one each time.
            if (this.Serializer == null)
            {
                this.Serializer = new System.Xml.Serialization.XmlSerializer(ClassInfo(this.ClassType() as TSettingsObject.MetaClass));
            }
            this.Serializer.Serialize(Stream, this);
        }
        
        public void StoreTo(string FileName)
        {
            // FileMode.Create makes a new file or truncates an existing one, so the file ends up
            // holding only this object's XML.
            System.IO.Stream Stream = new System.IO.FileStream(FileName, System.IO.FileMode.Create);
            try
            {
                this.StoreTo(Stream);
            }
            finally
            {
                // Runs even when serialization throws, so the file handle is released before the
                // exception propagates.
                Stream.Close();
                Borland.Delphi.TObjectHelper.Free(Stream);
            }
        }
        
        public void StoreTo(System.Xml.XmlDocument Node)
        {
            System.IO.Stream Stream = new System.IO.MemoryStream();
            try
            {
                this.StoreTo(Stream);
                // Rewinds the buffer just written; without this, Load would start reading at the
                // end of the stream and find no document.
                Stream.Position = 0;
                // Clears the document's current content before the serialized XML is loaded into
                // it.
                Node.RemoveAll();
                Node.Load(Stream);
            }
            finally
            {
                Stream.Close();
                Borland.Delphi.TObjectHelper.Free(Stream);
            }
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static object LoadFrom(TSettingsObject.MetaClass Self, System.IO.Stream Stream)
        {
            // A new serializer for the type Self stands for; Deserialize throws
            // InvalidOperationException if the XML does not match that type.
            System.Xml.Serialization.XmlSerializer ClassSerializer = new System.Xml.Serialization.XmlSerializer(ClassInfo(Self));
            // The result keeps this serializer so its later StoreTo and Clone calls reuse it; the
            // cast on the next line assumes Self stands for TSettingsObject or a descendant.
            object Result = ClassSerializer.Deserialize(Stream);
            ((TSettingsObject)Result).Serializer = ClassSerializer;
            return Result;
        }

        [Borland.Delphi.TMethod(0x00000004)]
        public static object LoadFrom(TSettingsObject.MetaClass Self, string FileName)
        {
            // Opens for reading only; a missing file throws here, before any deserializing, and
            // Options.Load turns that into default settings.
            System.IO.Stream Stream = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            try
            {
                return LoadFrom(Self, Stream);
            }
            finally
            {
                Stream.Close();
                Borland.Delphi.TObjectHelper.Free(Stream);
            }
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static object LoadFrom(TSettingsObject.MetaClass Self, System.Xml.XmlDocument Node)
        {
            // The cast selects the XmlNode overload; without it this call would resolve to this
            // same method and recurse.
            object Result = LoadFrom(Self, (System.Xml.XmlNode)Node);
            return Result;
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static object LoadFrom(TSettingsObject.MetaClass Self, System.Xml.XmlNode Node)
        {
            System.Xml.Serialization.XmlSerializer ClassSerializer = new System.Xml.Serialization.XmlSerializer(ClassInfo(Self));
            // XmlNodeReader lets the serializer read straight from the node without first writing
            // it out as text.
            object Result = ClassSerializer.Deserialize(new System.Xml.XmlNodeReader(Node));
            ((TSettingsObject)Result).Serializer = ClassSerializer;
            return Result;
        }
        
        public object Clone()
        {
            // Deep copy by a round trip through XML: only what the serializer writes is copied, so
            // XmlIgnore fields such as TOptions.HashedIgnoreOptions come back as the constructor
            // leaves them.
            System.IO.MemoryStream Buffer = new System.IO.MemoryStream();
            this.StoreTo(Buffer);
            Buffer.Position = 0;
            // Uses the serializer that StoreTo has just ensured exists; the result is a new
            // instance of the same class.
            object Result = this.Serializer.Deserialize(Buffer);
            Borland.Delphi.TObjectHelper.Free(Buffer);
            return Result;
        }
        
        public TSettingsObject()
        {
        }
        
        public void Free()
        {
            Borland.Delphi.TObjectHelper.Free(this);
        }
        
        public Borland.Delphi.TClass ClassType()
        {
            return Borland.Delphi.TObjectHelper.ClassType(this);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static string ClassName(TSettingsObject.MetaClass Self)
        {
            return Borland.Delphi.TObjectHelper.ClassName(Self);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static bool ClassNameIs(TSettingsObject.MetaClass Self, [In] string Name)
        {
            return Borland.Delphi.TObjectHelper.ClassNameIs(Self, Name);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static Borland.Delphi.TClass ClassParent(TSettingsObject.MetaClass Self)
        {
            return Borland.Delphi.TObjectHelper.ClassParent(Self);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static Type ClassInfo(TSettingsObject.MetaClass Self)
        {
            return Borland.Delphi.TObjectHelper.ClassInfo(Self);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static bool InheritsFrom(TSettingsObject.MetaClass Self, Borland.Delphi.TClass AClass)
        {
            return Borland.Delphi.TObjectHelper.InheritsFrom(Self, AClass);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static System.Reflection.MemberInfo MethodAddress(TSettingsObject.MetaClass Self, [In] string AName)
        {
            return Borland.Delphi.TObjectHelper.MethodAddress(Self, AName);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static string MethodName(TSettingsObject.MetaClass Self, System.Reflection.MemberInfo ACode)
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
            // Makes the Settings unit's initialization, and through it the System unit's, run
            // before this class is used.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Commons.Units.Settings).TypeHandle);
        }
        #endregion
    }
}

namespace Commons
{
    using System;
    
    using Borland.Delphi;
    
    /// <summary>
    /// Class-reference alias for TSettingsObject: GetOriginalType reports TSettingsObject.MetaClass
    /// as the type it stands for.
    /// </summary>
    [Borland.Delphi.TClassRef(typeof(TSettingsObject))]
    public class TSettingsObjectClass : Borland.Delphi.TAliasTypeBase
    {
        public TSettingsObjectClass()
        {
        }
        
        public override Type GetOriginalType()
        {
            Type Result = typeof(TSettingsObject.MetaClass);
            return Result;
        }
    }
}

namespace Commons.Units
{
    /// <summary>
    /// The Settings unit; its initialization runs the runtime's System unit first.
    /// </summary>
    public sealed class Settings
    {
        static Settings()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
        }
    }
}

/*
 * Models named sets of project options for XML storage. A TProjectOption is one name/value pair, a
 * TProjectOptionsSet is a named list of them, and TProjectOptionsSets is the saved collection of
 * sets together with the name of the one last activated. Only TProjectOptionsSets derives from
 * TSettingsObject, so it is the type stored and loaded as a whole, and the others are serialized
 * inside it. XmlInclude attributes name the types held in the untyped ArrayList fields so the
 * serializer can write and read them. Each static constructor runs this unit's initialization
 * first.
 */
namespace ProjectOptionsSets
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Xml.Serialization;
    
    using Borland.Delphi;
    
    [Borland.Delphi.TUnitName("ProjectOptionsSets")]
    public partial class TProjectOption
    {
        #region Fields
        /// <summary>
        /// Option name; the lookups in Options upper-case it, so case is not significant.
        /// </summary>
        public string Name;
        /// <summary>
        /// Held as object, so any value the serializer knows how to write can be stored; null is
        /// allowed, and ConditionMatch treats two nulls as equal.
        /// </summary>
        public object Value;
        #endregion
    
        /// <summary>
        /// Class reference for TProjectOption, fixed to that type by its constructor.
        /// </summary>
        public class MetaClass : Borland.Delphi.__AliasType
        {
            public MetaClass()
            {
                this.FInstanceTypeHandle = typeof(TProjectOption).TypeHandle;
            }
        }

        #region Properties
        #endregion
        
        #region Methods
        public void Free()
        {
            Borland.Delphi.TObjectHelper.Free(this);
        }
        
        public Borland.Delphi.TClass ClassType()
        {
            return Borland.Delphi.TObjectHelper.ClassType(this);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static string ClassName(TProjectOption.MetaClass Self)
        {
            return Borland.Delphi.TObjectHelper.ClassName(Self);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static bool ClassNameIs(TProjectOption.MetaClass Self, [In] string Name)
        {
            return Borland.Delphi.TObjectHelper.ClassNameIs(Self, Name);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static Borland.Delphi.TClass ClassParent(TProjectOption.MetaClass Self)
        {
            return Borland.Delphi.TObjectHelper.ClassParent(Self);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static Type ClassInfo(TProjectOption.MetaClass Self)
        {
            return Borland.Delphi.TObjectHelper.ClassInfo(Self);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static bool InheritsFrom(TProjectOption.MetaClass Self, Borland.Delphi.TClass AClass)
        {
            return Borland.Delphi.TObjectHelper.InheritsFrom(Self, AClass);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static System.Reflection.MemberInfo MethodAddress(TProjectOption.MetaClass Self, [In] string AName)
        {
            return Borland.Delphi.TObjectHelper.MethodAddress(Self, AName);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static string MethodName(TProjectOption.MetaClass Self, System.Reflection.MemberInfo ACode)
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
        #endregion
        
        /// <summary>
        /// Runs the ProjectOptionsSets unit's initialization before this class is used.
        /// </summary>
        static TProjectOption()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ProjectOptionsSets.Units.ProjectOptionsSets).TypeHandle);
        }
        
        /// <summary>
        /// Parameterless constructor that XmlSerializer needs to create instances while reading.
        /// </summary>
        public TProjectOption()
        {
        }
    }

    
    [System.Xml.Serialization.XmlInclude(typeof(TProjectOption))]
    [Borland.Delphi.TUnitName("ProjectOptionsSets")]
    public partial class TProjectOptionsSet : System.ICloneable
    {
        #region Fields
        public string Name;
        /// <summary>
        /// TProjectOption entries; the XmlInclude on this class lets the serializer handle them
        /// even though the list is untyped.
        /// </summary>
        public ArrayList Values;
        #endregion

        public class MetaClass : Borland.Delphi.__AliasType
        {
            public MetaClass()
            {
                this.FInstanceTypeHandle = typeof(TProjectOptionsSet).TypeHandle;
            }
        }
    
        #region Properties
        #endregion
        
        #region Methods
        /// <summary>
        /// Shallow copy: the clone shares the same Values list and option objects with the
        /// original, so changing an option's Value through either one is seen by both.
        /// </summary>
        public object Clone()
        {
            object Result = base.MemberwiseClone();
            return Result;
        }
        #endregion
        
        public TProjectOptionsSet()
        {
            // Starts with an empty list and an empty name rather than null.
            this.Values = new System.Collections.ArrayList();
            this.Name = "";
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
        public static string ClassName(TProjectOptionsSet.MetaClass Self)
        {
            return Borland.Delphi.TObjectHelper.ClassName(Self);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static bool ClassNameIs(TProjectOptionsSet.MetaClass Self, [In] string Name)
        {
            return Borland.Delphi.TObjectHelper.ClassNameIs(Self, Name);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static Borland.Delphi.TClass ClassParent(TProjectOptionsSet.MetaClass Self)
        {
            return Borland.Delphi.TObjectHelper.ClassParent(Self);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static Type ClassInfo(TProjectOptionsSet.MetaClass Self)
        {
            return Borland.Delphi.TObjectHelper.ClassInfo(Self);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static bool InheritsFrom(TProjectOptionsSet.MetaClass Self, Borland.Delphi.TClass AClass)
        {
            return Borland.Delphi.TObjectHelper.InheritsFrom(Self, AClass);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static System.Reflection.MemberInfo MethodAddress(TProjectOptionsSet.MetaClass Self, [In] string AName)
        {
            return Borland.Delphi.TObjectHelper.MethodAddress(Self, AName);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static string MethodName(TProjectOptionsSet.MetaClass Self, System.Reflection.MemberInfo ACode)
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
        
        static TProjectOptionsSet()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ProjectOptionsSets.Units.ProjectOptionsSets).TypeHandle);
        }
    }

    
    [Borland.Delphi.TUnitName("ProjectOptionsSets")]
    [System.Xml.Serialization.XmlInclude(typeof(TProjectOptionsSet))]
    public partial class TProjectOptionsSets : Commons.TSettingsObject
    {
        /// <summary>
        /// Name of the last activated set; empty for a new collection.
        /// </summary>
        public string LastActivated;
        /// <summary>
        /// The TProjectOptionsSet entries; the XmlInclude on the class names their type for the
        /// serializer.
        /// </summary>
        public System.Collections.ArrayList Item;
        
        public TProjectOptionsSets()
        {
            this.Item = new System.Collections.ArrayList();
            this.LastActivated = "";
        }

        static TProjectOptionsSets()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ProjectOptionsSets.Units.ProjectOptionsSets).TypeHandle);
        }
    }
}

namespace ProjectOptionsSets.Units
{
    /// <summary>
    /// The ProjectOptionsSets unit; its initialization runs the units it uses first.
    /// </summary>
    public sealed class ProjectOptionsSets
    {
        static ProjectOptionsSets()
        {
            // The System unit initializes before Settings, whose TSettingsObject class
            // TProjectOptionsSets derives from.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Commons.Units.Settings).TypeHandle);
        }
    }
}

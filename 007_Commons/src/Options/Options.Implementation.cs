/*
 * Holds the plug-in's options and applies its release rules to a project options set. Load reads a
 * TOptions from the XML file next to the assembly of the given type, falling back to defaults, and
 * then indexes IgnoreOptions by upper-cased name. ModifyAsRelease indexes the set's current values
 * by upper-cased name and picks each TReleaseProjectOption whose conditions all match those
 * values. Only after that does it write the picked values into the set. Names and values are
 * compared without regard to case, and every condition is tested against the values as they were
 * before any change.
 */
namespace Options
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Xml.Serialization;
    
    using Borland.Delphi;
    
    [Borland.Delphi.TUnitName("Options")]
    [System.Xml.Serialization.XmlInclude(typeof(ProjectOptionsSets.TProjectOption))]
    public partial class TReleaseProjectOption
    {
        /// <summary>
        /// Name of the project option this rule sets; it is upper-cased before lookup, so case does
        /// not matter.
        /// </summary>
        public string Name;
        /// <summary>
        /// Value written into the matching project option when all of the Conditions hold.
        /// </summary>
        public object Value;
        /// <summary>
        /// TProjectOption entries that must all match the current option values; an empty list
        /// makes the rule always apply.
        /// </summary>
        public ArrayList Conditions;

        public class MetaClass : Borland.Delphi.__AliasType
        {
            public MetaClass()
            {
                this.FInstanceTypeHandle = typeof(TReleaseProjectOption).TypeHandle;
            }
        }

        /// <summary>
        /// Conditions starts empty, so a rule created or read without conditions applies
        /// unconditionally.
        /// </summary>
        public TReleaseProjectOption()
        {
            this.Conditions = new System.Collections.ArrayList();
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
        public static string ClassName(TReleaseProjectOption.MetaClass Self)
        {
            return Borland.Delphi.TObjectHelper.ClassName(Self);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static bool ClassNameIs(TReleaseProjectOption.MetaClass Self, [In] string Name)
        {
            return Borland.Delphi.TObjectHelper.ClassNameIs(Self, Name);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static Borland.Delphi.TClass ClassParent(TReleaseProjectOption.MetaClass Self)
        {
            return Borland.Delphi.TObjectHelper.ClassParent(Self);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static Type ClassInfo(TReleaseProjectOption.MetaClass Self)
        {
            return Borland.Delphi.TObjectHelper.ClassInfo(Self);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static bool InheritsFrom(TReleaseProjectOption.MetaClass Self, Borland.Delphi.TClass AClass)
        {
            return Borland.Delphi.TObjectHelper.InheritsFrom(Self, AClass);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static System.Reflection.MemberInfo MethodAddress(TReleaseProjectOption.MetaClass Self, [In] string AName)
        {
            return Borland.Delphi.TObjectHelper.MethodAddress(Self, AName);
        }
        
        [Borland.Delphi.TMethod(0x00000004)]
        public static string MethodName(TReleaseProjectOption.MetaClass Self, System.Reflection.MemberInfo ACode)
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

        #region Fields

        #endregion
        
        #region Properties
        #endregion
        
        #region Methods
        #endregion
        
        static TReleaseProjectOption()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Options.Units.Options).TypeHandle);
        }
    }

    
    [Borland.Delphi.TUnitName("Options")]
    [System.Xml.Serialization.XmlInclude(typeof(TReleaseProjectOption))]
    public partial class TOptions : Commons.TSettingsObject
    {
        #region Fields
        /// <summary>
        /// Not serialized: Load fills it from IgnoreOptions, keyed by upper-cased name.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.Collections.Hashtable HashedIgnoreOptions;
        /// <summary>
        /// Names as stored in the XML; Load copies them into HashedIgnoreOptions for
        /// case-insensitive lookup.
        /// </summary>
        public System.Collections.ArrayList IgnoreOptions;
        public bool TrayAreaInjector;
        /// <summary>
        /// TReleaseProjectOption rules applied by ModifyAsRelease; the XmlInclude on TOptions lets
        /// the serializer read and write these untyped list entries.
        /// </summary>
        public ArrayList ReleaseValues;
        #endregion
        
        #region Properties
        #endregion
        
        #region Methods
        public void ModifyAsRelease(ProjectOptionsSets.TProjectOptionsSet OptionsSet)
        {
            TModifyAsReleaseFrame Frame;
            // Snapshot of the set's values keyed by upper-cased name, which ConditionMatch reads
            // through the ref frame; duplicate names in the set make Hashtable.Add throw.
            Frame.OptionsHash = new System.Collections.Hashtable();
            System.Collections.Hashtable ChangedOptions = new System.Collections.Hashtable();
            foreach (ProjectOptionsSets.TProjectOption Option in OptionsSet.Values)
            {
                Frame.OptionsHash.Add(Option.Name.ToUpper(), Option.Value);
            }

            // Conditions are checked against the snapshot, not against ChangedOptions, so one
            // rule's value never affects another rule's conditions within this call.
            foreach (TReleaseProjectOption ReleaseOption in this.ReleaseValues)
            {
                if (ConditionsMatch(ref Frame, ReleaseOption.Conditions))
                {
                    // Two matching rules for the same name make Add throw, which leaves the set
                    // unchanged because nothing has been written yet.
                    ChangedOptions.Add(ReleaseOption.Name.ToUpper(), ReleaseOption.Value);
                }
            }

            // Example: a rule with Name 'Debug', Value false and condition 'Config' = 'RELEASE'. A
            // set holding Config='Release' and DEBUG=true ends with DEBUG=false, and its other
            // options are untouched. A rule naming an option absent from the set adds nothing.
            foreach (ProjectOptionsSets.TProjectOption Option in OptionsSet.Values)
            {
                if (ChangedOptions.Contains(Option.Name.ToUpper()))
                {
                    Option.Value = ChangedOptions[Option.Name.ToUpper()];
                }
            }

            Frame.OptionsHash.Clear();
            ChangedOptions.Clear();
        }

        /// <summary>
        /// The plug-in's options, kept next to its assembly as its path with the extension changed
        /// to .xml; no file, or one that cannot be read, gives the defaults.
        /// </summary>
        public static TOptions Load(System.Type Self)
        {
            TOptions Result;
            try
            {
                // The type given picks both the class deserialized and the file: an assembly
                // Plugin.dll is paired with Plugin.xml in the same folder.
                Result = (TOptions)LoadFrom(new Commons.TSettingsObject.MetaClass(Self), System.IO.Path.ChangeExtension(Self.Assembly.Location, ".xml"));
            }
            catch (System.Exception)
            {
                // Any failure, such as a missing file, malformed XML or a type that is not
                // TOptions, leaves the defaults set by the constructor.
                Result = new TOptions();
            }
            // HashedIgnoreOptions is XmlIgnore, so it is empty after either path and is filled
            // here; names that differ only in case keep the spelling of the last one.
            foreach (string Name in Result.IgnoreOptions)
            {
                Result.HashedIgnoreOptions[Name.ToUpper()] = Name;
            }

            return Result;
        }

        #endregion
        
        public TOptions()
        {
            // The lists start empty so that Load and ModifyAsRelease can iterate them even when
            // the XML omits them.
            this.IgnoreOptions = new System.Collections.ArrayList();
            this.ReleaseValues = new System.Collections.ArrayList();
            this.HashedIgnoreOptions = new System.Collections.Hashtable();
        }
        
        static TOptions()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Options.Units.Options).TypeHandle);
        }

        /// <summary>
        /// True only when the condition's option is in the snapshot and either both values are
        /// null, or both are non-null with equal ToString text ignoring case; for example, true and
        /// "TRUE" match.
        /// </summary>
        private static bool ConditionMatch(ref TModifyAsReleaseFrame Frame, ProjectOptionsSets.TProjectOption Condition)
        {
            bool Result;
            object Current;

            if (Frame.OptionsHash.Contains(Condition.Name.ToUpper()))
            {
                Current = Frame.OptionsHash[Condition.Name.ToUpper()];
                if (((Current == null) && (Condition.Value == null)))
                {
                    Result = true;
                }
                else if (((Current != null) ^ (Condition.Value != null)))
                {
                    Result = false;
                }
                else
                {
                    // Both values are non-null here, since the earlier branches handled every case
                    // that involves a null.
                    Result = (System.String.Compare(Current.ToString(), Condition.Value.ToString(), true) == 0);
                }
            }
            else
            {
                Result = false;
            }

            return Result;
        }
        
        /// <summary>
        /// ANDs the conditions in list order and stops at the first one that fails; an empty list
        /// gives true.
        /// </summary>
        private static bool ConditionsMatch(ref TModifyAsReleaseFrame Frame, System.Collections.ArrayList Conditions)
        {
            bool Result;
            int Ix;
            Result = true;
            for (Ix = 0; Ix <= Conditions.Count - 1; Ix++)
            {
                // Each entry is cast to TProjectOption, so any other element type throws
                // InvalidCastException.
                Result = ConditionMatch(ref Frame, (ProjectOptionsSets.TProjectOption)(Conditions[Ix]));
                if (!Result)
                {
                    break;
                }
            }

            return Result;
        }
    }
}

namespace Options.Units
{
    /// <summary>
    /// The Options unit; its initialization runs the units it uses first.
    /// </summary>
    public sealed class Options
    {
        static Options()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Commons.Units.Settings).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ProjectOptionsSets.Units.ProjectOptionsSets).TypeHandle);
        }
    }
}

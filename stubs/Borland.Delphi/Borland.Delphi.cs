// Stand-in for the runtime library of the Pascal compiler for .NET (Borland.Delphi): the attributes
// its compiler writes, the class-reference (metaclass) types and the TObject helper members that
// the parts call, written from their callers.
using System.Collections.Generic;
using System.Reflection;
using Type = System.Type;

namespace Borland.Delphi
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class TUnitNameAttribute : System.Attribute
    {
        public TUnitNameAttribute(string UnitName) { }
    }

    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class TClassRefAttribute : System.Attribute
    {
        public TClassRefAttribute(Type ClassType) { }
    }

    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class TClassHelperAttribute : System.Attribute
    {
        public TClassHelperAttribute(Type ExtendedType) { }
    }

    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class TAliasTypeAttribute : System.Attribute
    {
        public TAliasTypeAttribute(Type AliasType) { }
    }

    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class TMethodAttribute : System.Attribute
    {
        public TMethodAttribute(uint Flags) { }
    }

    /// <summary>Base of the class helpers the compiler writes.</summary>
    public class TClassHelperBase
    {
    }

    /// <summary>Base of the "class of X" type declarations; GetOriginalType names the metaclass.</summary>
    public class TAliasTypeBase
    {
        public virtual Type GetOriginalType()
        {
            return null;
        }
    }

    /// <summary>A class reference: the value that stands for a class, as TObject.ClassType gives.</summary>
    public class TClass
    {
        protected internal System.RuntimeTypeHandle FInstanceTypeHandle;
        protected internal TClass FClassParent;

        public Type InstanceType
        {
            get { return Type.GetTypeFromHandle(FInstanceTypeHandle); }
        }
    }

    /// <summary>
    /// The metaclass base the parts derive their own class references from (__AliasTypeN,
    /// ClassRef, MetaClass); a class reference of a class that declares none is one of its
    /// nearest ancestor's that does, holding the class itself.
    /// </summary>
    public class __AliasType : TClass
    {
        public virtual object __CreateInstance()
        {
            return System.Activator.CreateInstance(InstanceType);
        }
    }

    public static class TObjectHelper
    {
        static readonly Dictionary<Type, __AliasType> ClassRefs = new Dictionary<Type, __AliasType>();

        public static void Free(object Obj)
        {
            System.IDisposable Disposable = Obj as System.IDisposable;
            if (Disposable != null)
                Disposable.Dispose();
        }

        /// <summary>The class reference of a class: the nearest declared metaclass, set to that class.</summary>
        internal static __AliasType ClassOf(Type AType)
        {
            lock (ClassRefs)
            {
                __AliasType Result;
                if (ClassRefs.TryGetValue(AType, out Result))
                    return Result;
                Type Declared = null;
                for (Type T = AType; T != null && Declared == null; T = T.BaseType)
                    foreach (Type Nested in T.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                        if (typeof(__AliasType).IsAssignableFrom(Nested) && !Nested.IsAbstract
                            && Nested.GetConstructor(Type.EmptyTypes) != null)
                            Declared = Nested;
                Result = Declared == null ? new __AliasType() : (__AliasType)System.Activator.CreateInstance(Declared);
                Result.FInstanceTypeHandle = AType.TypeHandle;
                ClassRefs[AType] = Result;
                return Result;
            }
        }

        public static __AliasType ClassType(object Obj)
        {
            return ClassOf(Obj.GetType());
        }

        public static Type ClassInfo(TClass Self)
        {
            return Self.InstanceType;
        }

        public static string ClassName(TClass Self)
        {
            return Self.InstanceType.Name;
        }

        public static bool ClassNameIs(TClass Self, string Name)
        {
            return string.Equals(ClassName(Self), Name, System.StringComparison.OrdinalIgnoreCase);
        }

        public static __AliasType ClassParent(TClass Self)
        {
            if (Self.FClassParent is __AliasType)
                return (__AliasType)Self.FClassParent;
            Type Parent = Self.InstanceType.BaseType;
            return Parent == null ? null : ClassOf(Parent);
        }

        public static bool InheritsFrom(TClass Self, TClass AClass)
        {
            return AClass != null && AClass.InstanceType.IsAssignableFrom(Self.InstanceType);
        }

        public static MemberInfo MethodAddress(TClass Self, string AName)
        {
            return Self.InstanceType.GetMethod(AName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
        }

        public static string MethodName(TClass Self, MemberInfo ACode)
        {
            return ACode == null ? "" : ACode.Name;
        }

        public static object FieldAddress(object Obj, string AName)
        {
            return Obj.GetType().GetField(AName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        }

        /// <summary>No class here declares message handlers, so every message goes to TObject's
        /// DefaultHandler, which does nothing.</summary>
        public static void Dispatch(object Obj, ref object Message)
        {
        }
    }
}

namespace Borland.Delphi.Units
{
    /// <summary>The runtime's System unit: its initializer and the routines the parts call.</summary>
    public static class System
    {
        /// <summary>ParamStr(0) is the program's path, then its arguments; past the last, "".</summary>
        public static string ParamStr(int Index)
        {
            string[] Args = global::System.Environment.GetCommandLineArgs();
            return Index >= 0 && Index < Args.Length ? Args[Index] : "";
        }
    }
}

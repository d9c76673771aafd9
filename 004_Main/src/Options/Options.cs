/*
 * Holds the naming settings (prefixes, postfix flags, and lists of known types and namespaces) and
 * saves or loads them as XML through the TSettingsObject base. SetKnownType and SetKnownNamespace
 * insert, replace or remove list entries. GetHashedKnownTypes and GetHashedKnownNamespaces build
 * upper-cased lookups from the lists. Each lookup is a snapshot of the list at the time of the
 * call, so it should be rebuilt after any change.
 */
using System;
using System.Collections;
using Borland.Delphi;
using System.Xml.Serialization;

namespace Options
{
	[Serializable]
	[Borland.Delphi.TUnitNameAttribute("Options")]
	public class TSystemExtraType
	{
		public String DelphiName;
		public String Definition;
	}
	[Serializable]
	[XmlIncludeAttribute(typeof(TSystemExtraType))]
	[Borland.Delphi.TUnitNameAttribute("Options")]
	public class TKnownType
	{
		public String NETName;
		public String DelphiName;
		public Boolean Exclude;
	}
	[Serializable]
	[XmlIncludeAttribute(typeof(TKnownType))]
	[Borland.Delphi.TUnitNameAttribute("Options")]
	public class TKnownNamespace
	{
		public String Name;
		public String Prefix;
		public Boolean Exclude;
	}
	[Borland.Delphi.TUnitNameAttribute("Options")]
	[XmlIncludeAttribute(typeof(TKnownNamespace))]
	public class TOptions : Commons.TSettingsObject
	{
		/// <summary>
		/// The lists start empty, so entries can be added even when no settings file has been
		/// loaded.
		/// </summary>
		public TOptions()
		{
			this.SystemExtraTypes = new ArrayList();
			this.KnownTypes = new ArrayList();
			this.KnownNamespaces = new ArrayList();
			this.ClassPrefix = "T";
			this.RecordPrefix = "R";
			this.EnumeratedPrefix = "T";
			this.ExceptionPrefix = "E";
			this.RemoveExceptionPostfix = true;
			this.RemoveClassPostfix = true;
			this.DoNotRenameAttributes = true;
			this.FullOptionsInUnits = false;
		}

		public String ClassPrefix;
		public String RecordPrefix;
		public String EnumeratedPrefix;
		public String ExceptionPrefix;
		public Boolean RemoveExceptionPostfix;
		public Boolean RemoveClassPostfix;
		public Boolean DoNotRenameAttributes;
		public Boolean FullOptionsInUnits;
		public ArrayList SystemExtraTypes;
		public ArrayList KnownTypes;
		public ArrayList KnownNamespaces;

		/// <summary>
		/// The settings path is the executable path with its extension changed to .xml (Tool.exe
		/// becomes Tool.xml), the same path Store writes to.
		/// </summary>
		internal static TOptions Load()
		{
			return (TOptions) Commons.TSettingsObject.LoadFrom(typeof(TOptions), System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, ".xml")); 
		}

		internal void Store()
		{
			this.StoreTo(System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, ".xml"));
		}

		/// <summary>
		/// Finds the first entry whose NETName matches, ignoring case. An entry is kept only if
		/// DelphiName is non-empty or Exclude is true. Otherwise any match is removed and nothing
		/// is added, so SetKnownType("system.object", "", false) deletes a "System.Object" entry.
		/// </summary>
		public void SetKnownType(String NETName, String DelphiName, Boolean Exclude)
		{
			Int32 Index;
			Int32 x;
			Index = -1;
			x = 0;
			while (Index < 0 && x < KnownTypes.Count)
			{
				if (String.Compare(((TKnownType) KnownTypes[x]).NETName, NETName, true) == 0)
					Index = x;
				else
					x ++;
			}
			TKnownType KnownType = null;
			// The record is built only when it will be stored.
			if (!String.IsNullOrEmpty(DelphiName) || Exclude)
			{
				KnownType = new TKnownType();
				KnownType.NETName = NETName;
				KnownType.DelphiName = DelphiName;
				KnownType.Exclude = Exclude;
			}
			if (Index >= 0)
			{
				if (!String.IsNullOrEmpty(DelphiName) || Exclude)
					this.KnownTypes[Index] = KnownType;
				else
					this.KnownTypes.RemoveAt(Index);
			}
			else if (!String.IsNullOrEmpty(DelphiName) || Exclude)
			{
				this.KnownTypes.Add(KnownType);
			}
		}

		/// <summary>
		/// Same upsert-or-remove rules as SetKnownType, matched on Name, with Prefix playing the
		/// part of DelphiName.
		/// </summary>
		public void SetKnownNamespace(String Name, String Prefix, Boolean Exclude)
		{
			Int32 Index;
			Int32 x;
			Index = -1;
			x = 0;
			while (Index < 0 && x < KnownNamespaces.Count)
			{
				if (String.Compare(((TKnownNamespace) KnownNamespaces[x]).Name, Name, true) == 0)
					Index = x;
				else
					x ++;
			}
			TKnownNamespace KnownNamespace = null;
			if (!String.IsNullOrEmpty(Prefix) || Exclude)
			{
				KnownNamespace = new TKnownNamespace();
				KnownNamespace.Name = Name;
				KnownNamespace.Prefix = Prefix;
				KnownNamespace.Exclude = Exclude;
			}
			if (Index >= 0)
			{
				if (!String.IsNullOrEmpty(Prefix) || Exclude)
					this.KnownNamespaces[Index] = KnownNamespace;
				else
					this.KnownNamespaces.RemoveAt(Index);
			}
			else if (!String.IsNullOrEmpty(Prefix) || Exclude)
			{
				this.KnownNamespaces.Add(KnownNamespace);
			}
		}

		/// <summary>
		/// Keys are upper-cased NETName values. Hashtable.Add throws on a duplicate key, so two
		/// entries differing only in case make this fail.
		/// </summary>
		public System.Collections.Hashtable GetHashedKnownTypes()
		{
			System.Int32 y;
			System.Int32 x;
			System.Collections.Hashtable Result = new System.Collections.Hashtable();
			x = 0;
			y = KnownTypes.Count - 1;
			if (y >= x)
			{
				// Raising y to Count makes the loop visit indices 0 to Count-1. With Count 3, y
				// goes from 2 to 3 and indices 0, 1 and 2 are added. The check above returns an
				// empty table for an empty list.
				y ++;
				do
				{
					Result.Add(((TKnownType) KnownTypes[x]).NETName.ToUpper(), KnownTypes[x]);
					x ++;
				} while (!(x == y));
			}
			return Result;
		}

		public System.Collections.Hashtable GetHashedKnownNamespaces()
		{
			System.Int32 y;
			System.Int32 x;
			System.Collections.Hashtable Result = new System.Collections.Hashtable();
			x = 0;
			y = KnownNamespaces.Count - 1;
			if (y >= x)
			{
				y ++;
				do
				{
					// Keys are upper-cased namespace Names, with the same duplicate-key rule as
					// the type lookup.
					Result.Add(((TKnownNamespace) KnownNamespaces[x]).Name.ToUpper(), KnownNamespaces[x]);
					x ++;
				} while (!(x == y));
			}
			return Result;
		}
	}
}

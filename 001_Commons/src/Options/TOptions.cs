/*
 * Holds the plug-in options, which are stored as XML through TSettingsObject. Load reads them from
 * a file next to the assembly, or falls back to the constructor defaults when there is none. It
 * then rebuilds the fields marked XmlIgnore, which are never saved: the indent string, the prefix
 * unit postfix, and a map from each upper-case namespace to its original spelling. Dispose clears
 * that map only once.
 */
using System;
using System.Runtime;
using System.Windows.Forms;
using Borland.Delphi;

namespace Options
{
	[TUnitNameAttribute("Options")]
	public class TOptions: Commons.TSettingsObject, IDisposable {
		public TOptions()
		{
			// XmlSerializer also runs this constructor before it reads a file, so elements missing
			// from the file keep these defaults.
			KnownNamespaceHash = new System.Collections.Hashtable();
			ClassPrefix = "T";
			Indent = 2;
			AddPrefixDefault = true;
			RemoveUnprefixedDefault = false;
			PrefixUnitPath = "";
			TypeListPath = "";
			ItemInterfaceShortcut = Keys.None;
			ItemImplementationShortcut = Keys.None;
			ItemRemoveNonPrefixShortCut = Keys.None;
			ItemFindNamespacesShortCut = Keys.None;
		}
		
		public virtual void Dispose()
		{
			if (!Disposed_)
				{
				KnownNamespaceHash.Clear();
				Disposed_ = true;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute]
		public string UnitPostfix;
		[System.Xml.Serialization.XmlIgnoreAttribute]
		public string UsesIndent;
		public string ClassPrefix;
		public int Indent;
		public bool AddPrefixDefault;
		public bool RemoveUnprefixedDefault;
		public string PrefixUnitPath;
		public string TypeListPath;
		public Keys ItemInterfaceShortcut;
		public Keys ItemImplementationShortcut;
		public Keys ItemRemoveNonPrefixShortCut;
		public Keys ItemFindNamespacesShortCut;
		[System.Xml.Serialization.XmlIgnoreAttribute]
		public System.Collections.Hashtable KnownNamespaceHash;
		public bool TrayAreaInjector;
		protected internal bool Disposed_;
		
		[CLSCompliantAttribute(false)]
		public new class ClassRef: Commons.TSettingsObject.ClassRef {
			/// <summary>
			/// This shared instance is the class reference passed to Load.
			/// </summary>
			public static ClassRef Instance = new ClassRef();
			
			public ClassRef()
			{
				FInstanceTypeHandle = typeof(TOptions).TypeHandle;
			}
		}
		
		/// <summary>
		/// Loads the options file next to the plug-in assembly (the defaults when there is none)
		/// and fills the XmlIgnore fields from it: the indent, the prefix unit postfix and the
		/// upper-case namespaces that have a prefix unit "Namespace.Prefix.pas" in PrefixUnitPath.
		/// </summary>
		[TMethodAttribute(4u)]
		public static TOptions Load(ClassRef Self)
		{
			TOptions Result;
			// For example, an assembly "Plugin.dll" gives "Plugin.xml" in the same folder.
			string FileName = System.IO.Path.ChangeExtension(typeof(TOptions).Assembly.Location, ".xml");
			
			if (System.IO.File.Exists(FileName))
				Result = LoadFrom(Self, FileName) as TOptions;
			else
				Result = Self.__CreateInstance() as TOptions;
			// An Indent of 2 gives a string of two spaces.
			Result.UsesIndent = new string(' ', Result.Indent);
			Result.UnitPostfix = "." + Result.ClassPrefix;
			if (Result.PrefixUnitPath != "" && System.IO.Directory.Exists(Result.PrefixUnitPath))
				foreach (string UnitFile in System.IO.Directory.GetFiles(Result.PrefixUnitPath, "*" + Result.UnitPostfix + ".pas")) {
					string Namespace = System.IO.Path.GetFileNameWithoutExtension(UnitFile);
					// With ClassPrefix "T", the postfix is ".T" and the file pattern is "*.T.pas".
					// A file "Sys.Forms.T.pas" loses its extension to give "Sys.Forms.T", and
					// cutting the last 2 characters gives "Sys.Forms", stored under "SYS.FORMS".
					Namespace = Namespace.Substring(0, Namespace.Length - Result.UnitPostfix.Length);
					Result.KnownNamespaceHash[Namespace.ToUpper()] = Namespace;
				}
			return Result;
		}
	}
}

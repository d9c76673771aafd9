/*
 * Keeps a list of "Type,Namespace" lines, stored as XML, and hashes it into a map from each
 * upper-case type name to a comma-separated list of its namespaces. Load reads the file and then
 * hashes it. KnownTypeHash is not saved, so Hash must run again after KnownTypes changes.
 */
using System;
using System.Runtime;
using System.Windows.Forms;
using Borland.Delphi;

namespace TypeList
{
	[TUnitNameAttribute("TypeList")]
	public class TTypeList: Commons.TSettingsObject, IDisposable {
		private void Hash()
		{
			string line;
			string[] pair;
			string others;
			
			KnownTypeHash.Clear();
			
			int TempNum1 = 0;
			int TempNum2 = KnownTypes.Count - 1;
			int I = TempNum1;
			if (I <= TempNum2){
			TempNum2++;
				do {
					line = (string)KnownTypes[I];
					pair = line.Split(',');
					// For example, "TList,Sys.A" then "TList,Sys.B" give TLIST as "Sys.B,Sys.A",
					// because later entries go in front. A namespace that is already present,
					// compared ignoring case, is skipped.
					others = (string)KnownTypeHash[pair[0].ToUpper()];
					if (Equals(others, null))
						KnownTypeHash[pair[0].ToUpper()] = pair[1];
					else if (Array.IndexOf(others.ToUpper().Split(','), pair[1].ToUpper()) < 0)
						KnownTypeHash[pair[0].ToUpper()] = pair[1] + "," + others;
					I++;
				} while (I != TempNum2);
			}
		}
		
		public TTypeList()
		{
			KnownTypeHash = new System.Collections.Hashtable();
			KnownTypes = new System.Collections.ArrayList();
		}
		
		public virtual void Dispose()
		{
			if (!Disposed_)
				{
				KnownTypeHash.Clear();
				KnownTypes.Clear();
				Disposed_ = true;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute]
		public System.Collections.Hashtable KnownTypeHash;
		public System.Collections.ArrayList KnownTypes;
		protected internal bool Disposed_;
		
		[CLSCompliantAttribute(false)]
		public new class ClassRef: Commons.TSettingsObject.ClassRef {
			public static ClassRef Instance = new ClassRef();
			
			public ClassRef()
			{
				FInstanceTypeHandle = typeof(TTypeList).TypeHandle;
			}
		}
		
		/// <summary>
		/// Loads the type list file and hashes it; an empty path, or a file that cannot be read,
		/// gives an empty list.
		/// </summary>
		[TMethodAttribute(4u)]
		public static TTypeList Load(ClassRef Self, string Path)
		{
			TTypeList Result;
			
			try {
				Result = LoadFrom(Self, Path) as TTypeList;
				Result.Hash();
			} catch (Exception) {
				Result = Self.__CreateInstance() as TTypeList;
			}
			return Result;
		}
	}
}

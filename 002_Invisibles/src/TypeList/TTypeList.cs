/*
 * Keeps a serialized list of "type,namespace" strings and, after loading, an index from each
 * upper-cased type name to a comma-separated list of its namespaces. The index is not serialized,
 * so Load reads the list through TSettingsObject and then rebuilds it with Hash. An empty path or
 * any failure while loading yields an empty list.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;
using Borland.Delphi;
using Commons;

namespace TypeList
{
	/// <summary>
	/// XML-stored list of "type,namespace" entries with a lookup by upper-cased type name.
	/// </summary>
	[Borland.Delphi.TUnitNameAttribute("TypeList")]
	public partial class TTypeList : TSettingsObject, System.IDisposable
	{
		[XmlIgnore]
		public Hashtable KnownTypeHash;
		public ArrayList KnownTypes;
		protected internal bool Disposed_;
		private void Hash()
		{
			string[] Parts;
			string Namespaces;
			int C;
			int I;
			string Entry;
			KnownTypeHash.Clear();
			C = KnownTypes.Count - 1;
			for (I = 0; I <= C; I += 1)
			{
				Entry = (string)(KnownTypes[I]);
				// Only the first two comma-separated parts are used. An entry without a comma
				// makes Parts[1] throw, and Load turns that into an empty list.
				Parts = Entry.Split(',');
				Namespaces = (string)(KnownTypeHash[Parts[0].ToUpper()]);
				if (Namespaces == null)
				{
					KnownTypeHash[Parts[0].ToUpper()] = Parts[1];
				}
				else
				{
					// Only a namespace equal to one already listed is skipped.
					if (Array.IndexOf(Namespaces.ToUpper().Split(','), Parts[1].ToUpper()) < 0)
					{
						// Newer namespaces go first, e.g. "B" then "A" gives "A,B".
						KnownTypeHash[Parts[0].ToUpper()] = String.Concat(Parts[1], String.Concat(",", Namespaces));
					};
				};
			};
		}

		public static TTypeList Load(System.Type Self, string Path)
		{ 
			TTypeList Result;
			if (Path == null || Path.Length == 0)
			{
				Result = new TTypeList();
			}
			else
			{
				try
				{
					Result = (TTypeList)(TSettingsObject.LoadFrom(typeof(TTypeList), Path));
					Result.Hash();
				}
				catch (Exception)
				{
					Result = new TTypeList();
				}
			}
			return Result;
		}

		public TTypeList() : base()
		{
			KnownTypeHash = new System.Collections.Hashtable();
			KnownTypes = new System.Collections.ArrayList();
		}

		public virtual void Dispose()
		{
			// The flag makes repeated Dispose calls do nothing.
			if (!Disposed_)
			{
				KnownTypeHash.Clear();
				KnownTypes.Clear();
				Disposed_ = true;
			};
		}
	}
}

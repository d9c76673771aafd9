using System;
using System.IO;
using System.Windows.Forms;
using Borland.Delphi;
using Commons;

namespace Options
{
	[TUnitNameAttribute("Options")]
	public class TOptions : TSettingsObject
	{
		/// <summary>
		/// Stored next to the executable, as its path with the extension changed to .xml; the
		/// constructor's values stand for any that the file lacks.
		/// </summary>
		public bool AppDataClear;
		/// <summary>Folder names that are listed as a whole (&lt;dir&gt;/*.*) and not searched.</summary>
		public string[] KnownDirectoryArray;
		/// <summary>The masks of Filters, one an entry; empty when Filters holds none.</summary>
		[System.Xml.Serialization.XmlIgnoreAttribute]
		public string[] FilterArray;
		private string FFilters;

		/// <summary>The text of the filter box: file masks separated by ';'.</summary>
		public string Filters
		{
			get { return FFilters; }
			set
			{
				FFilters = value;
				System.Collections.ArrayList Masks = new System.Collections.ArrayList();
				foreach (string Mask in (value != null ? value : "").Split(';'))
					if (Mask.Trim() != "")
						Masks.Add(Mask.Trim());
				FilterArray = (string[]) Masks.ToArray(typeof(string));
			}
		}

		public TOptions() : base()
		{
			AppDataClear = false;
			Filters = "*.~*;*.dcuil;*.dcpil;*.pdb;*.rsp;*.identcache;*.bdsproj.local";
			KnownDirectoryArray = new string[] { "__history", "bin", "obj" };
		}

		/// <summary>True when the last folder name of Path is one of KnownDirectoryArray (any case).</summary>
		public bool IsKnownDirectory(string Path)
		{
			string Name = System.IO.Path.GetFileName(Path);
			foreach (string KnownDirectory in KnownDirectoryArray)
				if (string.Compare(KnownDirectory, Name, true) == 0)
					return true;
			return false;
		}

		[CLSCompliantAttribute(false)]
		public new class ClassRef : TSettingsObject.ClassRef
		{
			public static ClassRef Instance = new ClassRef();

			public ClassRef()
			{
				FInstanceTypeHandle = typeof(TOptions).TypeHandle;
			}
		}

		[TMethodAttribute(4u)]
		public static TOptions Load(ClassRef Self)
		{
			TOptions Result;
			// A missing or unreadable file gives the defaults.
			try
			{
				Result = LoadFrom(Self, Path.ChangeExtension(Application.ExecutablePath, ".xml")) as TOptions;
			}
			catch (Exception)
			{
				Result = Self.__CreateInstance() as TOptions;
			}
			return Result;
		}

		public void Store()
		{
			this.StoreTo(Path.ChangeExtension(Application.ExecutablePath, ".xml"));
		}
	}

	[TUnitNameAttribute("Options")]
	public class TApplicationSts : TSettingsObject
	{
		/// <summary>
		/// Window state for each user, kept in the local app-data folder as ProductName.xml.
		/// </summary>
		public System.Drawing.Size MainFormSize;

		public TApplicationSts() : base()
		{
			this.MainFormSize = new System.Drawing.Size(600, 400);
		}

		[CLSCompliantAttribute(false)]
		public new class ClassRef : TSettingsObject.ClassRef
		{
			public static ClassRef Instance = new ClassRef();

			public ClassRef()
			{
				FInstanceTypeHandle = typeof(TApplicationSts).TypeHandle;
			}
		}

		[TMethodAttribute(4u)]
		public static TApplicationSts Load(ClassRef Self)
		{
			TApplicationSts Result;
			// Missing or unreadable settings give the default window size.
			try
			{
				Result = LoadFrom(Self, String.Concat(Application.LocalUserAppDataPath, Path.DirectorySeparatorChar.ToString(), Application.ProductName + ".xml")) as TApplicationSts;
			}
			catch (Exception)
			{
				Result = Self.__CreateInstance() as TApplicationSts;
			}
			return Result;
		}

		public void Store()
		{
			this.StoreTo(String.Concat(Application.LocalUserAppDataPath, Path.DirectorySeparatorChar.ToString(), Application.ProductName + ".xml"));
		}
	}
}

/*
 * Defines two settings types that persist through TSettingsObject. Per-user application state is
 * stored in the local application-data folder under the product name plus ".xml", and options are
 * stored next to the executable. Each Load falls back to a freshly constructed object on any
 * exception, such as a missing or malformed file, so callers always get an instance.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Commons;

namespace Options
{
	[Borland.Delphi.TUnitNameAttribute("Options")]
	public class TApplicationSts : TSettingsObject
	{
		public System.Drawing.Size MainFormSize;
		public string Target;
		public int ErrorN;
		public bool Begin;
		public bool End;

		public static TApplicationSts Load(System.Type Self)
		{
			TApplicationSts Result;
			try
			{
				Result = (TApplicationSts)(TSettingsObject.LoadFrom(typeof(TApplicationSts), String.Concat(String.Concat(System.Windows.Forms.Application.LocalUserAppDataPath, System.IO.Path.DirectorySeparatorChar.ToString()), System.Windows.Forms.Application.ProductName + ".xml")));
			}
			catch (Exception)
			{
				Result = new TApplicationSts();
			}
			return Result;
		}

		public void Store()
		{
			this.StoreTo(String.Concat(String.Concat(System.Windows.Forms.Application.LocalUserAppDataPath, System.IO.Path.DirectorySeparatorChar.ToString()), System.Windows.Forms.Application.ProductName + ".xml"));
		}

		public TApplicationSts() : base()
		{
			// This default size remains when the file is absent or has no MainFormSize element,
			// since XmlSerializer builds the object through this constructor first.
			this.MainFormSize.Width = 530;
			this.MainFormSize.Height = 500;
		}
	}

	[Borland.Delphi.TUnitNameAttribute("Options")]
	public class TOptions : TSettingsObject
	{
		public string TypeListPath;

		public static TOptions Load(System.Type Self)
		{
			TOptions Result;
			try
			{
				// For example, an executable App.exe reads App.xml in the same folder.
				Result = (TOptions)(TSettingsObject.LoadFrom(typeof(TOptions), Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, ".xml")));
			}
			catch (Exception)
			{
				Result = new TOptions();
			}
			return Result;
		}

		public void Store()
		{
			this.StoreTo(Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, ".xml"));
		}

		public TOptions() : base()
		{
		}
	}
}

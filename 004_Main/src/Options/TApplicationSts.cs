using System;
using System.Drawing;
using System.Windows.Forms;
using Commons;

namespace Options
{
	/// <summary>
	/// Heights of the assemblies panel and the namespaces panel of the main window.
	/// </summary>
	public struct TPanelHeights
	{
		public int Assemblies;
		public int Namespaces;
	}

	[Borland.Delphi.TUnitNameAttribute("Options")]
	public class TApplicationSts : TSettingsObject
	{
		/// <summary>
		/// Window state for each user, kept in the local app-data folder as ProductName.xml.
		/// </summary>
		public Size MainFormSize;
		public TPanelHeights PanelHeights;

		public static TApplicationSts Load()
		{
			TApplicationSts Result;
			// Missing or unreadable settings give the designer's sizes.
			try
			{
				Result = (TApplicationSts) TSettingsObject.LoadFrom(typeof(TApplicationSts), String.Concat(Application.LocalUserAppDataPath, System.IO.Path.DirectorySeparatorChar.ToString(), Application.ProductName + ".xml"));
			}
			catch (Exception)
			{
				Result = new TApplicationSts();
			}
			return Result;
		}

		public void Store()
		{
			this.StoreTo(String.Concat(Application.LocalUserAppDataPath, System.IO.Path.DirectorySeparatorChar.ToString(), Application.ProductName + ".xml"));
		}

		public TApplicationSts() : base()
		{
			this.MainFormSize = new Size(656, 564);
			this.PanelHeights.Assemblies = 56;
			this.PanelHeights.Namespaces = 124;
		}
	}
}

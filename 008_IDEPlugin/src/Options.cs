using System;
using System.IO;
using System.Windows.Forms;
using Commons;

namespace Options {

	/// <summary>
	/// The plug-in's options, kept next to its assembly as its path with the extension changed to
	/// .xml.
	/// </summary>
	[Borland.Delphi.TUnitNameAttribute("Options")]
	public class TOptions : TSettingsObject {
		/// <summary>
		/// Shortcuts of the Make Region and Remove Region items; Keys.None leaves the item's
		/// shortcut alone.
		/// </summary>
		public Keys ItemAddShortcut;
		public Keys ItemRemoveShortcut;

		public static TOptions Load(System.Type Self) {
			TOptions Result;
			try {
				Result = (TOptions)(TSettingsObject.LoadFrom(typeof(TOptions), Path.ChangeExtension(typeof(TOptions).Assembly.Location, ".xml")));
			}
			catch (Exception) {
				// No file, or one that cannot be read, gives the defaults.
				Result = new TOptions();
			}
			return Result;
		}

		public TOptions() : base() {
			ItemAddShortcut = Keys.None;
			ItemRemoveShortcut = Keys.None;
		}
	}
}

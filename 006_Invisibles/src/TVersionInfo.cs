/*
 * Reads a file's version resource through FileVersionInfo and exposes its fields as read-only
 * string properties, plus two numeric records for the product and file versions. Every load goes
 * through GetVersionInfo, which does nothing unless Enabled is true, and SetFileName calls
 * ClearProperties before it. The parameterless constructor enables the component and loads from
 * ParamStr(0) at once, while the designer constructor leaves it disabled. Callers must therefore
 * set Enabled to true before assigning FileName, because a FileName assigned while disabled is
 * discarded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Borland.Delphi;
using Borland.Delphi.Units;
namespace Invisibles
{ 
	/// <summary>
	/// Sequential layout of four ints with 4-byte packing. Size=0 leaves the size to the runtime,
	/// which is 16 bytes here.
	/// </summary>
	[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=0, Pack=4)]
	public struct TVersionNumberRecord
	{   
		/// <summary>
		/// GetVersionInfo fills MajVer, MinVer, RelVer and BldVer from the major, minor, private
		/// and build parts, in that order.
		/// </summary>
		public int MajVer;
		public int MinVer;
		public int RelVer;
		public int BldVer;
		
		/// <summary>
		/// Forces the class constructor of Invisibles.Units.VersionInfo to run before the record is
		/// first used.
		/// </summary>
		static TVersionNumberRecord()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Invisibles.Units.VersionInfo).TypeHandle);
		}
	}
	/// <summary>
    /// Summary description for TVersionInfo.
    /// </summary>
    [ToolboxBitmap(typeof(TVersionInfo),"TVersionInfo.bmp")]
    [Borland.Delphi.TUnitName("Invisibles.VersionInfo")]
    public class TVersionInfo : System.ComponentModel.Component
    {
        /// <summary>
        /// Created by InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.Container Components = null;
        public TVersionInfo()
        { 
            InitializeComponent();
            // Enabled is set before GetVersionInfo, so an instance built this way holds its
            // version data as soon as construction ends.
            FEnabled = true;
            FFileName = "";
            ClearProperties();
            GetVersionInfo( Borland.Delphi.Units.System.ParamStr(0) );  
        }
        
        public TVersionInfo(System.ComponentModel.IContainer Container)
        {   
            ///// Required for Windows.Forms Class Composition Designer support
            Container.Add(this);
            InitializeComponent();
            // Enabled stays false, so the GetVersionInfo call below returns without reading
            // anything and all strings remain empty.
            FEnabled = false;
            FFileName = "";
            ClearProperties();
            GetVersionInfo(Borland.Delphi.Units.System.ParamStr(0));
        }
        
        protected override void Dispose( bool Disposing )
        {
            // Components is disposed only on an explicit Dispose, not during finalization.
            if( Disposing )
            {
                if (Components != null) 
                {
                    Components.Dispose();
                }
            }
            base.Dispose( Disposing );
        }
        
		private void InitializeComponent()
        {
			this.Components = new System.ComponentModel.Container();
        }
		internal bool FEnabled;
		
		/// <summary>
		/// Matches the designer constructor, which starts disabled; the parameterless constructor
		/// starts enabled instead.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behaviour")]
		[Browsable(true)]
		[Description("Enabled this before setting FileName")]
        public bool Enabled
        {
        	get
			{
				bool Result = FEnabled;
				return Result;
			}
			set
			{
				FEnabled = value;
		    }
        }
		internal string FFileName;
		
		[Browsable(true)]
		[Category("Misc")]
		[Description("File name of file to find")]
		public  string FileName
		{
			get
			{
				string Result = FFileName;
				return Result;
			}
			set
			{
				SetFileName(value);
		    }
		}
        /// <summary>
        /// While disabled, the new name is dropped and not stored. When enabled, the strings are
        /// cleared and reloaded, and GetVersionInfo then replaces FFileName with only the file-name
        /// part.
        /// </summary>
        internal void SetFileName(string sFileName)
		{
			if (FEnabled)
			{
				FFileName = sFileName;
				ClearProperties();
				GetVersionInfo(FFileName);
			}
		}
		internal string FCompanyName;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Company Name Company Name in version info of exe ")]
		public  string CompanyName
		{
			get
			{
				string Result = FCompanyName;
				return Result;
			}
		}
		internal string FFileDescription;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("File Description in version info of exe")]
		public  string FileDescription
		{
			get
			{
				string Result = FFileDescription;
				return Result;
			}
		}
		internal string FFileVersion;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("File Version in version info of exe")]
		public  string FileVersion
		{
			get
			{
				string Result = FFileVersion;
				return Result;
			}
		}
		internal string FInternalName;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Internal Name in version info of exe")]
		public  string InternalName
		{
			get
			{
				string Result = FInternalName;
				return Result;
			}
		}
		internal string FLanguage;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Language in version info of exe")]
		public  string Language
		{
			get
			{
				string Result = FLanguage;
				return Result;
			}
		}
		internal string FLegalCopyright;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Legal Copyright in version info of exe")]
		public  string LegalCopyright
		{
			get
			{
				string Result = FLegalCopyright;
				return Result;
			}
		}
		internal string FLegalTrademarks;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Legal Trademarks in version info of exe")]
		public  string LegalTrademarks
		{
			get
			{
				string Result = FLegalTrademarks;
				return Result;
			}
		}
		internal string FOriginalFileName;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Original File Name in version info of exe")]
		public  string OriginalFileName
		{
			get
			{
				string Result = FOriginalFileName;
				return Result;
			}
		}
		internal string FProductName;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Product Name in version info of exe")]
		public  string ProductName
		{
			get
			{
				string Result = FProductName;
				return Result;
			}
		}
		internal string FProductVersion;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Product Version in version info of exe")]
		public  string ProductVersion
		{
			get
			{
				string Result = FProductVersion;
				return Result;
			}
		}
		internal string FComments;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Comments in version info of exe")]
		public  string Comments
		{
			get
			{
				string Result = FComments;
				return Result;
			}
		}
		internal string FMajorVersion;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Major Version no of version info of exe")]
		public  string MajorVersion
		{
			get
			{
				string Result = FMajorVersion;
				return Result;
			}
		}
		internal string FMinorVersion;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Minor Version no of version info of exe")]
		public  string MinorVersion
		{
			get
			{
				string Result = FMinorVersion;
				return Result;
			}
		}
		internal string FRelease;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Release No of version info of exe")]
		public  string Release
		{
			get
			{
				string Result = FRelease;
				return Result;
			}
		}
		internal string FBuild;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Build No of version info of exe")]
		public  string Build
		{
			get
			{
				string Result = FBuild;
				return Result;
			}
		}
		/// <summary>
		/// The getter returns a copy of the struct, so changing the returned record leaves the
		/// component unchanged.
		/// </summary>
		internal TVersionNumberRecord FProductVersionNum;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("Product Version as Number record in version info of exe")]
		public  TVersionNumberRecord ProductVersionNum
		{
			get
			{
				TVersionNumberRecord Result = FProductVersionNum;
				return Result;
			}
		}
		internal TVersionNumberRecord FFileVersionNum;
		
		[Browsable(true)]
		[Category("Info - ReadOnly")]
		[Description("File Version as Number record in version info of exe")]
		public  TVersionNumberRecord FileVersionNum
		{
			get
			{
				TVersionNumberRecord Result = FFileVersionNum;
				return Result;
			}
		}
		/// <summary>
		/// return Temp path
		/// </summary>
		internal string GetWinTempPath()
		{
			string Result;
			// Looked up on every read and never cached. Path.GetTempPath returns a path that ends
			// in a directory separator.
			Result = Path.GetTempPath();
			return Result;
		}
		[Browsable(true)]
		public  string WinTempPath
		{
			get
			{
				string Result = GetWinTempPath();
				return Result;
			}
		}
		/// <summary>
		/// gets version info of a exe
		/// If FEnabled = true, FileName Property must be set before doing anything.
		/// once done, version info will be filled with appropiate information found.
		/// </summary>
		public void GetVersionInfo(string strFileName)
		{	   
			// Reads the Enabled property, so a disabled component keeps whatever values it already
			// had.
			if (Enabled)
			{	 
				TVersionNumberRecord VInfo;
				// Keeps only the file-name part: a path ending in "bin\app.exe" stores "app.exe".
				// The full path is used only for the lookup below.
				FFileName = Path.GetFileName(strFileName);
				// GetFullPath resolves a relative name against the current directory.
				// FileVersionInfo.GetVersionInfo throws FileNotFoundException when the file does
				// not exist.
				FileVersionInfo FI = FileVersionInfo.GetVersionInfo(Path.GetFullPath(strFileName));
				FProductName = FI.ProductName; 
				FFileDescription = FI.FileDescription; 
				FFileVersion = FI.FileVersion; 
				FComments = FI.Comments;  
				FCompanyName = FI.CompanyName;  
				FLegalCopyright = FI.LegalCopyright; 
				FLegalTrademarks = FI.LegalTrademarks; 
				FInternalName = FI.InternalName; 
				FLanguage = FI.Language; 
				FOriginalFileName = FI.OriginalFilename; 
				FProductVersion = FI.ProductVersion; 
				FMajorVersion = FI.FileMajorPart.ToString(); 
				FMinorVersion = FI.FileMinorPart.ToString(); 
				FRelease = FI.FilePrivatePart.ToString(); 
				FBuild = FI.FileBuildPart.ToString();   
				VInfo.MajVer = FI.ProductMajorPart; 
				VInfo.MinVer = FI.ProductMinorPart; 
				VInfo.RelVer = FI.ProductPrivatePart; 
				VInfo.BldVer = FI.ProductBuildPart; 
				// Assigning the struct copies it, so reusing VInfo for the file parts below leaves
				// FProductVersionNum unchanged.
				FProductVersionNum = VInfo;  
				VInfo.MajVer = FI.FileMajorPart; 
				VInfo.MinVer = FI.FileMinorPart;
				VInfo.RelVer = FI.FilePrivatePart; 
				VInfo.BldVer = FI.FileBuildPart; 
				FFileVersionNum = VInfo;
			}
		}
	
		/// <summary>
		/// clears all properties 
		/// </summary>
		public void ClearProperties()
		{
			// Only the string fields are reset; FFileName and the two number records keep their
			// previous values.
			FProductName = "";
			FFileDescription = "";
			FFileVersion = "";
			FComments = "";
			FCompanyName = "";
			FLegalCopyright = "";
			FLegalTrademarks = "";
			FInternalName = "";
			FLanguage = "";
			FOriginalFileName = "";
			FProductVersion = "";
			FMajorVersion = "";
			FMinorVersion = "";
			FRelease = "";
			FBuild = "";
		}
		
		static TVersionInfo()
		{
			// Forces the class constructor of Invisibles.Units.VersionInfo to run before this
			// component type is first used.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Invisibles.Units.VersionInfo).TypeHandle);
		}
	}
}

using System;
using System.Xml.Serialization;
using Borland.Delphi;

namespace BorlandProjectSettings
{
	/// <summary>
	/// A .bdsproj project file: root BorlandProject, whose DelphiDotNet.Personality element holds the
	/// FileList of the project's File entries. Elements not named here are skipped on load.
	/// </summary>
	[TUnitNameAttribute("BorlandProjectSettings")]
	[XmlRoot("BorlandProject")]
	public class TBorlandProject : Commons.TSettingsObject
	{
		[XmlElement("DelphiDotNet.Personality")]
		public TPersonality DelphiDotNet;

		/// <summary>A project without the personality element has an empty one.</summary>
		public TBorlandProject() : base()
		{
			DelphiDotNet = new TPersonality();
		}

		[CLSCompliantAttribute(false)]
		public new class ClassRef : Commons.TSettingsObject.ClassRef
		{
			public static ClassRef Instance = new ClassRef();

			public ClassRef()
			{
				FInstanceTypeHandle = typeof(TBorlandProject).TypeHandle;
			}
		}
	}

	[TUnitNameAttribute("BorlandProjectSettings")]
	public class TPersonality
	{
		[XmlArrayItem("File")]
		public TFileInfo[] FileList;
	}

	/// <summary>A File entry: a unit or form of the project has no ContainerId, a reference has one.</summary>
	[TUnitNameAttribute("BorlandProjectSettings")]
	public class TFileInfo
	{
		[XmlAttribute]
		public string FileName;
		[XmlAttribute]
		public string ContainerId;
	}
}

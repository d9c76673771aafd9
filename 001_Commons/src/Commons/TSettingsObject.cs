/*
 * Saves and loads settings objects as XML with an XmlSerializer, to and from a stream, a file or
 * an XmlDocument, and clones them by a round trip through memory. The serializer is built for the
 * object's runtime class and cached in the Serializer field. LoadFrom sets that field on the
 * object it returns, and StoreTo creates it when it is missing. The file and document overloads
 * wrap the stream overloads, and each frees its stream in a finally block.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Windows.Forms;
using Borland.Delphi;

namespace Commons
{
	[TClassRefAttribute(typeof(TSettingsObject))]
	public class TSettingsObjectClass: TAliasTypeBase {
		public TSettingsObjectClass()
		{
		}
		
		/// <summary>
		/// Returns the type of the base class reference, not of TSettingsObject itself.
		/// </summary>
		public Type GetOriginalType()
		{
			Type result;
			result = typeof(TSettingsObject.ClassRef);
			return result;
		}
	}
	
	[TUnitNameAttribute("Commons.Settings")]
	public abstract partial class TSettingsObject: ICloneable {
		public void StoreTo(System.IO.Stream Stream)
		{
			// The serializer is built from the object's own runtime class, so the fields of a
			// subclass are written too. An object that came from LoadFrom already has one.
			if (Equals(Serializer, null))
				Serializer = new System.Xml.Serialization.XmlSerializer(ClassInfo(TObjectHelper.ClassType(this) as ClassRef));
			Serializer.Serialize(Stream, this);
		}
		
		public void StoreTo([In] string FileName)
		{
			// FileMode.Create overwrites an existing file or makes a new one.
			System.IO.Stream Stream = new System.IO.FileStream(FileName, System.IO.FileMode.Create);
			try {
				StoreTo(Stream);
			} finally {
				Stream.Close();
				TObjectHelper.Free(Stream);
			}
		}

		public void StoreTo(System.Xml.XmlDocument Node)
		{
			System.IO.Stream Stream = new System.IO.MemoryStream();
			try {
				StoreTo(Stream);
				// The stream is rewound so that Load reads the XML just written from its start.
				Stream.Seek(0, System.IO.SeekOrigin.Begin);
				// The old content is cleared before the new XML is loaded into the same document
				// object.
				Node.RemoveAll();
				Node.Load(Stream);
			} finally {
				Stream.Close();
				TObjectHelper.Free(Stream);
			}
		}
		
		[TMethodAttribute(4u)]
		public static object LoadFrom(ClassRef Self, System.IO.Stream Stream)
		{
			object result;
			System.Xml.Serialization.XmlSerializer Serializer;
			
			// The serializer is built for the class given by Self, so the XML root must match that
			// class. It is kept on the result for later StoreTo and Clone calls.
			Serializer = new System.Xml.Serialization.XmlSerializer(ClassInfo(Self));
			result = Serializer.Deserialize(Stream);
			(result as TSettingsObject).Serializer = Serializer;
			return result;
		}
		
		[TMethodAttribute(4u)]
		public static object LoadFrom(ClassRef Self, [In] string FileName)
		{
			object result;
			System.IO.Stream Stream;
			
			Stream = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			try{
				result = LoadFrom(Self, Stream);
			} finally {
				Stream.Close();
				TObjectHelper.Free(Stream);
			}
			return result;
		}
		
		[TMethodAttribute(4u)]
		public static object LoadFrom(ClassRef Self, System.Xml.XmlDocument Node)
		{
			object result;
			
			// The cast selects the XmlNode overload; without it this call would resolve back to
			// this same method.
			result = LoadFrom(Self, (System.Xml.XmlNode)Node);
			return result;
		}
		
		[TMethodAttribute(4u)]
		public static object LoadFrom(ClassRef Self, System.Xml.XmlNode Node)
		{
			object result;
			System.Xml.Serialization.XmlSerializer Serializer;
			
			Serializer = new System.Xml.Serialization.XmlSerializer(ClassInfo(Self));
			// XmlNodeReader lets the serializer read straight from the node, without first turning
			// it back into text.
			result = (Serializer.Deserialize(new System.Xml.XmlNodeReader(Node)));
			(result as TSettingsObject).Serializer = Serializer;
			return result;
		}
		
		public object Clone()
		{
			object result;
			System.IO.MemoryStream Stream;
			
			Stream = new System.IO.MemoryStream();
			try{
				// StoreTo sets Serializer if it is null, so the Deserialize below always has one.
				// Only what XmlSerializer writes is copied, so XmlIgnore fields take their
				// constructor values in the clone.
				StoreTo(Stream);
				Stream.Seek(0, System.IO.SeekOrigin.Begin);
				result = Serializer.Deserialize(Stream);
			} finally {
				TObjectHelper.Free(Stream);
			}
			return result;
		}
		
		/// <summary>
		/// This field is internal, so XmlSerializer, which writes only public members, never stores
		/// it.
		/// </summary>
		internal System.Xml.Serialization.XmlSerializer Serializer;
		
		/// <summary>
		/// The class reference (metaclass) of TSettingsObject. A subclass declares its own nested
		/// ClassRef, derived from its parent's, that holds the subclass and has an Instance;
		/// TObjectHelper.ClassType gives that one for an object of the subclass.
		/// </summary>
		[CLSCompliantAttribute(false)]
		public class ClassRef: Borland.Delphi.__AliasType {
			public ClassRef()
			{
				FInstanceTypeHandle = typeof(TSettingsObject).TypeHandle;
			}
		}
		
		[TMethodAttribute(4u)]
		public static Type ClassInfo(ClassRef Self)
		{
			// Maps the class reference to the System.Type that the serializers are built for.
			return TObjectHelper.ClassInfo(Self);
		}
		
		public void Free()
		{
			TObjectHelper.Free(this);
		}
	}
}

/*
 * Persists settings objects as XML through XmlSerializer, to a stream, a file or an XmlDocument,
 * and reads them back with the matching static LoadFrom overloads. The serializer for the concrete
 * type is cached in Serializer: StoreTo creates it on first use and LoadFrom sets it on the loaded
 * object. Clone makes a deep copy by a round trip through memory, so only the members
 * XmlSerializer writes carry over.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Commons
{
	[Borland.Delphi.TUnitNameAttribute("Commons.Settings")]
	public abstract class TSettingsObject : System.ICloneable
	{
		internal XmlSerializer Serializer;
		public void StoreTo(System.IO.Stream Stream)
		{
			if (Serializer == null)
			{
				Serializer = new System.Xml.Serialization.XmlSerializer(this.GetType());
			};
			Serializer.Serialize(Stream, this);
		}

		public void StoreTo(string FileName)
		{ 
			Stream StoreStream;
			// FileMode.Create replaces any existing file.
			StoreStream = new System.IO.FileStream(FileName, System.IO.FileMode.Create);
			try
			{
				StoreTo(StoreStream);
			}
			finally
			{
				StoreStream.Close();
				StoreStream.Dispose();
			}
		}

		public void StoreTo(XmlDocument Node)
		{ 
			System.IO.Stream MemStream;
			MemStream = new System.IO.MemoryStream();
			try
			{
				StoreTo(MemStream);
				// Rewinding is needed, or Load would start reading at the end of the stream.
				MemStream.Position = 0L;
				Node.RemoveAll();
				Node.Load(MemStream);
			}
			finally
			{
				MemStream.Close();
				MemStream.Dispose();
			}
		}

		public static object LoadFrom(System.Type Self, System.IO.Stream Stream)
		{
			object Result;
			XmlSerializer ASerializer;
			ASerializer = new System.Xml.Serialization.XmlSerializer(Self);
			Result = ASerializer.Deserialize(Stream);
			((TSettingsObject)(Result)).Serializer = ASerializer;
			return Result;
		}

		public static object LoadFrom(System.Type Self, string FileName)
		{
			object Result;
			Stream LoadStream;
			LoadStream = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			try
			{
				Result = LoadFrom(Self, LoadStream);
			}
			finally
			{
				LoadStream.Close();
				LoadStream.Dispose();
			}

			return Result;
		}

		public static object LoadFrom(System.Type Self, XmlDocument Node)
		{
			object Result;
			// The cast selects the XmlNode overload; without it the call would bind to this same
			// method and recurse without end.
			Result = LoadFrom(Self, (XmlNode)(Node));
			return Result;
		}

		public static object LoadFrom(System.Type Self, XmlNode Node)
		{
			object Result;
			XmlSerializer ASerializer;
			ASerializer = new System.Xml.Serialization.XmlSerializer(Self);
			Result = ASerializer.Deserialize(new System.Xml.XmlNodeReader(Node));
			((TSettingsObject)(Result)).Serializer = ASerializer;
			return Result;
		}

		public object Clone()
		{
			object Result;
			System.IO.MemoryStream AStore;
			AStore = new System.IO.MemoryStream();
			// StoreTo makes sure Serializer exists before it is used below.
			StoreTo(AStore);
			AStore.Position = 0L;
			Result = Serializer.Deserialize(AStore);
			AStore.Dispose();
			return Result;
		}

		public TSettingsObject() : base()
		{
		}
	}
}

using System;

namespace TypeList
{
	/// <summary>
	/// The half of TTypeList that the prefix-unit generator adds to a list.
	/// </summary>
	public partial class TTypeList
	{
		/// <summary>
		/// Adds "Name,Namespace", or "Name,Namespace,@" for an Alias. An alias (the Delphi name of a
		/// type that is listed under its .NET name too) is found by its exact name but stays out of
		/// the namespace searcher's search file, so a search does not show each type twice.
		/// </summary>
		public void AddType(string Name, string Namespace, bool Alias)
		{
			string Entry = String.Concat(Name, ",", Namespace);
			if (Alias)
				Entry = String.Concat(Entry, ",@");
			KnownTypes.Add(Entry);
		}
	}
}

/*
 * Runs the type initializers of the Borland.Delphi System unit and then Commons Settings before
 * its empty Initialize. The IDEPlugin and NamespacesDialog units trigger it.
 */
#pragma warning disable 1591

namespace TypeList.Units
{
	#region Initialization
	public sealed class TypeList
	{
		static TypeList()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Borland.Delphi.Units.System).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Commons.Units.Settings).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
		}
	}
	#endregion
}
#pragma warning restore 1591

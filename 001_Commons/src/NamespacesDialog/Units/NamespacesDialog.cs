/*
 * Unit setup for the namespaces dialog. Its static constructor runs the type initializers of the
 * System, Options, TypeList and BorderExtender units in that order, then calls the empty
 * Initialize. The IDEPlugin unit initializer triggers it last among its dependencies.
 */
#pragma warning disable 1591

namespace NamespacesDialog.Units
{
	#region Initialization
	public sealed class NamespacesDialog
	{
		static NamespacesDialog()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Borland.Delphi.Units.System).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Options.Units.Options).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::TypeList.Units.TypeList).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Visibles.Units.BorderExtender).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
		}
	}
	#endregion
}
#pragma warning restore 1591

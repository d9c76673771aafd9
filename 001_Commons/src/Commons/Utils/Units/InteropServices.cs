/*
 * Forces the Borland.Delphi.Units.System type initializer to run, then calls Initialize, which is
 * empty. That is the whole setup of this unit.
 */
#pragma warning disable 1591

namespace Commons.Utils.Units
{
	#region Initialization
	public sealed class InteropServices
	{
		static InteropServices()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Borland.Delphi.Units.System).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
		}
	}
	#endregion
}
#pragma warning restore 1591

/*
 * Runs the Borland.Delphi.Units.System type initializer before its own empty Initialize, so
 * touching Settings readies that unit first.
 */
#pragma warning disable 1591

namespace Commons.Units
{
	#region Initialization
	public sealed class Settings
	{
		static Settings()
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

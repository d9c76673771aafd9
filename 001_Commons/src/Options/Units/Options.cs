/*
 * Makes the Borland.Delphi System unit and then Commons Settings run their type initializers,
 * before this unit's empty Initialize.
 */
#pragma warning disable 1591

namespace Options.Units
{
	#region Initialization
	public sealed class Options
	{
		static Options()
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

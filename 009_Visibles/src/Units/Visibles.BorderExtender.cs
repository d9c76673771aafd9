namespace Visibles.Units
{
    /// <summary>
    /// The unit initializer of Visibles.BorderExtender (TBorderExtender's unit), which the units
    /// that use it run first; it runs the System unit's before its own.
    /// </summary>
    public sealed class BorderExtender
    {
        static BorderExtender()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Borland.Delphi.Units.System).TypeHandle);
            Initialize();
        }

        public static void Initialize()
        {
        }
    }
}

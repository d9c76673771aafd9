/*
 * Adds a helper to Marshal that releases a COM object only when the reference is non-null and then
 * sets the reference to null, so a later call cannot release it twice; a null reference gives 0.
 */
using System;
using System.Runtime.InteropServices;
using Borland.Delphi;
using Object = System.Object;

namespace Commons.Utils {
	[CLSCompliantAttribute(false)]
	[ComVisibleAttribute(false)]
	[TClassHelperAttribute(typeof(Marshal))]
	public class TMarshalHelper: TClassHelperBase {
		[TMethodAttribute(36u)]
		public static int ReleaseComObject(Type Self, ref object Ref)
		{
			int result;
			if (Ref != null) {
				result = Marshal.ReleaseComObject(Ref);
				Ref = null;
			} else
				result = 0;
			return result;
		}
	}
}

using System;
using System.Runtime.InteropServices;

// Types that the tests load from this assembly, one for each naming rule.
namespace Fixture
{
	public class Widget { }
	public enum Color { Red }
	public struct Point { }
	public class BrokenException : Exception { }
	public class MarkAttribute : Attribute { }
	public class unit { }
	public interface IShape { }
	[ComImport, Guid("6B29FC40-CA47-1067-B31D-00DD010662DA")]
	public class ShellClass { }
}

namespace System
{
	public class FixtureCore { }
}

namespace Fixture.Hidden
{
	public class Secret { }
}

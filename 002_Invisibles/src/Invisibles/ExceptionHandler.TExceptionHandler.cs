namespace Invisibles
{
    using System.ComponentModel;
    using System.Drawing;

    /// <summary>
    /// Toolbox image is loaded from a resource named TExceptionHandler.bmp.
    /// </summary>
    [ToolboxBitmap(typeof(Invisibles.TExceptionHandler), "TExceptionHandler.bmp")]
    public class TExceptionHandler : System.ComponentModel.Component
    {
    }
}

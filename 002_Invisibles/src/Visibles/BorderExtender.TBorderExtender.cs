namespace Visibles
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [ProvidePropertyAttribute("Border3DStyle", typeof(System.Windows.Forms.Control))]
    [ToolboxBitmap(typeof(Visibles.TBorderExtender), "TBorderExtender.bmp")]
    public partial class TBorderExtender : System.ComponentModel.Component, System.ComponentModel.IExtenderProvider
    {
    }
}

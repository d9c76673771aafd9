namespace FrameList
{
    using System.Windows.Forms;

    /// <summary>
    /// Empty user control; members would come from other partial definitions.
    /// </summary>
    public class TFrameList : System.Windows.Forms.UserControl
    {
    }
}

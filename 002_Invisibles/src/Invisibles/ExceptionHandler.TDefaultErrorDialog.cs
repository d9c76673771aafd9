namespace Invisibles
{
    using System.Windows.Forms;

    /// <summary>
    /// Form with no members of its own, declared beside the exception handler.
    /// </summary>
    public class TDefaultErrorDialog : System.Windows.Forms.Form
    {
    }
}

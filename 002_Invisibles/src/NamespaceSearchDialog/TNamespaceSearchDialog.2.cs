namespace NamespaceSearchDialog
{
    using System.Windows.Forms;

    /// <summary>
    /// Main form of the application, passed to Application.Run as its window.
    /// </summary>
    public class TNamespaceSearchDialog : System.Windows.Forms.Form
    {
    }
}

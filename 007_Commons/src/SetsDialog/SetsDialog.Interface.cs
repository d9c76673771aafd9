/*
 * Declares the message delegate and event-args type through which the sets dialog form reports
 * messages.
 */
using System;
using System.Windows.Forms;

namespace SetsDialog
{
    #region Interface

    public delegate void TSetsDialogMessageEvent(object Sender, TSetsDialogMessageEventArgs Args);

    public partial class TSetsDialogMessageEventArgs : EventArgs
    {
    }

    public partial class TSetsDialog : Form
    {
    }

    #endregion
}

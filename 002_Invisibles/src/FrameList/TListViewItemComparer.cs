namespace FrameList
{
    using System.Collections;

    internal partial class TListViewItemComparer : System.Collections.IComparer
    {
    }
}

namespace TypeList
{
    using System;
    using Commons;

    public partial class TTypeList : Commons.TSettingsObject, IDisposable
    {
    }
}

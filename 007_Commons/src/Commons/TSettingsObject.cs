using System;

namespace Commons
{
    #region Interface

    public abstract partial class TSettingsObject : ICloneable
    {
    }

    #endregion
}

namespace Commons
{
    using System;

    public abstract partial class TSettingsObject : System.ICloneable
    {
    }
}

using System;
using System.Xml.Serialization;
using Commons;

namespace ProjectOptionsSets
{
    #region Interface

    public partial class TProjectOption
    {
    }

    [XmlInclude(typeof(TProjectOption))]
    public partial class TProjectOptionsSet : ICloneable
    {
    }

    [XmlInclude(typeof(TProjectOptionsSet))]
    public partial class TProjectOptionsSets : TSettingsObject
    {
    }

    #endregion
}

/*
 * Declares the options types for XML serialization; the XmlInclude attributes let the serializer
 * handle the included project option types.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Commons;
using ProjectOptionsSets;

namespace Options
{
    #region Interface

    [StructLayout(LayoutKind.Auto)]
    internal struct TModifyAsReleaseFrame
    {
        public Hashtable OptionsHash;
    }

    [XmlInclude(typeof(TProjectOption))]
    public partial class TReleaseProjectOption
    {
    }

    [XmlInclude(typeof(TReleaseProjectOption))]
    public partial class TOptions : TSettingsObject
    {
    }

    #endregion
}

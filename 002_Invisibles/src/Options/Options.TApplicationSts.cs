namespace Options
{
    using Commons;

    /// <summary>
    /// Settings object deriving from TSettingsObject, so it inherits its cloning contract.
    /// </summary>
    public class TApplicationSts : Commons.TSettingsObject
    {
    }
}

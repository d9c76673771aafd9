namespace Options
{
    using Commons;

    /// <summary>
    /// Options object deriving from TSettingsObject, so it inherits its cloning contract.
    /// </summary>
    public class TOptions : Commons.TSettingsObject
    {
    }
}

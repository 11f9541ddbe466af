namespace Welnora.Rush.Managers
{
    /// <summary>
    /// The full-screen ad due after a run (AdsManager.GetAdTypeToShow).
    /// </summary>
    public enum AdType
    {
        None,
        Incentivized,
        Interstitial
    }
}

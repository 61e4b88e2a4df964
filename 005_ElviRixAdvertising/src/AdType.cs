namespace ElviRix.Advertising
{
    /// <summary>
    /// ad type
    /// </summary>
    public enum AdType
    {
        /// <summary>
        /// banner
        /// </summary>
        Banner = 0,

        /// <summary>
        /// interstitial
        /// </summary>
        Interstitial = 1,

        /// <summary>
        /// full screen
        /// </summary>
        FullScreen = 2
    }
}

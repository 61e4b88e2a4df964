namespace ElviRix.Advertising
{
    /// <summary>
    /// ad click method
    /// </summary>
    internal enum AdClickMethod
    {
        /// <summary>
        /// web page
        /// </summary>
        WebPage = 0,

        /// <summary>
        /// store page
        /// </summary>
        StorePage = 1
    }
}

namespace ElviRix.Advertising
{
    /// <summary>
    /// ad content type
    /// </summary>
    internal enum AdContentType
    {
        /// <summary>
        /// html page
        /// </summary>
        Html = 0,

        /// <summary>
        /// image
        /// </summary>
        Image = 1
    }
}

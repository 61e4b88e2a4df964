namespace ElviRix.Advertising.Service
{
    /// <summary>
    /// Operators
    ///     WEB,
    ///     WP,//Windows Phone
    ///     WIN,//Windows 8
    /// </summary>
    internal enum Operator
    {
        /// <summary>
        /// Implicit values are 0, 1 and 2, in declared order.
        /// </summary>
        WEB,
        WP,//Windows Phone
        WIN,//Windows 8
    }
}

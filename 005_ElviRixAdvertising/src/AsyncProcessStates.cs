namespace ElviRix.Advertising
{
    /// <summary>
    /// Async Process States
    ///     Start,
    ///     Processing,
    ///     Success,
    ///     Failed
    /// </summary>
    internal enum AsyncProcessStates
    {
        /// <summary>
        /// Values are implicit, numbered from 0 in declared order.
        /// </summary>
        Start,
        Processing,
        Success,
        Failed
    }
}

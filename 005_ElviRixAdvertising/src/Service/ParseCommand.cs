namespace ElviRix.Advertising.Service
{
    /// <summary>
    /// parse command
    /// </summary>
    /// <param name="transport">transport</param>
    /// <param name="target">target</param>
    /// <returns>result</returns>
    internal delegate AsyncProcessResult ParseResultCommand(XLiveTransport transport, object target);
}

namespace ElviRix.Advertising
{
    /// <summary>
    /// ads cache callback
    /// </summary>
    internal delegate void AdsCacheCallback(AdCacheItem item);

    /// <summary>
    /// async event handler
    /// </summary>
    internal delegate void AsyncEventHandler(object sender, AsyncEventArgs e);

    /// <summary>
    /// event handler
    /// </summary>
    internal delegate void AdsCompletedEventHanlder(AdsCompletedEventArgs args);
}

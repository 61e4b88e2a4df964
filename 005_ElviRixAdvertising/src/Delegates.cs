using System.ComponentModel;

namespace ElviRix.Advertising
{
    /// <summary>
    /// property changed event handler
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public delegate void PropertyChangedEventHandler<in T>(object sender, T e);
}

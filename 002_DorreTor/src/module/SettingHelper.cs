namespace DorreTor.module
{
    /// <summary>
    /// The app's settings: prirelor.Settings already keeps each value as a JSON file in isolated
    /// storage, and the background agent (004) reads the same files. Built into the agent's
    /// assembly, which the app references.
    /// </summary>
    public class SettingHelper : prirelor.Settings
    {
    }
}

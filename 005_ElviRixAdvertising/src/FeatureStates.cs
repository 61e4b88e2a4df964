using System.Xml.Serialization;

namespace ElviRix.Advertising
{
    /// <summary>
    /// feature state
    ///     Start,
    ///     Active,
    ///     Close,
    ///     TimeOut,
    ///     Shutdown
    /// </summary>
    internal enum FeatureStates
    {
        /// <summary>
        /// XML serialization writes these digit strings, which match the implicit numeric values 0
        /// through 4.
        /// </summary>
        [XmlEnum("0")]
        Start,

        [XmlEnum("1")]
        Active,

        [XmlEnum("2")]
        Close,

        [XmlEnum("3")]
        TimeOut,

        [XmlEnum("4")]
        Shutdown
    }
}

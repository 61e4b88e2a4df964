/*
 * Stores the saved display position of one ad unit and type, serialized as an Offset element with
 * UnitId, Type and Offset attributes. FromXml reverses ToXml and returns null when the element or
 * any of these attributes is missing.
 */
using System.Xml.Linq;
namespace ElviRix.Advertising.Features
{
    class AdOffset
    {
        public string UnitId { get; set; }
        public AdType Type { get; set; }
        public int Offset { get; set; }

        public XElement ToXml()
        {
            var element = new XElement("Offset");
            var unitId = new XAttribute("UnitId", UnitId);
            // The enum is written by name, which FromXml parses back case-insensitively.
            var type = new XAttribute("Type", Type);
            var offset = new XAttribute("Offset", Offset);
            element.Add(unitId);
            element.Add(type);
            element.Add(offset);
            return element;
        }

        public static AdOffset FromXml(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            var idAttribute = element.Attribute("UnitId");
            if (idAttribute == null)
            {
                return null;
            }

            var typeAttribute = element.Attribute("Type");
            if (typeAttribute == null)
            {
                return null;
            }

            var offsetAttribute = element.Attribute("Offset");
            if (offsetAttribute == null)
            {
                return null;
            }

            // Offset is read with Convert.ToInt32, so a value of -1 written after a reset comes
            // back as -1.
            return new AdOffset()
            {
                UnitId = idAttribute.Value,
                Type = (AdType)System.Enum.Parse(typeof(AdType), typeAttribute.Value, true),
                Offset = System.Convert.ToInt32(offsetAttribute.Value)
            };
        }
    }
}

using System;
using System.ComponentModel;
using System.Globalization;

namespace ScrollViewerMonitor
{
    /// <summary>
    /// Converts a string to the target type: an enum by name, anything else the framework can
    /// change a string into.
    /// </summary>
    internal class FromStringConverter : TypeConverter
    {
        private readonly Type type;

        public FromStringConverter(Type type)
        {
            this.type = type;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}

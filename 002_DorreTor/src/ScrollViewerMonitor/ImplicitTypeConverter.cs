/*
 * Converts a value to a requested type. Null and values already assignable to the type pass
 * through unchanged. Otherwise the type's declared TypeConverter is used, or a FromStringConverter
 * when none is created. Null is returned when the chosen converter cannot convert from the value's
 * type.
 */
using System;
using System.ComponentModel;

namespace ScrollViewerMonitor
{
    internal static class ImplicitTypeConverter
    {
        public static object ConvertToType(object value, Type type)
        {
            ArgumentValidator.AssertNotNull(type, "type");
            if (value == null || type.IsAssignableFrom(value.GetType()))
            {
                return value;
            }
            TypeConverter converter = GetTypeConverter(type);
            if (converter != null && converter.CanConvertFrom(value.GetType()))
            {
                value = converter.ConvertFrom(value);
                return value;
            }
            return null;
        }

        public static TypeConverter GetTypeConverter(Type type)
        {
            // Only an attribute declared directly on the type counts, because inherit is false.
            TypeConverterAttribute converterAttribute =
                (TypeConverterAttribute)
                    Attribute.GetCustomAttribute(type, typeof (TypeConverterAttribute), false);
            if (converterAttribute != null)
            {
                try
                {
                    // An unresolved name gives null here. That case, and any exception while
                    // resolving or instantiating, falls through to the FromStringConverter below.
                    // An instance that is not a TypeConverter returns null instead.
                    Type converterType = Type.GetType(converterAttribute.ConverterTypeName, false);
                    if (converterType != null)
                    {
                        return Activator.CreateInstance(converterType) as TypeConverter;
                    }
                }
                catch (Exception)
                {
                    ;
                }
            }
            return new FromStringConverter(type);
        }
    }
}

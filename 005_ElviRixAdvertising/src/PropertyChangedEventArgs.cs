/*
 * Generic event data holding a dependency property with its old and new values, as raised by
 * PropertyMonitor.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace ElviRix.Advertising
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class PropertyChangedEventArgs<T>
    {
        public PropertyChangedEventArgs(T newValue, T oldValue, DependencyProperty property)
        {
            // The values may be null or default, but the property they belong to must be given.
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            NewValue = newValue;
            OldValue = oldValue;
            Property = property;
        }

        public T NewValue
        {
            get;
            private set;
        }

        public T OldValue
        {
            get;
            private set;
        }

        public DependencyProperty Property
        {
            get;
            private set;
        }
    }
}

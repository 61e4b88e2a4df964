/*
 * Watches a framework element's Opacity and Visibility by binding them two-way to this object's
 * properties. When either changes on the element, the binding calls the setter here, which stores
 * the value and raises an event with the element as sender and both old and new values. Setting
 * the same value again raises nothing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;

namespace ElviRix.Advertising
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class PropertyMonitor
    {
        #region Events

        public event PropertyChangedEventHandler<PropertyChangedEventArgs<Visibility>> VisibilityChanged;
        public event PropertyChangedEventHandler<PropertyChangedEventArgs<double>> OpacityChanged;

        #endregion


        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        private double _opacity = 1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        private Visibility _visibility;

        private readonly FrameworkElement _target;

        #endregion


        #region Constructor

        /// <summary>
        /// SetBinding replaces any local value or binding the target already had for these two
        /// properties.
        /// </summary>
        public PropertyMonitor(FrameworkElement target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            _target = target;

            BindOpacityProperty();
            BindVisibilityProperty();
        }

        #endregion


        #region Methods

        private void BindOpacityProperty()
        {
            var binding = new Binding("Opacity")
            {
                Source = this,
                Mode = BindingMode.TwoWay
            };

            // TwoWay makes a change of the element's Opacity write into the Opacity setter here.
            _target.SetBinding(UIElement.OpacityProperty, binding);
        }

        private void BindVisibilityProperty()
        {
            var binding = new Binding("Visibility")
            {
                Source = this,
                Mode = BindingMode.TwoWay
            };

            _target.SetBinding(UIElement.VisibilityProperty, binding);
        }
        private void FireOpacityChangedEvent(double newValue, double oldValue)
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot leave it null.
            var events = OpacityChanged;

            if (events != null)
            {
                events(_target, new PropertyChangedEventArgs<double>(newValue, oldValue, UIElement.OpacityProperty));
            }
        }

        private void FireVisibilityChangedEvent(Visibility newValue, Visibility oldValue)
        {
            var events = VisibilityChanged;

            if (events != null)
            {
                events(_target, new PropertyChangedEventArgs<Visibility>(newValue, oldValue, UIElement.VisibilityProperty));
            }
        }

        #endregion


        #region Properties

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public double Opacity
        {
            get
            {
                return _opacity;
            }

            set
            {
                // Any exact difference counts: going from 1 to 0.5 fires once, and setting 0.5
                // again fires nothing.
                if (Math.Abs(_opacity - value) > 0) //No equal
                {
                    var oldValue = _opacity;
                    var newValue = value;

                    // The field is updated before the event, so handlers reading Opacity already
                    // see the new value.
                    _opacity = value;

                    FireOpacityChangedEvent(newValue, oldValue);
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }

            set
            {
                // Enum comparison, so only a real switch, such as Visible to Collapsed, raises the
                // event.
                if(_visibility != value)
                {
                    var oldValue = _visibility;
                    var newValue = value;

                    _visibility = value;

                    FireVisibilityChangedEvent(newValue, oldValue);
                }
            }
        }
        #endregion
    }
}

// Stand-in for Silverlight's input types (System.Windows.Input): the touch, mouse and key event
// arguments that the phone host fills when it delivers the user's taps, drags and keys.
namespace System.Windows.Input
{
    public class InputEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
        /// <summary>Where the touch was, relative to the element the host delivered it to.</summary>
        public Point Position { get; set; }
        /// <summary>
        /// Ignores relativeTo, unlike Silverlight, which measures from the given element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return Position; }
    }

    public class GestureEventArgs : InputEventArgs { }

    public class MouseEventArgs : InputEventArgs
    {
        /// <summary>
        /// Always empty in this stub, where Silverlight gives the input's stylus points.
        /// </summary>
        public StylusPointCollection GetStylusPoints(UIElement relativeTo) { return new StylusPointCollection(); }
    }

    public class MouseButtonEventArgs : MouseEventArgs { }
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public class StylusPointCollection : Collections.Generic.List<Point> { }

    public class ManipulationDelta
    {
        public Point Translation { get; set; }
        public Point Scale { get; set; } = new Point(1, 1);
    }

    public class ManipulationVelocities
    {
        public Point LinearVelocity { get; set; }
        public Point ExpansionVelocity { get; set; }
    }

    public class ManipulationStartedEventArgs : InputEventArgs
    {
        public Point ManipulationOrigin { get; set; }
        public UIElement ManipulationContainer { get; set; }
        public void Complete() { }
    }

    public class ManipulationDeltaEventArgs : InputEventArgs
    {
        public ManipulationDelta CumulativeManipulation { get; set; }
        public ManipulationDelta DeltaManipulation { get; set; }
        public Point ManipulationOrigin { get; set; }
        public UIElement ManipulationContainer { get; set; }
        public bool IsInertial { get; set; }
        public ManipulationVelocities Velocities { get; set; } = new ManipulationVelocities();
        /// <summary>
        /// Does nothing in this stub, unlike Silverlight, which ends the manipulation.
        /// </summary>
        public void Complete() { }
    }

    public class ManipulationCompletedEventArgs : InputEventArgs
    {
        public ManipulationDelta TotalManipulation { get; set; }
        public ManipulationVelocities FinalVelocities { get; set; }
        public Point ManipulationOrigin { get; set; }
        public UIElement ManipulationContainer { get; set; }
        public bool IsInertial { get; set; }
    }

    public enum Key
    {
        None = 0, Back = 1, Tab = 2, Enter = 3, Shift = 4, Ctrl = 5, Alt = 6, Escape = 8, Space = 9,
        Left = 14, Up = 15, Right = 16, Down = 17, Delete = 19,
        D0 = 20, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 30, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Unknown = 255
    }

    public class KeyEventArgs : InputEventArgs
    {
        public Key Key { get; set; }
        public int PlatformKeyCode { get; set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public enum InputScopeNameValue { Default = 0, Url = 1, EmailSmtpAddress = 5, Number = 29, TelephoneNumber = 32, Text = 49, Search = 51, Chat = 52, NameOrPhoneNumber = 58, EmailNameOrAddress = 59 }

    public class InputScopeName { public InputScopeName() { } public InputScopeName(InputScopeNameValue v) { NameValue = v; } public InputScopeNameValue NameValue { get; set; } }

    public class InputScope { public Collections.Generic.List<InputScopeName> Names { get; } = new Collections.Generic.List<InputScopeName>(); }

    public static class Touch
    {
        /// <summary>
        /// Handlers are dropped, so FrameReported never fires in this stub, unlike Silverlight.
        /// </summary>
        public static event TouchFrameEventHandler FrameReported { add { } remove { } }
    }
    public delegate void TouchFrameEventHandler(object sender, TouchFrameEventArgs e);
    public class TouchFrameEventArgs : EventArgs { }
}

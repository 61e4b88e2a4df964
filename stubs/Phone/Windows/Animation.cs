// Stand-in for Silverlight's animations (System.Windows.Media.Animation): a Storyboard completes at
// once: each animation's final value is set on its target, then Completed is raised on the UI thread.
using System.Collections.Generic;
using System.Windows.Controls;

namespace System.Windows.Media.Animation
{
    public enum FillBehavior { HoldEnd, Stop }
    public enum ClockState { Active, Filling, Stopped }
    public enum EasingMode { EaseOut, EaseIn, EaseInOut }

    public struct RepeatBehavior
    {
        public RepeatBehavior(double count) { Count = count; }
        public double Count { get; }
        public static RepeatBehavior Forever { get { return new RepeatBehavior(double.PositiveInfinity); } }
    }

    public abstract class Timeline : DependencyObject
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Timeline), null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Timeline), null);
        public bool AutoReverse { get; set; }
        public TimeSpan? BeginTime { get; set; } = TimeSpan.Zero;
        public Duration Duration { get; set; }
        public FillBehavior FillBehavior { get; set; }
        public RepeatBehavior RepeatBehavior { get; set; }
        public double SpeedRatio { get; set; } = 1;
        public event EventHandler Completed;
        internal DependencyObject target;
        internal void RaiseCompleted() { Completed?.Invoke(this, EventArgs.Empty); }
        /// <summary>The value the animation ends on, or UnsetValue.</summary>
        internal virtual object FinalValue(object current) { return DependencyProperty.UnsetValue; }
    }

    public class TimelineCollection : List<Timeline> { }

    public sealed class Storyboard : Timeline
    {
        public TimelineCollection Children { get; } = new TimelineCollection();
        /// <summary>The element whose name scope resolves TargetName (the XAML it came from).</summary>
        internal FrameworkElement scope;
        ClockState state = ClockState.Stopped;

        public static void SetTarget(Timeline timeline, DependencyObject target) { timeline.target = target; }
        public static void SetTargetName(Timeline element, string name) { element.SetValue(TargetNameProperty, name); }
        public static string GetTargetName(Timeline element) { return (string)element.GetValue(TargetNameProperty); }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.SetValue(TargetPropertyProperty, path); }
        public static PropertyPath GetTargetProperty(Timeline element) { return (PropertyPath)element.GetValue(TargetPropertyProperty); }

        /// <summary>
        /// Completed is raised after one pass even when RepeatBehavior is Forever, unlike
        /// Silverlight, where such a storyboard never completes; BeginTime and Duration play no
        /// part here either.
        /// </summary>
        public void Begin()
        {
            state = ClockState.Active;
            foreach (var t in Children) Apply(t);
            Dispatcher.BeginInvoke(() =>
            {
                if (state != ClockState.Active) return;
                state = ClockState.Filling;
                foreach (var t in Children) t.RaiseCompleted();
                RaiseCompleted();
            });
        }

        void Apply(Timeline t)
        {
            var target = t.target ?? this.target;
            var name = GetTargetName(t) ?? GetTargetName(this);
            if (target == null && name != null) target = scope?.FindName(name) as DependencyObject;
            var path = (GetTargetProperty(t) ?? GetTargetProperty(this))?.Path;
            if (target == null || path == null) return;
            // A path made from a property itself (an attached one such as Canvas.Left included).
            if ((GetTargetProperty(t) ?? GetTargetProperty(this)).Parameter is DependencyProperty dp)
            {
                var final = t.FinalValue(target.GetValue(dp));
                if (final != DependencyProperty.UnsetValue) target.SetValue(dp, final);
                return;
            }
            // "(UIElement.RenderTransform).(CompositeTransform.TranslateX)" or "Opacity"
            var parts = path.Replace("(", "").Replace(")", "").Split('.');
            object o = target;
            for (int i = 0; i < parts.Length; i++)
            {
                if (o == null) return;
                var part = parts[i];
                if (i + 1 < parts.Length && o.GetType().GetProperty(part) == null) continue;
                var pi = o.GetType().GetProperty(part);
                if (pi == null) return;
                if (i == parts.Length - 1)
                {
                    var v = t.FinalValue(pi.GetValue(o));
                    if (v != DependencyProperty.UnsetValue && pi.CanWrite) pi.SetValue(o, Markup.ValueConverter.Convert(v, pi.PropertyType));
                }
                else o = pi.GetValue(o);
            }
        }

        /// <summary>
        /// Stop only keeps the pending Completed from being raised; the final values set by Begin
        /// stay, unlike Silverlight, where Stop returns the animated properties to their values
        /// from before the animation.
        /// </summary>
        public void Stop() { state = ClockState.Stopped; }
        /// <summary>
        /// Pause, Resume, Seek and SkipToFill do nothing in this stub, unlike Silverlight, which
        /// pauses, resumes, moves or ends the running clock.
        /// </summary>
        public void Pause() { }
        public void Resume() { }
        public void Seek(TimeSpan offset) { }
        public void SkipToFill() { }
        public ClockState GetCurrentState() { return state; }
    }

    public abstract class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public EasingMode EasingMode { get; set; }
        /// <summary>
        /// Every easing kind returns the time unchanged here, unlike Silverlight, where each eases
        /// along its own curve.
        /// </summary>
        public double Ease(double normalizedTime) { return normalizedTime; }
    }
    public interface IEasingFunction { double Ease(double normalizedTime); }
    public class CubicEase : EasingFunctionBase { }
    public class QuadraticEase : EasingFunctionBase { }
    public class QuarticEase : EasingFunctionBase { }
    public class QuinticEase : EasingFunctionBase { }
    public class SineEase : EasingFunctionBase { }
    public class CircleEase : EasingFunctionBase { }
    public class BackEase : EasingFunctionBase { public double Amplitude { get; set; } }
    public class BounceEase : EasingFunctionBase { public int Bounces { get; set; } public double Bounciness { get; set; } }
    public class ElasticEase : EasingFunctionBase { public int Oscillations { get; set; } public double Springiness { get; set; } }
    public class ExponentialEase : EasingFunctionBase { public double Exponent { get; set; } }
    public class PowerEase : EasingFunctionBase { public double Power { get; set; } }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }
        public IEasingFunction EasingFunction { get; set; }
        internal override object FinalValue(object current)
        {
            if (To.HasValue) return To.Value;
            if (By.HasValue) return (From ?? Convert.ToDouble(current)) + By.Value;
            return DependencyProperty.UnsetValue;
        }
    }

    public class ColorAnimation : Timeline
    {
        public Color? From { get; set; }
        public Color? To { get; set; }
        public IEasingFunction EasingFunction { get; set; }
        internal override object FinalValue(object current) { return To.HasValue ? (object)To.Value : DependencyProperty.UnsetValue; }
    }

    public class PointAnimation : Timeline
    {
        public Point? From { get; set; }
        public Point? To { get; set; }
        public IEasingFunction EasingFunction { get; set; }
        internal override object FinalValue(object current) { return To.HasValue ? (object)To.Value : DependencyProperty.UnsetValue; }
    }

    public struct KeyTime
    {
        public TimeSpan TimeSpan { get; set; }
        public static KeyTime FromTimeSpan(TimeSpan t) { return new KeyTime { TimeSpan = t }; }
        public static implicit operator KeyTime(TimeSpan t) { return FromTimeSpan(t); }
    }

    public abstract class DoubleKeyFrame : DependencyObject { public double Value { get; set; } public KeyTime KeyTime { get; set; } }
    public class EasingDoubleKeyFrame : DoubleKeyFrame { public IEasingFunction EasingFunction { get; set; } }
    public class LinearDoubleKeyFrame : DoubleKeyFrame { }
    public class DiscreteDoubleKeyFrame : DoubleKeyFrame { }
    public class SplineDoubleKeyFrame : DoubleKeyFrame { }
    public class DoubleKeyFrameCollection : List<DoubleKeyFrame> { }

    public class DoubleAnimationUsingKeyFrames : Timeline
    {
        public DoubleKeyFrameCollection KeyFrames { get; } = new DoubleKeyFrameCollection();
        internal override object FinalValue(object current) { return KeyFrames.Count > 0 ? (object)KeyFrames[KeyFrames.Count - 1].Value : DependencyProperty.UnsetValue; }
    }

    public abstract class ObjectKeyFrame : DependencyObject { public object Value { get; set; } public KeyTime KeyTime { get; set; } }
    public class DiscreteObjectKeyFrame : ObjectKeyFrame { }
    public class ObjectKeyFrameCollection : List<ObjectKeyFrame> { }

    public class ObjectAnimationUsingKeyFrames : Timeline
    {
        public ObjectKeyFrameCollection KeyFrames { get; } = new ObjectKeyFrameCollection();
        internal override object FinalValue(object current) { return KeyFrames.Count > 0 ? KeyFrames[KeyFrames.Count - 1].Value : DependencyProperty.UnsetValue; }
    }

    public abstract class ColorKeyFrame : DependencyObject { public Color Value { get; set; } public KeyTime KeyTime { get; set; } }
    public class EasingColorKeyFrame : ColorKeyFrame { }
    /// <summary>
    /// With no FinalValue override, this animation sets nothing on its target, unlike Silverlight,
    /// which ends on the last key frame's color.
    /// </summary>
    public class ColorAnimationUsingKeyFrames : Timeline
    {
        public List<ColorKeyFrame> KeyFrames { get; } = new List<ColorKeyFrame>();
    }
}

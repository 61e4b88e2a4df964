// Stand-in for Silverlight's UI thread (System.Windows.Threading): one dispatcher whose queue is
// run by the thread that pumps it; BeginInvoke from any thread queues to it; DispatcherTimer
// ticks on it.
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        public static readonly Dispatcher Current = new Dispatcher();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();
        Thread owner;

        static int pendingRequests;

        /// <summary>Network requests under way (the host waits for them too).</summary>
        public static int PendingRequests { get { return pendingRequests; } }
        internal static void RequestStarted() { Interlocked.Increment(ref pendingRequests); }
        internal static void RequestEnded() { Interlocked.Decrement(ref pendingRequests); }

        /// <summary>How many queued items and timer ticks have run (the host waits for it to settle).</summary>
        public long Executed { get; private set; }

        /// <summary>Unhandled exceptions of queued work go here (the host reports them).</summary>
        public static event Action<Exception> UnhandledException;

        public bool CheckAccess() { return owner == null || owner == Thread.CurrentThread; }

        public void BeginInvoke(Action a) { Enqueue(a); }

        public void BeginInvoke(Delegate d, params object[] args) { Enqueue(() => d.DynamicInvoke(args)); }

        void Enqueue(Action a)
        {
            lock (queue) { queue.Enqueue(a); Monitor.PulseAll(queue); }
        }

        /// <summary>The running timers (the host waits for the ones about to tick).</summary>
        public IList<DispatcherTimer> Timers { get { lock (queue) return timers.ToArray(); } }

        internal void AddTimer(DispatcherTimer t) { lock (queue) { if (!timers.Contains(t)) timers.Add(t); Monitor.PulseAll(queue); } }
        internal void RemoveTimer(DispatcherTimer t) { lock (queue) timers.Remove(t); }

        /// <summary>Makes the calling thread the UI thread.</summary>
        public void Own() { owner = Thread.CurrentThread; }

        /// <summary>Runs queued work and due timers on the calling (UI) thread for the given time;
        /// returns early once nothing is queued if untilIdle is set.</summary>
        public void Pump(TimeSpan time, bool untilIdle = false)
        {
            Own();
            var end = DateTime.UtcNow + time;
            while (true)
            {
                Action next = null;
                DispatcherTimer due = null;
                lock (queue)
                {
                    if (queue.Count > 0) next = queue.Dequeue();
                    else
                    {
                        var now = DateTime.UtcNow;
                        foreach (var t in timers) if (t.due <= now && (due == null || t.due < due.due)) due = t;
                        if (due == null)
                        {
                            if (untilIdle || now >= end) return;
                            var wait = end - now;
                            foreach (var t in timers) if (t.due - now < wait) wait = t.due - now;
                            Monitor.Wait(queue, wait < TimeSpan.Zero ? TimeSpan.Zero : wait);
                            continue;
                        }
                    }
                }
                Executed++;
                try
                {
                    if (next != null) next();
                    else due.Fire();
                }
                catch (Exception e)
                {
                    if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                    Application.RaiseUnhandled(e);
                    UnhandledException?.Invoke(e);
                }
                if (DateTime.UtcNow >= end && !untilIdle) return;
            }
        }
    }

    public class DispatcherTimer
    {
        internal DateTime due;
        /// <summary>When it ticks next (UTC), and how often it has ticked.</summary>
        public DateTime Due { get { return due; } }
        public long Ticks { get; private set; }
        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
            due = DateTime.UtcNow + Interval;
            Dispatcher.Current.AddTimer(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            Dispatcher.Current.RemoveTimer(this);
        }

        internal void Fire()
        {
            due = DateTime.UtcNow + (Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1));
            Ticks++;
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace System.Windows
{
    public static class Deployment
    {
        public static DeploymentCurrent Current { get; } = new DeploymentCurrent();
    }

    public class DeploymentCurrent : DependencyObject { }
}

// Stand-in for the phone platform: the one UI thread's dispatcher, its timers on the phone's clock,
// and the thread's SynchronizationContext, through which web replies come back to the UI thread.
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static Dispatcher UI { get; private set; }

        private readonly Queue<Action> queue = new Queue<Action>();
        // web replies wait here until the device waits for the network, so that a screen never
        // depends on how fast the server answered
        private readonly Queue<Action> replies = new Queue<Action>();
        private readonly AutoResetEvent posted = new AutoResetEvent(false);
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        private Thread thread;
        private int pendingOperations;

        /// <summary>The phone's clock: how long the phone has run, moved on by the device.</summary>
        internal TimeSpan Now { get; private set; }

        internal static void Start()
        {
            UI = new Dispatcher { thread = Thread.CurrentThread };
            SynchronizationContext.SetSynchronizationContext(new UIContext(UI));
        }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == thread;
        }

        public void BeginInvoke(Action action)
        {
            Post(action);
        }

        internal void Post(Action action)
        {
            Enqueue(queue, action);
        }

        private void Enqueue(Queue<Action> target, Action action)
        {
            lock (queue)
                target.Enqueue(action);
            posted.Set();
        }

        /// <summary>Runs the queued work and the timers that are due, until nothing is left.</summary>
        internal void RunPending()
        {
            while (true)
            {
                Action action = null;
                lock (queue)
                    if (queue.Count > 0)
                        action = queue.Dequeue();
                if (action != null)
                {
                    action();
                    continue;
                }
                DispatcherTimer timer = NextDue(Now);
                if (timer == null)
                    return;
                timer.Fire();
            }
        }

        private DispatcherTimer NextDue(TimeSpan limit)
        {
            DispatcherTimer next = null;
            foreach (DispatcherTimer timer in Timers)
                if (timer.Due <= limit && (next == null || timer.Due < next.Due))
                    next = timer;
            return next;
        }

        /// <summary>Moves the clock on, firing the timers in order as they fall due.</summary>
        internal void Advance(TimeSpan span)
        {
            TimeSpan end = Now + span;
            RunPending();
            for (DispatcherTimer timer; (timer = NextDue(end)) != null; )
            {
                if (timer.Due > Now)
                    Now = timer.Due;
                timer.Fire();
                RunPending();
            }
            Now = end;
        }

        /// <summary>Waits, within a bound of real time, until no web request is underway.</summary>
        internal void WaitForOperations(TimeSpan bound)
        {
            DateTime deadline = DateTime.UtcNow + bound;
            while (true)
            {
                bool idle = Volatile.Read(ref pendingOperations) == 0;
                RunPending();
                for (Action reply; (reply = NextReply()) != null; )
                {
                    reply();
                    RunPending();
                }
                if ((idle && Volatile.Read(ref pendingOperations) == 0) || DateTime.UtcNow > deadline)
                    return;
                posted.WaitOne(50);
            }
        }

        private Action NextReply()
        {
            lock (queue)
                return replies.Count > 0 ? replies.Dequeue() : null;
        }

        private class UIContext : SynchronizationContext
        {
            private readonly Dispatcher dispatcher;

            public UIContext(Dispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                dispatcher.Enqueue(dispatcher.replies, () => d(state));
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref dispatcher.pendingOperations);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref dispatcher.pendingOperations);
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    public class DispatcherTimer
    {
        private readonly Dispatcher dispatcher = Dispatcher.UI;
        internal TimeSpan Due;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public bool IsEnabled
        {
            get { return dispatcher.Timers.Contains(this); }
        }

        public void Start()
        {
            Due = dispatcher.Now + Interval;
            if (!IsEnabled)
                dispatcher.Timers.Add(this);
        }

        public void Stop()
        {
            dispatcher.Timers.Remove(this);
        }

        internal void Fire()
        {
            Due = dispatcher.Now + Interval;
            if (Tick != null)
                Tick(this, EventArgs.Empty);
        }
    }
}

// Part of the device engine (not an Android type): the one UI thread and its message queue, which is
// also the SynchronizationContext that Application.SynchronizationContext hands out.
namespace Android.App
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;

    /// <summary>The UI thread: runs posted work in due order, one item at a time.</summary>
    internal sealed class UiLoop : SynchronizationContext
    {
        private readonly object _gate = new object();
        private readonly List<(long Due, long Seq, Action Work)> _queue = new List<(long, long, Action)>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly Action<Exception> _onError;
        private readonly Thread _thread;
        private long _seq;
        private bool _stopping;
        private bool _running;

        public UiLoop(Action<Exception> onError)
        {
            _onError = onError;
            _thread = new Thread(Run) { IsBackground = true, Name = "UI thread" };
            _thread.Start();
        }

        public bool IsUiThread => Thread.CurrentThread == _thread;

        /// <summary>Counts items run, so the device can tell whether anything happened lately.</summary>
        public long Executed { get; private set; }
        /// <summary>
        /// The base SynchronizationContext.Post queues the callback to the thread pool; here it is
        /// queued with no delay onto this one UI thread and runs after any earlier item with the
        /// same due time.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state), 0);
        /// <summary>
        /// The base Send runs the callback on the calling thread; here it runs on the UI thread
        /// while the caller blocks, and an exception it throws is rethrown to the caller.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
        /// <summary>
        /// The base CreateCopy returns a new SynchronizationContext; here the same instance is
        /// returned, so copies share this queue.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        public void Post(Action work, long delayMillis)
        {
            lock (_gate)
            {
                var item = (_clock.ElapsedMilliseconds + Math.Max(0, delayMillis), _seq++, work);
                var index = _queue.FindIndex(q => q.Due > item.Item1);
                _queue.Insert(index < 0 ? _queue.Count : index, item);
                Monitor.PulseAll(_gate);
            }
        }

        /// <summary>Runs the work on the UI thread and waits for it; its exception is rethrown.</summary>
        public void Invoke(Action work)
        {
            if (IsUiThread)
            {
                work();
                return;
            }

            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(
                    () =>
                    {
                        try
                        {
                            work();
                        }
                        catch (Exception e)
                        {
                            error = e;
                        }
                        finally
                        {
                            done.Set();
                        }
                    },
                    0);
                while (!done.Wait(100))
                {
                    if (!_thread.IsAlive)
                    {
                        throw new InvalidOperationException("The UI thread has stopped.");
                    }
                }
            }

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>True while something is running or due within the horizon.</summary>
        public bool Busy(long horizonMillis)
        {
            lock (_gate)
            {
                return _running || (_queue.Count > 0 && _queue[0].Due <= _clock.ElapsedMilliseconds + horizonMillis);
            }
        }

        public void Stop()
        {
            lock (_gate)
            {
                _stopping = true;
                Monitor.PulseAll(_gate);
            }

            if (!IsUiThread)
            {
                _thread.Join(5000);
            }
        }

        private void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action work;
                lock (_gate)
                {
                    while (true)
                    {
                        if (_stopping)
                        {
                            return;
                        }

                        var now = _clock.ElapsedMilliseconds;
                        if (_queue.Count > 0 && _queue[0].Due <= now)
                        {
                            work = _queue[0].Work;
                            _queue.RemoveAt(0);
                            _running = true;
                            break;
                        }

                        Monitor.Wait(_gate, _queue.Count > 0 ? (int)Math.Min(int.MaxValue, _queue[0].Due - now) : Timeout.Infinite);
                    }
                }

                try
                {
                    work();
                }
                catch (Exception e)
                {
                    _onError(e);
                }
                finally
                {
                    lock (_gate)
                    {
                        _running = false;
                        Executed++;
                    }
                }
            }
        }
    }
}

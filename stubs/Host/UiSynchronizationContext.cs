// Stands in for Android's UI thread (its Looper and the SynchronizationContext Xamarin.Android puts on
// it): one thread runs the view-model code; work posted from elsewhere is queued and run by that
// thread when it pumps.

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace RENSARIX.Host
{
    /// <summary>
    /// Single-threaded SynchronizationContext pumped by the host's main thread. Post and Send queue
    /// work; async void methods report OperationStarted/OperationCompleted, which are counted.
    /// <see cref="RunUntilIdle"/> pumps until nothing is queued, no async void operation (nor
    /// tracked background work) is outstanding and nothing arrived during a short quiet period.
    /// </summary>
    public sealed class UiSynchronizationContext : SynchronizationContext
    {
        private readonly object _gate = new object();
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly List<Exception> _unhandled = new List<Exception>();
        private int _outstanding;
        private Thread _pumpThread;

        public UiSynchronizationContext()
        {
            IdleTimeout = TimeSpan.FromSeconds(10);
            QuietPeriod = TimeSpan.FromMilliseconds(150);
        }

        /// <summary>How long RunUntilIdle waits at most.</summary>
        public TimeSpan IdleTimeout { get; set; }

        /// <summary>How long the queue must stay empty (with nothing outstanding) to count as idle.</summary>
        public TimeSpan QuietPeriod { get; set; }

        /// <summary>Called (on the UI thread) with each exception that escaped work run on this context.</summary>
        public Action<Exception> UnhandledException { get; set; }

        /// <summary>Exceptions that escaped work run on this context (Android would crash on them).</summary>
        public IReadOnlyList<Exception> UnhandledExceptions
        {
            get { lock (_gate) { return _unhandled.ToArray(); } }
        }

        /// <summary>Async void operations and tracked background work not finished yet.</summary>
        public int OutstandingOperations
        {
            get { return Volatile.Read(ref _outstanding); }
        }

        /// <summary>True on the thread that is currently pumping this context.</summary>
        public bool IsUiThread
        {
            get { return _pumpThread == Thread.CurrentThread && Current == this; }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Enqueue(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread)
            {
                d(state);
                return;
            }

            Exception failure = null;
            using (var done = new ManualResetEventSlim(false))
            {
                Enqueue(() =>
                {
                    try { d(state); }
                    catch (Exception e) { failure = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (failure != null)
            {
                throw new InvalidOperationException("Work sent to the UI context failed.", failure);
            }
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref _outstanding);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _outstanding);
            Signal();
        }

        /// <summary>Runs the action on the UI thread now if called there, else queues it (like RunOnUiThread).</summary>
        public void RunOnUiThread(Action action)
        {
            if (IsUiThread)
            {
                action();
            }
            else
            {
                Enqueue(action);
            }
        }

        /// <summary>
        /// Runs work on the thread pool (as an Android service or worker thread would), counted as
        /// outstanding until it ends so RunUntilIdle waits for it. Exceptions are reported.
        /// </summary>
        public void RunInBackground(Func<Task> work)
        {
            OperationStarted();
            Task.Run(async () =>
            {
                try { await work().ConfigureAwait(false); }
                catch (Exception e) { Enqueue(() => { throw new AggregateException("Background work failed.", e); }); }
                finally { OperationCompleted(); }
            });
        }

        /// <summary>
        /// Runs the action on the calling thread with this context installed (the calling thread
        /// becomes the UI thread). Exceptions are reported like those of queued work, not thrown.
        /// </summary>
        public void Invoke(Action action)
        {
            WithContext(() => RunSafely(action));
        }

        /// <summary>
        /// Pumps queued work on the calling thread until idle (see class summary). Returns false if
        /// the bounded wait (IdleTimeout) ran out first.
        /// </summary>
        public bool RunUntilIdle()
        {
            var result = false;
            WithContext(() => result = Pump());
            return result;
        }

        private bool Pump()
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                Action next;
                while ((next = TryDequeue()) != null)
                {
                    RunSafely(next);
                    if (clock.Elapsed > IdleTimeout)
                    {
                        return false;
                    }
                }

                var remaining = IdleTimeout - clock.Elapsed;
                if (remaining <= TimeSpan.Zero)
                {
                    return false;
                }

                lock (_gate)
                {
                    if (_queue.Count > 0)
                    {
                        continue;
                    }
                    var wait = OutstandingOperations > 0
                        ? remaining
                        : (QuietPeriod < remaining ? QuietPeriod : remaining);
                    var signalled = Monitor.Wait(_gate, wait);
                    if (!signalled && _queue.Count == 0 && OutstandingOperations <= 0)
                    {
                        return true;
                    }
                }
            }
        }

        private void WithContext(Action action)
        {
            var previous = Current;
            var previousThread = _pumpThread;
            _pumpThread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            try
            {
                action();
            }
            finally
            {
                SetSynchronizationContext(previous);
                _pumpThread = previousThread;
            }
        }

        private void RunSafely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                lock (_gate)
                {
                    _unhandled.Add(e);
                }
                var handler = UnhandledException;
                if (handler != null)
                {
                    handler(e);
                }
            }
        }

        private void Enqueue(Action action)
        {
            lock (_gate)
            {
                _queue.Enqueue(action);
                Monitor.PulseAll(_gate);
            }
        }

        private Action TryDequeue()
        {
            lock (_gate)
            {
                return _queue.Count > 0 ? _queue.Dequeue() : null;
            }
        }

        private void Signal()
        {
            lock (_gate)
            {
                Monitor.PulseAll(_gate);
            }
        }
    }
}

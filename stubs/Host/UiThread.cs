// Stand-in for the phone's main thread: one UI SynchronizationContext with a work queue, counting
// outstanding async-void operations so the host can wait until the app is idle ("settle").
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Host
{
    public sealed class UiThread : SynchronizationContext, IDisposable
    {
        readonly object _gate = new object();
        readonly Queue<(SendOrPostCallback Run, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        readonly Thread _thread;
        int _outstanding;
        bool _busy, _stopped;
        DateTime _lastActivity = DateTime.UtcNow;

        /// <summary>Exceptions thrown by queued work (e.g. an async void handler) land here.</summary>
        public Action<Exception> Crashed;

        public UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool IsUiThread => Thread.CurrentThread == _thread;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_gate)
            {
                _queue.Enqueue((d, state));
                _lastActivity = DateTime.UtcNow;
                Monitor.PulseAll(_gate);
            }
        }

        /// <summary>Something outside the UI thread happened (an HTTP answer came): idle time starts anew.</summary>
        public void Touch()
        {
            lock (_gate)
            {
                _lastActivity = DateTime.UtcNow;
                Monitor.PulseAll(_gate);
            }
        }

        public override void OperationStarted()
        {
            lock (_gate)
                _outstanding++;
        }

        public override void OperationCompleted()
        {
            lock (_gate)
            {
                _outstanding--;
                _lastActivity = DateTime.UtcNow;
                Monitor.PulseAll(_gate);
            }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback Run, object State) item;
                lock (_gate)
                {
                    while (_queue.Count == 0 && !_stopped)
                        Monitor.Wait(_gate);
                    if (_stopped)
                        return;
                    item = _queue.Dequeue();
                    _busy = true;
                }
                try
                {
                    item.Run(item.State);
                }
                catch (Exception e)
                {
                    Crashed?.Invoke(e);
                }
                lock (_gate)
                {
                    _busy = false;
                    _lastActivity = DateTime.UtcNow;
                    Monitor.PulseAll(_gate);
                }
            }
        }

        /// <summary>Runs <paramref name="action"/> on the UI thread and waits for it; its exception is rethrown here.</summary>
        public T Invoke<T>(Func<T> action)
        {
            if (IsUiThread)
                return action();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { result = action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, null);
                if (!done.Wait(TimeSpan.FromSeconds(60)))
                    throw new TimeoutException("the UI thread did not run the command within 60 s");
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        /// <summary>
        /// Waits until the queue is empty and no async-void operation is outstanding (idle for <paramref name="grace"/>,
        /// so that a continuation of an un-awaited task can still arrive), or until nothing was queued for
        /// <paramref name="quiet"/> while operations are still outstanding (long timers), or <paramref name="cap"/>; once idle,
        /// <paramref name="userTurn"/> (e.g. an alert waits for an answer) ends the wait without the quiet time.
        /// </summary>
        public void Settle(TimeSpan grace, TimeSpan quiet, TimeSpan cap, Func<bool> userTurn)
        {
            if (IsUiThread)
                throw new InvalidOperationException("Settle is called from the driver's thread, not the UI thread");
            var start = DateTime.UtcNow;
            lock (_gate)
            {
                while (!_stopped)
                {
                    var now = DateTime.UtcNow;
                    if (now - start >= cap)
                        return;
                    if (_queue.Count == 0 && !_busy && HttpWatch.InFlight <= 0)
                    {
                        var idle = now - _lastActivity;
                        if (idle >= (_outstanding <= 0 || userTurn() ? grace : quiet))
                            return;
                    }
                    Monitor.Wait(_gate, 20);
                }
            }
        }

        public void Dispose()
        {
            lock (_gate)
            {
                _stopped = true;
                Monitor.PulseAll(_gate);
            }
            if (!IsUiThread)
                _thread.Join(TimeSpan.FromSeconds(5));
        }
    }
}

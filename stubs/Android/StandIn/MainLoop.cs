// Stand-in for the phone's main (UI) thread and its looper: one thread that runs posted work in order and delayed
// work when it falls due, with a SynchronizationContext so that awaits on it come back to it, as Android's does.
// Work that throws is an app crash: it is kept in Crashes, written to the error output and the loop goes on.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace StandIn
{
    public sealed class MainLoop
    {
        readonly object _gate = new object();
        readonly SortedDictionary<(long Due, long Seq), Action> _queue = new SortedDictionary<(long, long), Action>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly Thread _thread;
        long _seq;
        long _lastWork;
        int _busyHandles;
        bool _stopped;

        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        /// <summary>
        /// Exceptions that escaped the app's work on the main thread (the phone would close the app).
        /// </summary>
        public List<Exception> Crashes { get; } = new List<Exception>();

        public bool IsMainThread => Thread.CurrentThread == _thread;

        /// <summary>
        /// The app's code threw where nothing catches it (the phone would close the app).
        /// </summary>
        public void Crash(Exception e)
        {
            lock (Crashes)
            {
                Crashes.Add(e);
            }
            Console.Error.WriteLine($"[crash] {e}");
        }

        long Now => _clock.ElapsedMilliseconds;

        public void Post(Action action) => Post(action, TimeSpan.Zero);

        public void Post(Action action, TimeSpan delay)
        {
            lock (_gate)
            {
                if (_stopped)
                {
                    return;
                }
                _queue.Add((Now + (long)Math.Max(0, delay.TotalMilliseconds), _seq++), action);
                Monitor.PulseAll(_gate);
            }
        }

        /// <summary>
        /// Runs the function on the main thread and waits for it; its exception is thrown here.
        /// </summary>
        public T Send<T>(Func<T> function)
        {
            if (IsMainThread)
            {
                return function();
            }

            var done = new ManualResetEventSlim();
            T result = default;
            Exception error = null;
            Post(() =>
            {
                try
                {
                    result = function();
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        public void Send(Action action) => Send<object>(() => { action(); return null; });

        /// <summary>
        /// The phone is switched off: what is queued is dropped, and so is what is posted from now on.
        /// </summary>
        public void Stop()
        {
            lock (_gate)
            {
                _stopped = true;
                _queue.Clear();
                Monitor.PulseAll(_gate);
            }
        }

        /// <summary>
        /// Marks work in progress outside the loop (a request on the network, a running animation) until the
        /// returned handle is disposed; WaitIdle waits for it.
        /// </summary>
        public IDisposable Busy()
        {
            Interlocked.Increment(ref _busyHandles);
            return new Handle(this);
        }

        /// <summary>
        /// Waits until the phone has settled: nothing due on the loop within the quiet time, no work in progress
        /// and no work run for the quiet time. False when it has not settled within the limit.
        /// </summary>
        public bool WaitIdle(TimeSpan quiet, TimeSpan limit)
        {
            var end = Now + (long)limit.TotalMilliseconds;
            while (Now < end)
            {
                lock (_gate)
                {
                    var now = Now;
                    var nextDue = _queue.Count == 0 ? long.MaxValue : FirstKey().Due;
                    if (Volatile.Read(ref _busyHandles) == 0 && nextDue > now + quiet.TotalMilliseconds
                        && now - Interlocked.Read(ref _lastWork) >= quiet.TotalMilliseconds)
                    {
                        return true;
                    }
                }
                Thread.Sleep(10);
            }
            return false;
        }

        (long Due, long Seq) FirstKey()
        {
            using var e = _queue.Keys.GetEnumerator();
            e.MoveNext();
            return e.Current;
        }

        void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new LoopContext(this));
            while (true)
            {
                Action work;
                lock (_gate)
                {
                    while (true)
                    {
                        if (_stopped)
                        {
                            return;
                        }
                        if (_queue.Count > 0)
                        {
                            var first = FirstKey();
                            var wait = first.Due - Now;
                            if (wait <= 0)
                            {
                                work = _queue[first];
                                _queue.Remove(first);
                                break;
                            }
                            Monitor.Wait(_gate, (int)Math.Min(wait, int.MaxValue));
                        }
                        else
                        {
                            Monitor.Wait(_gate);
                        }
                    }
                }

                try
                {
                    work();
                }
                catch (Exception e)
                {
                    Crash(e);
                }
                Interlocked.Exchange(ref _lastWork, Now);
            }
        }

        sealed class Handle : IDisposable
        {
            MainLoop _loop;

            internal Handle(MainLoop loop)
            {
                _loop = loop;
            }

            public void Dispose()
            {
                var loop = Interlocked.Exchange(ref _loop, null);
                if (loop != null)
                {
                    Interlocked.Decrement(ref loop._busyHandles);
                    Interlocked.Exchange(ref loop._lastWork, loop.Now);
                }
            }
        }

        sealed class LoopContext : SynchronizationContext
        {
            readonly MainLoop _loop;

            internal LoopContext(MainLoop loop)
            {
                _loop = loop;
            }

            public override void Post(SendOrPostCallback d, object state) => _loop.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _loop.Send(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

// Stands in for the Android main (UI) thread and its Looper: one thread that runs posted work in order.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace TextPlatform
{
    /// <summary>
    /// The phone's main thread: runs posted work one item at a time, in order, and is the
    /// SynchronizationContext of that thread, so that <c>await</c> continuations come back to it.
    /// It counts queued work and started asynchronous operations (async void methods) so that the
    /// phone can tell when the app is idle.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue =
            new BlockingCollection<(SendOrPostCallback, object)>();

        private readonly Thread _thread;
        private int _pending;
        private int _operations;

        /// <summary>
        /// Starts the loop on a thread of its own.
        /// </summary>
        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        /// <summary>
        /// Raised on the main thread when posted work throws (on a phone, the app would crash).
        /// </summary>
        public event Action<Exception> Crashed;

        /// <summary>
        /// True on the loop's own thread.
        /// </summary>
        public bool IsMainThread => Thread.CurrentThread == _thread;

        /// <summary>
        /// True when work is queued or running.
        /// </summary>
        public bool HasWork => Volatile.Read(ref _pending) > 0;

        /// <summary>
        /// True while asynchronous operations (async void methods) started on the loop are in flight.
        /// </summary>
        public bool HasOperations => Volatile.Read(ref _operations) > 0;

        /// <inheritdoc/>
        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add((d, state));
        }

        /// <inheritdoc/>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }

            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
            }

            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Runs a function on the main thread and returns its result to the caller's thread.
        /// </summary>
        public T Invoke<T>(Func<T> func)
        {
            T result = default;
            Send(_ => result = func(), null);
            return result;
        }

        /// <inheritdoc/>
        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        /// <inheritdoc/>
        public override void OperationCompleted()
        {
            if (Interlocked.Decrement(ref _operations) < 0)
            {
                Interlocked.Exchange(ref _operations, 0);
            }
        }

        /// <summary>
        /// Forgets the operations in flight, as when the app's process is started anew: handlers of
        /// the previous app that still wait (e.g. on a dialog nobody answers) no longer count.
        /// </summary>
        internal void ForgetOperations() => Interlocked.Exchange(ref _operations, 0);

        /// <inheritdoc/>
        public override SynchronizationContext CreateCopy() => this;

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    Crashed?.Invoke(e);
                }
                finally
                {
                    Interlocked.Decrement(ref _pending);
                }
            }
        }
    }
}

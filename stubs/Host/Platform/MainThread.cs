// Stands in for Android's main (UI) thread and its Looper: one thread runs the posted actions in order and is
// their SynchronizationContext, so the app's async handlers continue on it after each await.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace PRIBETRO.Stubs.Host.Platform
{
    public sealed class MainThread : SynchronizationContext
    {
        private static readonly Lazy<MainThread> instance = new Lazy<MainThread>(() => new MainThread());

        private readonly object gate = new object();
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly List<Exception> errors = new List<Exception>();
        private readonly Thread thread;
        private bool waiting;
        private int operations;
        private int requests;
        private long lastActivity;

        private MainThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
            DiagnosticListener.AllListeners.Subscribe(new HttpRequests(this));
        }

        public static MainThread Instance => instance.Value;

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>Runs on the main thread whenever its queue has run dry (the platform's layout pass).</summary>
        public event Action Drained;

        /// <summary>Unhandled exceptions of posted actions and async void methods, oldest first.</summary>
        public IReadOnlyList<Exception> Errors
        {
            get { lock (gate) return errors.ToArray(); }
        }

        public void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                lastActivity = Environment.TickCount64;
                Monitor.PulseAll(gate);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>
        /// A new app starts: handlers of the one before that still wait (on an alert nobody answers) no longer count.
        /// </summary>
        public void ForgetOperations()
        {
            lock (gate)
            {
                operations = 0;
            }
        }

        // Called by AsyncVoidMethodBuilder: an async void handler started / finished on this context.
        public override void OperationStarted()
        {
            lock (gate)
            {
                operations++;
                lastActivity = Environment.TickCount64;
            }
        }

        public override void OperationCompleted()
        {
            lock (gate)
            {
                operations--;
                lastActivity = Environment.TickCount64;
                Monitor.PulseAll(gate);
            }
        }

        public void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>Runs the function on the main thread and returns its result (or throws its exception).</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
            {
                return function();
            }

            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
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
            }

            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }

            return result;
        }

        /// <summary>
        /// Waits until nothing is queued, no HTTP request is out, no async void handler is running (unless <paramref name="userTurn"/> says
        /// the app waits for the user, e.g. an open alert) and this has held for a short quiet time.
        /// </summary>
        public bool WaitIdle(int timeoutMs, Func<bool> userTurn)
        {
            const int quietMs = 30;
            long deadline = Environment.TickCount64 + timeoutMs;
            lock (gate)
            {
                while (true)
                {
                    long now = Environment.TickCount64;
                    bool idle = waiting && queue.Count == 0 && requests <= 0 && (operations <= 0 || userTurn());
                    if (idle && now - lastActivity >= quietMs)
                    {
                        return true;
                    }

                    if (now >= deadline)
                    {
                        return false;
                    }

                    Monitor.Wait(gate, (int)Math.Min(idle ? quietMs : 50, deadline - now));
                }
            }
        }

        private void RequestCounted(int change)
        {
            lock (gate)
            {
                requests += change;
                lastActivity = Environment.TickCount64;
                Monitor.PulseAll(gate);
            }
        }

        // An HTTP request out (the app's RestService awaits it in a Task that no async void counts): while one is
        // on its way, the app is busy, not idle.
        private sealed class HttpRequests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            private readonly MainThread owner;

            public HttpRequests(MainThread owner)
            {
                this.owner = owner;
            }

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this);
                }
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                {
                    owner.RequestCounted(1);
                }
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    owner.RequestCounted(-1);
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            bool drained = true;
            while (true)
            {
                Action next;
                lock (gate)
                {
                    if (queue.Count == 0 && drained)
                    {
                        waiting = true;
                        Monitor.PulseAll(gate);
                        while (queue.Count == 0)
                        {
                            Monitor.Wait(gate);
                        }

                        waiting = false;
                    }

                    next = queue.Count > 0 ? queue.Dequeue() : null;
                    lastActivity = Environment.TickCount64;
                }

                if (next == null)
                {
                    drained = true;
                    Run(Drained);
                    continue;
                }

                drained = false;
                Run(next);
            }
        }

        private void Run(Action action)
        {
            if (action == null)
            {
                return;
            }

            try
            {
                action();
            }
            catch (Exception e)
            {
                lock (gate)
                {
                    errors.Add(e);
                }

                Console.Error.WriteLine("[erro] " + e);
            }
        }
    }
}

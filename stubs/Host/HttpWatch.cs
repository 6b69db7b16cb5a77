// Part of the phone stand-in: counts the app's HTTP requests in flight (the runtime's HttpClient diagnostics),
// so that "settle" waits for the server's answers and not only for the UI thread's queue.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Host
{
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static HttpWatch instance;
        static int inFlight;

        public static int InFlight => Volatile.Read(ref inFlight);

        /// <summary>Called when a request ends.</summary>
        public static Action Ended;

        public static void Start()
        {
            if (instance == null)
            {
                instance = new HttpWatch();
                DiagnosticListener.AllListeners.Subscribe(instance);
            }
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut"));
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key.EndsWith(".Start"))
                Interlocked.Increment(ref inFlight);
            else if (e.Key.EndsWith(".Stop"))
            {
                Interlocked.Decrement(ref inFlight);
                Ended?.Invoke();
            }
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }
}

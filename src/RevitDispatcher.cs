using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using Autodesk.Revit.UI;

namespace Tordero.Revit.Shared
{
    /// <summary>
    /// Async-to-Revit-API dispatcher. Revit only allows API calls inside a
    /// valid API context. This object registers an IExternalEventHandler,
    /// then forwards queued work via ExternalEvent.Raise().
    ///
    /// Usage:
    ///     dispatcher.Enqueue(app =&gt; { /* runs inside Revit API context */ });
    /// </summary>
    internal sealed class RevitDispatcher : IExternalEventHandler, IDisposable
    {
        private readonly ExternalEvent _event;
        private readonly ConcurrentQueue<Action<UIApplication>> _queue = new ConcurrentQueue<Action<UIApplication>>();

        public RevitDispatcher()
        {
            _event = ExternalEvent.Create(this);
        }

        public void Enqueue(Action<UIApplication> work)
        {
            _queue.Enqueue(work);
            // Several Raise calls before Revit executes can collapse into one Execute, which is
            // why Execute drains the whole queue.
            _event.Raise();
        }

        public void Execute(UIApplication app)
        {
            // Work enqueued while draining is picked up in the same pass; items run in enqueue
            // order.
            while (_queue.TryDequeue(out var work))
            {
                try { work(app); }
                catch (Exception ex) { Debug.WriteLine($"[ixnolor-revit] dispatcher error: {ex}"); }
            }
        }

        public string GetName() => "IxnolorPluginDispatcher";

        /// <summary>
        /// Items still queued at dispose never run.
        /// </summary>
        public void Dispose() => _event.Dispose();
    }
}

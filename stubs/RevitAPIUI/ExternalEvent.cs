// Stand-in for Revit's API (Autodesk.Revit.UI). Revit is a CAD host program and is not rebuilt
// here: this file holds only what src/ calls, plus RunPending, which plays Revit reaching its API
// thread when idle.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Stand-in for Revit's running application; src/ calls none of its members.
    /// </summary>
    public class UIApplication
    {
    }

    /// <summary>
    /// Work that Revit runs in a valid API context when its ExternalEvent has been raised.
    /// </summary>
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    /// <summary>
    /// Raising marks the handler as pending; RunPending executes it later, as Revit does when idle.
    /// </summary>
    public class ExternalEvent
    {
        private static readonly List<ExternalEvent> Pending = new List<ExternalEvent>();
        private readonly IExternalEventHandler _handler;
        private bool _disposed;

        private ExternalEvent(IExternalEventHandler handler)
        {
            _handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        /// <summary>
        /// Runs nothing now; several raises before the next RunPending collapse into one Execute.
        /// </summary>
        public void Raise()
        {
            lock (Pending)
            {
                if (!_disposed && !Pending.Contains(this))
                    Pending.Add(this);
            }
        }

        public void Dispose()
        {
            lock (Pending)
            {
                _disposed = true;
                Pending.Remove(this);
            }
        }

        /// <summary>
        /// Plays Revit reaching its API thread: calls Execute(app) once on the handler of each
        /// event raised since the last call and not disposed.
        /// </summary>
        public static void RunPending(UIApplication app)
        {
            ExternalEvent[] raised;
            lock (Pending)
            {
                raised = Pending.ToArray();
                Pending.Clear();
            }
            foreach (var evt in raised)
            {
                if (!evt._disposed)
                    evt._handler.Execute(app);
            }
        }
    }
}

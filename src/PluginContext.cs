using System;
using Autodesk.Revit.UI;

namespace Tordero.Revit.Shared
{
    public interface IPluginContext
    {
        UIApplication UIApp { get; }
        IBridge Bridge { get; }
        /// <summary>
        /// Work is queued and runs later on the Revit API thread; the call returns before the work
        /// executes.
        /// </summary>
        void RunInRevit(Action<UIApplication> work);
        void MinimizeDialog();
        void RestoreDialog();
    }

    /// <summary>
    /// Concrete context handed to plugins. Wraps Revit's API-context discipline:
    /// plugins call RunInRevit from any thread, and the action executes inside
    /// IExternalEventHandler.Execute() with a valid UIApplication.
    /// </summary>
    public sealed class PluginContext : IPluginContext, IDisposable
    {
        private readonly RevitDispatcher _dispatcher;
        private readonly Action _minimize;
        private readonly Action _restore;

        public PluginContext(UIApplication uiApp, IBridge bridge, Action minimize = null, Action restore = null)
        {
            UIApp = uiApp;
            Bridge = bridge;
            _minimize = minimize;
            _restore = restore;
            // ExternalEvent.Create must be called in a valid Revit API context, so constructing a
            // PluginContext elsewhere fails.
            _dispatcher = new RevitDispatcher();
        }

        public UIApplication UIApp { get; }
        public IBridge Bridge { get; }

        public void RunInRevit(Action<UIApplication> work) => _dispatcher.Enqueue(work);
        /// <summary>
        /// Both actions are optional; with no delegate supplied, minimize and restore do nothing.
        /// </summary>
        public void MinimizeDialog() => _minimize?.Invoke();
        public void RestoreDialog() => _restore?.Invoke();

        public void Dispose() => _dispatcher.Dispose();
    }
}

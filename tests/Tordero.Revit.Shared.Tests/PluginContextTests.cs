/*
 * Checks PluginContext's queue of work for Revit's API thread, with ExternalEvent.RunPending
 * playing Revit reaching idle. Work waits until RunPending and then runs in order. A failing item
 * does not stop the rest. Disposing the context drops queued work. The optional minimize and
 * restore delegates are called when given and skipped when not.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Xunit;

namespace Tordero.Revit.Shared.Tests
{
    /// <summary>
    /// PluginContext as BridgeWindow builds it, with ExternalEvent.RunPending playing Revit.
    /// </summary>
    public class PluginContextTests
    {
        private readonly UIApplication _app = new UIApplication();
        private readonly List<string> _log = new List<string>();

        [Fact]
        public void RunInRevitRunsWorkInQueueOrderOnlyWhenRevitRunsTheEvent()
        {
            using (var ctx = new PluginContext(_app, null))
            {
                // Both items are only queued here, as the empty log shows. The first records
                // whether it receives the UIApplication the context was built with.
                ctx.RunInRevit(app => _log.Add("first, same app: " + (app == _app)));
                ctx.RunInRevit(app => _log.Add("second"));
                Assert.Empty(_log);

                ExternalEvent.RunPending(_app);

                Assert.Equal(new[] { "first, same app: True", "second" }, _log);
            }
        }

        [Fact]
        public void RunInRevitKeepsDrainingPastFailuresAndPicksUpWorkQueuedWhileRunning()
        {
            using (var ctx = new PluginContext(_app, null))
            {
                // The throwing item runs first, so the expected log shows that the later items
                // still run and that the exception does not escape RunPending.
                ctx.RunInRevit(app => throw new InvalidOperationException("plugin fault"));
                ctx.RunInRevit(app =>
                {
                    _log.Add("after the fault");
                    // In the ExternalEvent shown, a raise during Execute only marks the event for
                    // a later RunPending. The expected log therefore requires the context to run
                    // this item within the same pass.
                    ctx.RunInRevit(inner => _log.Add("queued while running"));
                });

                ExternalEvent.RunPending(_app);

                Assert.Equal(new[] { "after the fault", "queued while running" }, _log);
            }
        }

        [Fact]
        public void WorkStillQueuedWhenTheContextIsDisposedNeverRuns()
        {
            var ctx = new PluginContext(_app, null);
            ctx.RunInRevit(app => _log.Add("ran"));

            // Disposing before Revit reaches the event must drop the queued item, so the log stays
            // empty.
            ctx.Dispose();
            ExternalEvent.RunPending(_app);

            Assert.Empty(_log);
        }

        [Fact]
        public void MinimizeAndRestoreCallTheirDelegatesAndDoNothingWithoutThem()
        {
            // bare gets no delegates, so its calls must neither throw nor log anything.
            using (var ctx = new PluginContext(_app, null, () => _log.Add("minimize"), () => _log.Add("restore")))
            using (var bare = new PluginContext(_app, null))
            {
                ctx.MinimizeDialog();
                ctx.RestoreDialog();
                bare.MinimizeDialog();
                bare.RestoreDialog();
            }

            Assert.Equal(new[] { "minimize", "restore" }, _log);
        }
    }
}

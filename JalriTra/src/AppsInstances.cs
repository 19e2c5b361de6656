/*
 * Applies a worker delta in a fixed order. It closes feeds for stopped and restarted workers,
 * waits briefly if anything restarts, then opens feeds and registers running workers for restarts
 * and starts. The feed key and the process key are both the app code. A failed open or close is
 * only traced, so one failed feed does not halt the rest of the delta.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace JalriTra {
    public class AppsInstances : IAppsInstances {
        private readonly Action<WorkerDeltaSnapshotDto> _applyDelta;

        public AppsInstances(IWcfWorkersFeed wcfAppsFeeds, IRunningWorkersRepository runningWorkersRepository) {
            this._applyDelta = delta => {
                // do restarts
                foreach(var restart in delta.ToRestart) {
                    Trace.TraceInformation("Restarting feed: " + restart);
                }

                // Restarted apps are closed here together with stopped ones, so the start loop
                // below can reopen them.
                foreach (var close in delta.ToStop.Select(i => i.Configuration).Concat(delta.ToRestart)) {
                    Trace.TraceInformation("Closing feed: " + close);
                    if (!wcfAppsFeeds.CloseFeed(WcfKey(close))) {
                        Trace.TraceInformation("Closing failed: " + close);
                    }
                }

                //Wait two seconds after killing an app and before we restart it
                if (delta.ToRestart.Any()) {
                    // The pause happens once per delta, not once per restarted app; a delta with
                    // only starts and stops skips it.
                    Thread.Sleep(2000);
                }

                //start instances
                foreach (var open in delta.ToRestart.Concat(delta.ToStart)) {
                    // Any app whose code is still running now, after its feed was closed, is skipped here.
                    if (runningWorkersRepository.All().Any(r => r.Configuration.AppCode == open.AppCode)) {
                        Trace.TraceInformation(String.Format("Feed '{0}' will not start a new instance as the old one is still running.", open));
                        continue;
                    }

                    Trace.TraceInformation("Opening feed: " + open);
                    // A failed OpenFeed still falls through to New, so the worker is registered
                    // even without an open feed.
                    if (!wcfAppsFeeds.OpenFeed(WcfKey(open))) {
                        Trace.TraceInformation("OpenFeed failed: " + open);
                    }

                    Trace.TraceInformation("Starting: " + open);
                    runningWorkersRepository.New(ProcessKey(open), open);
                }
            };
        }

        public void ApplyDelta(WorkerDeltaSnapshotDto delta) {
            _applyDelta(delta);
        }

        private String WcfKey(WorkerConfigDto appConfig) {
            return appConfig.AppCode;
        }

        private String ProcessKey(WorkerConfigDto appConfig) {
            return appConfig.AppCode;
        }
    }
}

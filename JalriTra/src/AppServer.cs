/*
 * Each Reload takes a fresh worker delta snapshot from the injected delta source and passes it
 * straight to the app instances, so each call acts on the state at that moment.
 */
using System;
using System.Diagnostics;

namespace JalriTra {
    public class AppServer : IAppServer
    {
        private readonly Action _reload;

        public AppServer(IWorkerDelta appsDelta, IAppsInstances appsInstances)
        {
            // The snapshot must be taken before ApplyDelta, because it is the snapshot that gets
            // applied.
            _reload = () =>
            {
                Trace.TraceInformation("calling MakeStateSnapshot ...");
                var appsDeltaSnapshot = appsDelta.MakeStateSnapshot();
                Trace.TraceInformation("appsDeltaSnapshot=" + appsDeltaSnapshot);
                
                Trace.TraceInformation("calling ApplyDelta ...");
                appsInstances.ApplyDelta(appsDeltaSnapshot);
            };
        }

        public void Reload() {
            _reload();
        }
    }
}

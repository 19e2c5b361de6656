/*
 * Runs one task in a separate worker and returns its result. First it opens an IPC server that
 * serves the task template XML and receives the worker's result and callbacks, and only then
 * starts the worker process with the server's address. It then waits for the process to exit,
 * polling every five seconds, or stops waiting when cancellation is requested and kills the
 * worker. Both owned instances are disposed when the using blocks end, the worker process first
 * and the server last.
 */
using System;
using System.Diagnostics;
using System.Threading;
using GarvaTix.Domain.WorkerShared;
using GaltaNorRuntime.Domain;
using TeldaTec.Domain.Worker.ErrorHandling;
using Autofac.Features.OwnedInstances;

namespace GarvaTix.Domain.WorkerClient
{
    class WorkerClient
    {
        private readonly Func<Owned<IWorkerProcess>> _workerProcessFactory;
        private readonly Func<Owned<IWorkerIpcServer>> _ipcServerFactory;
        private readonly IWorkerErrorPolicy _errorPolicy;

        public WorkerClient(Func<Owned<IWorkerProcess>> workerProcessFactory, Func<Owned<IWorkerIpcServer>> ipcServerFactory, IWorkerErrorPolicy errorPolicy)
        {
            if (workerProcessFactory == null)
                throw new ArgumentNullException("workerProcessFactory");
            if (ipcServerFactory == null)
                throw new ArgumentNullException("ipcServerFactory");
            if (errorPolicy == null)
                throw new ArgumentNullException("errorPolicy");

            _workerProcessFactory = workerProcessFactory;
            _ipcServerFactory = ipcServerFactory;
            _errorPolicy = errorPolicy;
        }

        public string RunTask(string taskRunTemplateXml, TaskRunCallbacks taskRunCallbacks, CancellationToken cancellationToken)
        {
            string result = null;
            using (var ipcServer = _ipcServerFactory())
                using (var workerProcess = _workerProcessFactory())
                {

                    Trace.TraceInformation("FLOW:workerClient.RunTask ...");
                    // The lambda captures the local result, so the value the worker reports
                    // through the server lands in this variable before the process exits.
                    var uriAddress = ipcServer.Value.Open(taskRunTemplateXml, r => { result = r; }, taskRunCallbacks);

                    Trace.TraceInformation("FLOW:workerProcess.Value.Start ...");
                    workerProcess.Value.Start(uriAddress);
                    
                    var ready = false;
                    // Each pass waits up to 5 seconds, so a cancellation is noticed within about
                    // that time; without cancellation the loop waits as long as the worker runs.
                    while (!ready && !cancellationToken.IsCancellationRequested)
                    {
                        if (workerProcess.Value.WaitForExit(new TimeSpan(0, 0, 5)))
                            ready = true;
                    }

                    try
                    {
                        // The finally block still runs after this return, so the error policy can
                        // throw in place of the returned result.
                        if (ready)
                            return result;

                        try
                        {
                            // Failures such as the process having already exited are only logged,
                            // so the worker's errors are still checked below.
                            workerProcess.Value.Kill();
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceWarning(ex.ToString());
                        }
                    }
                    finally
                    {
                        // Runs on both the normal and the cancelled path, with a snapshot of the
                        // errors the worker reported through the server.
                        _errorPolicy.ThrowIfRequired(ipcServer.Value.ClientSiteErrors);
                    }
                }

            // Reached only after cancellation, with whatever result the worker had reported by
            // then, possibly null.
            return result;
        }
    }
}

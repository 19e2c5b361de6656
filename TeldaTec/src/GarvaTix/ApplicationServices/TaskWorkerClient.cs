/*
 * Builds a new factory on every call, asks it for a client or a server, and passes the arguments
 * straight on. RunTask returns the client's result unchanged.
 */
using System.Diagnostics;
using System.Threading;
using GaltaNorRuntime.Domain;
using TeldaTec.ApplicationServices.Worker.Factories;

namespace GarvaTix.ApplicationServices
{
    /// <summary>
    /// Entry points that wire up the client or server through their factories for a single run.
    /// </summary>
    public class TaskWorkerClient
    {
        public string RunTask(string taskRunTemplateXml, TaskRunCallbacks runCallbacks, CancellationToken cancellationToken)
        {
            Trace.TraceInformation("FLOW:new WorkerClientFactory().Build()...");
            var client = new WorkerClientFactory().Build();
            Trace.TraceInformation("FLOW:orkerClient.RunTask ...");
            return client.RunTask(taskRunTemplateXml, runCallbacks, cancellationToken);
        }
    }

    public class TaskWorkerServer
    {
        public void Run(string uriString)
        {
            var server = new WorkerServerFactory().Build();
            // The address string is passed on unchanged, and Run returns only when the server's
            // Run returns.
            server.Run(uriString);
        }
    }
}

/*
 * Stands in for a worker process without launching one. Start calls TaskWorkerServer.Run with the
 * address on the caller's thread. WaitForExit then always reports that the worker has exited,
 * while Kill and Dispose do nothing and ProcessId is 0.
 */
using System;
using GarvaTix.Domain.WorkerClient;
using GarvaTix.ApplicationServices;

namespace TeldaTec.Infrastructure.Worker
{
    class WorkerProcessInProcess : IWorkerProcess
    {
        public void Dispose()
        {
        }

        public void Kill()
        {
        }

        public void Start(string arguments)
        {
            var server = new TaskWorkerServer();
            server.Run(arguments);
        }

        public bool WaitForExit(TimeSpan timeout)
        {
            return true;
        }

        public int ProcessId
        {
            get { return 0; }
        }
    }
}

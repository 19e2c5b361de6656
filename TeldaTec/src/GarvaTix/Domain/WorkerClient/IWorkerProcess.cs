/*
 * Contract for a disposable worker process that is started with arguments, waited on with a
 * timeout, or killed, and exposes its process id.
 */
using System;

namespace GarvaTix.Domain.WorkerClient
{
    internal interface IWorkerProcess: IDisposable
    {
        void Start(string arguments);
        bool WaitForExit(TimeSpan timeout);
        void Kill();
        int ProcessId { get; }
    }
}

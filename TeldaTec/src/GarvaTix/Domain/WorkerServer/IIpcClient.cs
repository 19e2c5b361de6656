/*
 * Contract that connects to a URI string and runs a job against an IWorkerMaster.
 */
using System;
using GarvaTix.Domain.WorkerShared;

namespace GarvaTix.Domain.WorkerServer
{
    internal interface IIpcClient
    {
        void DoClientJob(string uriString, Action<IWorkerMaster> job);
    }
}

/*
 * Contract for an IPC host that takes task-run template XML and callbacks, returns a string from
 * Open, and collects client-site errors.
 */
using System;
using System.Collections.Generic;
using GaltaNorRuntime.Domain;

namespace GarvaTix.Domain.WorkerClient
{
    internal interface IWorkerIpcServer: IDisposable
    {
        string Open(string taskRunTemplateXml, Action<string> onResult, TaskRunCallbacks taskRunCallbacks);
        IEnumerable<Exception> ClientSiteErrors { get; }
    }
}

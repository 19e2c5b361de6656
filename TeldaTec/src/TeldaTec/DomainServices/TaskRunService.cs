/*
 * Runs a task-run template on a dedicated thread through a TaskWorkerClient and returns the
 * resulting XML as a Task. Queue only traces and forwards to QueueOutProcess. QueueOutProcess
 * links the blocking RunTask call to the caller through a TaskCompletionSource, which the worker
 * thread completes with the result, cancellation or exception. The four injected services are
 * stored by the constructor for the class's use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using GaltaNorEndPointCore.Domain;
using GaltaNorEndPointCore.Domain.Repositories.Environments;
using GaltaNorEndPointCore.Infrastructure;
using TeldaTec.Infrastructure;
using TeldaTec.Infrastructure.Worker;
using GaltaNorRuntime.Domain;
using GaltaNorRuntime.InfrastructureServices;
using GaltaNorRuntimeCore.Domain.Services;
using GarvaTix.ApplicationServices;

namespace TeldaTec.DomainServices
{    
    class TaskRunService : IBusinessTaskRunService
    {
        private readonly IEnvironmentConfigRepository _environmentConfigRepository;
        private readonly IEnvironmentInstanceService _environmentInstanceService;
        private readonly XmlExportImportService _exportImportService;
        private readonly TrustedXmlSigningService _trustedXmlSigningService;


        public TaskRunService(IEnvironmentConfigRepository environmentConfigRepository, IEnvironmentInstanceService environmentInstanceService, XmlExportImportService exportImportService, TrustedXmlSigningService trustedXmlSigningService)
        {
            _environmentConfigRepository = environmentConfigRepository;
            _environmentInstanceService = environmentInstanceService;
            _exportImportService = exportImportService;
            _trustedXmlSigningService = trustedXmlSigningService;
        }



        /// <summary>
        /// Returns as soon as the thread is started; the returned task completes later, when
        /// RunTask finishes on that thread.
        /// </summary>
        public Task<string> Queue(string taskRunTemplateXml, TaskRunCallbacks runCallbacks)
        {
            Trace.TraceInformation("FLOW:TaskRunService.Queue...");
            var workerTask =  QueueOutProcess(taskRunTemplateXml, runCallbacks);
            Trace.TraceInformation("FLOW:Queue done");
            return workerTask;
        }

        public Task<string> QueueOutProcess(string taskRunTemplateXml, TaskRunCallbacks runCallbacks)
        {
            try
            {
                // The completion source is the only link between the worker thread and the caller,
                // and each branch below sets it once.
                var tcs = new TaskCompletionSource<string>();

                // A new thread per call rather than a pool thread, so a long blocking RunTask
                // holds no pool worker; being a foreground thread by default, it also keeps the
                // process alive until it ends.
                var thread = new Thread(() =>
                {
                    try
                    {
                        // The token source is local and not cancelled here, so RunTask receives a
                        // token that is never signalled; it is disposed whether RunTask returns or
                        // throws.
                        using (var cancellationTokenSource = new CancellationTokenSource())
                        {
                            Trace.TraceInformation("FLOW:new TaskWorkerClient() ...");
                            var worker = new TaskWorkerClient();
                            Trace.TraceInformation("FLOW:worker.RunTask...");
                            var xml = worker.RunTask(taskRunTemplateXml, runCallbacks,cancellationTokenSource.Token);
                            Trace.TraceInformation("FLOW:worker.RunTask done");
                            tcs.SetResult(xml);
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        // A TaskCanceledException from RunTask ends the task as canceled rather
                        // than faulted, so awaiting code sees a cancellation.
                        tcs.SetCanceled();
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError(e.ToString());
                        // Any other exception is traced and stored on the task, where it is
                        // rethrown to whoever awaits it.
                        tcs.SetException(e);
                    }

                });
                Trace.TraceInformation("FLOW starting thread ....");
                thread.Start();
                Trace.TraceInformation("FLOW starting thread end");
                return tcs.Task;
            }
            catch(Exception e)
            {
                
                // Only failures in creating or starting the thread reach here; errors inside the
                // thread go through the completion source instead.
                Trace.TraceError(e.ToString());
                throw;
            }
                                      
        }


       
    }
}

/*
 * Worker-side half of the task protocol. WorkerServer.Run connects to the master's address through
 * an owned IPC client, asks it for the task template XML, and runs the task synchronously through
 * an ITaskRunner. It then sends back either the result string or the error text. TaskWorkerRunner
 * is the runner: it imports the template XML with the trusted signing service, binds it to the
 * on-premises environment configs and builds a runtime and a task instance. It runs the task and
 * disposes it on both the success and the failure path. Debug output and business events flow back
 * to the master while the task runs.
 */
using System;
using System.Linq;
using GaltaNorRuntime.Domain;
using System.Diagnostics;
using GaltaNorEndPointCore.Domain;
using GaltaNorEndPointCore.Domain.BusinessTasks;
using GaltaNorEndPointCore.Domain.BusinessTasks.Runtime;
using GaltaNorEndPointCore.Domain.BusinessTasks.Template;
using GaltaNorRuntimeCore.Domain.Services;
using GaltaNorEndPointCore.Domain.BusinessTasks.Runtime.Templates;
using GaltaNorEndPointCore.Domain.Repositories.Environments;
using GaltaNorRuntime.Infrastructure;
using GarvaTix.Domain.WorkerShared;
using Autofac.Features.OwnedInstances;

namespace GarvaTix.Domain.WorkerServer
{
    /// <summary>
    /// Turns template XML into a running task; holds no per-run state, so each call builds
    /// everything fresh.
    /// </summary>
    class TaskWorkerRunner : WorkerServer.ITaskRunner
    {
        private readonly XmlExportImportService _exportImportService;
        private readonly TrustedXmlSigningService _trustedXmlSigningService;
        private readonly IEnvironmentConfigRepository _environmentConfigRepository;
        private readonly IEnvironmentRuntimeFactory _environmentRuntimeFactory;

        public TaskWorkerRunner(XmlExportImportService exportImportService, TrustedXmlSigningService trustedXmlSigningService, IEnvironmentConfigRepository environmentConfigRepository, IEnvironmentRuntimeFactory environmentRuntimeFactory)
        {
            _exportImportService = exportImportService;
            _trustedXmlSigningService = trustedXmlSigningService;
            _environmentConfigRepository = environmentConfigRepository;
            _environmentRuntimeFactory = environmentRuntimeFactory;
        }

        public string RunTaskSync(string taskRunTemplateXml, CloudStairsFramework.Domain.TaskRuntimeCallbacks taskCallbacks)
        {
            #region create task from template and validate signature

            // The signing service is passed both to the import and to Initialize, so the template
            // can use it after it is read.
            var taskRunTemplate = _exportImportService.ImportFromXml<TaskRunTemplate>(taskRunTemplateXml, _trustedXmlSigningService);
            taskRunTemplate.Initialize(_trustedXmlSigningService, _exportImportService);

            #endregion

            #region create task run
            

            // Binds the template to the environment configs held in the repository, which the
            // runtime model then uses with the environment runtime factory.
            var settings = new TaskRunTemplateBoundedOnPremisesConfigs(taskRunTemplate, _environmentConfigRepository);
            var runtime = new TaskRuntimeModel(settings, _environmentRuntimeFactory);

            // The same callbacks go to the runtime and to the task instance, so output from either
            // reaches the master.
            var taskRun = new TaskInstance(runtime.ToTaskRuntime(taskCallbacks), taskCallbacks);

            #endregion

            #region run task

            try
            {

                var result = taskRun.Run();
                // The task is disposed before returning on success and before rethrowing on
                // failure; "throw;" keeps the original stack trace.
                taskRun.Dispose();
                return result;

            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                taskRun.Dispose();
                throw;
            }

            #endregion
        }
    }

    /// <summary>
    /// Connects to the master and runs exactly one task per Run call, reporting the outcome over
    /// the same channel.
    /// </summary>
    class WorkerServer
    {
        private readonly Func<Owned<IIpcClient>> _ipcClientFactory;
        private readonly ITaskRunner _taskWorkerRunner;

        public interface ITaskRunner
        {
            string RunTaskSync(string taskRunTemplateXml, CloudStairsFramework.Domain.TaskRuntimeCallbacks taskCallbacks);
        }

        public WorkerServer(Func<Owned<IIpcClient>> ipcClientFactory, ITaskRunner taskWorkerRunner)
        {
            if (ipcClientFactory == null)
                throw new ArgumentNullException("ipcClientFactory");
            if (taskWorkerRunner == null)
                throw new ArgumentNullException("taskWorkerRunner");
            _ipcClientFactory = ipcClientFactory;
            _taskWorkerRunner = taskWorkerRunner;
        }

        /// <summary>
        /// uriAddress is the pipe address the master's server opened; the owned IPC client is
        /// disposed once the job finishes.
        /// </summary>
        public void Run(string uriAddress)
        {
            using (var mainIpcClient = _ipcClientFactory())
                mainIpcClient.Value.DoClientJob(uriAddress, workerMaster =>
                {
                    try
                    {
                        // Business events are flattened into a name and a string array because the
                        // channel carries plain values rather than event objects.
                        var result = _taskWorkerRunner.RunTaskSync(workerMaster.GetTaskRunTemplateXml(), new CloudStairsFramework.Domain.TaskRuntimeCallbacks(workerMaster.SendDebugOutputCallback, businessEvent => workerMaster.SendEvent(businessEvent.EventName, businessEvent.EventData)));
                        workerMaster.SetResult(result);
                    }
                    catch (Exception ex)
                    {
                        // Sends the inner exception's text when there is one, for example the real
                        // cause wrapped by a reflection or task layer; the master turns this text
                        // back into an Exception.
                        workerMaster.SetError((ex.InnerException ?? ex).ToString());
                    }
                });
        }
    }
}

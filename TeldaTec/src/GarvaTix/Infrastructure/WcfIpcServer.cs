/*
 * Master-side IPC host for one run. Open wraps the template XML, the result action and the task
 * callbacks in a WorkerMaster service, then hosts it on a named-pipe address that is unique to
 * this call and returns that address for the worker. The worker calls the service to fetch the
 * template, forward debug output and events, and report a result or an error. Reported errors go
 * into a list guarded by a lock, and ClientSiteErrors returns a copy of it. Dispose closes the
 * host at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GarvaTix.Domain.WorkerClient;
using GarvaTix.Domain.WorkerShared;
using GaltaNorRuntime.Domain;

namespace GarvaTix.Infrastructure
{
    class WcfIpcServer : IWorkerIpcServer
    {
        readonly List<Exception> _clientSiteErrors = new List<Exception>();
        ServiceHost _serviceHost;

        #region MasterContactService

        /// <summary>
        /// Single instance mode is required because ServiceHost is given this already-built object
        /// rather than a type.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class WorkerMaster : IWorkerMaster
        {
            private readonly string _taskRunTemplateXml;
            private readonly Action<string> _onResult;
            private readonly TaskRunCallbacks _taskRunCallbacks;
            private readonly Action<Exception> _onClientError;

            public WorkerMaster(string taskRunTemplateXml, Action<string> onResult, TaskRunCallbacks taskRunCallbacks, Action<Exception> onClientError)
            {
                if (taskRunTemplateXml == null)
                    throw new ArgumentNullException("taskRunTemplateXml");
                if (taskRunCallbacks == null)
                    throw new ArgumentNullException("taskRunCallbacks");
                if (onResult == null)
                    throw new ArgumentNullException("onResult");
                if (onClientError == null)
                    throw new ArgumentNullException("onClientError");
                _taskRunTemplateXml = taskRunTemplateXml;
                _onResult = onResult;
                _taskRunCallbacks = taskRunCallbacks;
                _onClientError = onClientError;
            }

            public string GetTaskRunTemplateXml()
            {
                return _taskRunTemplateXml;
            }

            public void SendDebugOutputCallback(string text)
            {
                // A missing handler just drops the output; the handler is read into a local so the
                // check and the call use the same delegate.
                var eventHandler = _taskRunCallbacks.OnDebugOutputCallback;
                if (eventHandler != null)
                    eventHandler(text);
            }

            public void SetResult(string result)
            {
                _onResult(result);
            }

            public void SendEvent(string eventName, string[] eventData)
            {
                var eventHandler = _taskRunCallbacks.OnEventCallback;
                if (eventHandler != null)
                    eventHandler(new CloudStairsFramework.Domain.Runtime.BusinessEvent(eventName, eventData));
            }

            public void SetError(string error)
            {
                // Only the error text crosses the pipe, so the original exception type is lost and
                // a plain Exception carries the message.
                _onClientError(new Exception(error));
            }
        }

        #endregion

        public string Open(string taskRunTemplateXml, Action<string> onResult, TaskRunCallbacks taskRunCallbacks)
        {
            // Service calls can arrive on WCF threads while the client reads ClientSiteErrors, so
            // every Add runs under the lock.
            var service = new WorkerMaster(taskRunTemplateXml, onResult, taskRunCallbacks, e => { lock(_clientSiteErrors) _clientSiteErrors.Add(e); });

            // Example: the base address plus "-" plus 32 hex digits, because format "N" drops the
            // hyphens.
            var addressGuid = NetNamedPipeBindingFactory.SERVICE_ADDRESS + "-" + Guid.NewGuid().ToString("N");
            var serviceHost = new ServiceHost(service, new Uri(addressGuid));
            // An empty relative address puts the endpoint at the unique base address itself.
            serviceHost.AddServiceEndpoint(typeof(IWorkerMaster), new NetNamedPipeBindingFactory().CreateBinding(), "");
            serviceHost.Open(new TimeSpan(0, 0, 5));
            _serviceHost = serviceHost;

            return addressGuid;
        }

        #region IDisposable implementation
        public void Dispose()
        {
            // Interlocked.Exchange lets only one Dispose call act on the host; later calls see
            // null and return.
            var sh = System.Threading.Interlocked.Exchange(ref _serviceHost, null);
            if (sh == null)
                return;
            if (sh.State == CommunicationState.Faulted)
                sh.Abort();
            else
                sh.Close(new TimeSpan(0, 0, 0));
        }
        #endregion

        public IEnumerable<Exception> ClientSiteErrors
        {
            // Returns a copy taken under the lock, so callers can enumerate it while more errors
            // are added.
            get { lock(_clientSiteErrors) return new List<Exception>(_clientSiteErrors); }
        }
    }
}

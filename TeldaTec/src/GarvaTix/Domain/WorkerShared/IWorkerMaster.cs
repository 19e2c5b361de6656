/*
 * WCF service contract a worker talks to: it fetches the task-run template XML, and it reports
 * debug output, named events with string data, a result or an error, all as plain strings.
 */
using System.ServiceModel;

namespace GarvaTix.Domain.WorkerShared
{
    [ServiceContract]
    public interface IWorkerMaster
    {
        [OperationContract]
        string GetTaskRunTemplateXml();

        [OperationContract]
        void SendDebugOutputCallback(string text);

        [OperationContract]
        void SetResult(string result);

        [OperationContract]
        void SendEvent(string eventName, string[] eventData);

        [OperationContract]
        void SetError(string error);
    }
}

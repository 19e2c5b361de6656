/*
 * Disposable WCF service contract that exposes a single Stop operation to its callers.
 */
using System;
using System.ServiceModel;

namespace TeldaTec.Infrastructure.Runtime.Host
{
    [ServiceContract]
    public interface IStandaloneRunnerService:IDisposable
    {
        [OperationContract]
        void Stop();
    }
}

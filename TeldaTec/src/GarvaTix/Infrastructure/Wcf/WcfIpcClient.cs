/*
 * Opens a channel factory to the master's pipe address, creates one channel and runs the job on
 * it, then shuts the factory down. A faulted factory is aborted, because Close would throw on it;
 * otherwise it is closed gracefully within 15 seconds.
 */
using System;
using GarvaTix.Domain.WorkerServer;
using GarvaTix.Domain.WorkerShared;
using System.ServiceModel;
using GaltaNorRuntime.Domain;

namespace GarvaTix.Infrastructure.Wcf
{
    class WcfIpcClient : IIpcClient
    {
        public void DoClientJob(string uriString, Action<IWorkerMaster> job)
        {
            var cf = new ChannelFactory<IWorkerMaster>(new NetNamedPipeBindingFactory().CreateBinding(), new EndpointAddress(uriString));
            try
            {
                // Fails if the factory cannot open within 5 seconds.
                cf.Open(new TimeSpan(0, 0, 5));

                var channel = cf.CreateChannel();

                job(channel);
            }
            finally
            {
                if (cf.State == CommunicationState.Faulted)
                    cf.Abort();
                else
                    cf.Close(new TimeSpan(0, 0, 15));
            }
        }
    }
}

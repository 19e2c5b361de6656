/*
 * Sets up an EndPointConfigContextService with registrations for the task runner, WCF IPC client,
 * default error policy and WorkerServer, and hands out WorkerServer through its GetObject.
 */
using Autofac;
using TeldaTec.Domain.Worker.ErrorHandling;
using GarvaTix.Domain.WorkerServer;
using GarvaTix.Infrastructure.Wcf;

namespace TeldaTec.ApplicationServices.Worker.Factories
{
    internal class WorkerServerFactory
    {
        /// <summary>
        /// Despite its name, this field holds an EndPointConfigContextService rather than an
        /// Autofac container, and Build goes through its GetObject.
        /// </summary>
        private readonly EndPointConfigContextService _container;

        public WorkerServerFactory()
        {
            _container = new EndPointConfigContextService(builder =>
            {
                builder.RegisterType<TaskWorkerRunner>().AsImplementedInterfaces();
                builder.RegisterType<WcfIpcClient>().AsImplementedInterfaces();
                builder.RegisterType<WorkerServer>().AsSelf();
                builder.RegisterType<WorkerErrorDefaultEscalationPolicy>().AsImplementedInterfaces();
            });
        }

        public WorkerServer Build()
        {
            return _container.GetObject<WorkerServer>();
        }
    }
}

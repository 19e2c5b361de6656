/*
 * Builds one Autofac container per factory and resolves WorkerClient from it, with the worker
 * process, default error escalation policy and WCF IPC server registered under their implemented
 * interfaces.
 */
using Autofac;
using TeldaTec.Domain.Worker.ErrorHandling;
using GarvaTix.Domain.WorkerClient;
using GarvaTix.Infrastructure;

namespace TeldaTec.ApplicationServices.Worker.Factories
{
    internal class WorkerClientFactory
    {
        private readonly IContainer _container;

        public WorkerClientFactory()
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<WorkerProcess>().AsImplementedInterfaces();
            builder.RegisterType<WorkerErrorDefaultEscalationPolicy>().AsImplementedInterfaces();
            builder.RegisterType<WcfIpcServer>().AsImplementedInterfaces();
            builder.RegisterType<WorkerClient>().AsSelf();
            _container = builder.Build();
        }

        public WorkerClient Build()
        {
            // Every call resolves from the same container; WorkerClient is registered with
            // Autofac's default lifetime, so each call gets a new instance.
            return _container.Resolve<WorkerClient>();
        }
    }
}

/*
 * Ninject module registering the app server's domain services, each as a singleton per kernel.
 * IRawWorkerConfigsRepository resolves to MultiSourceRawWorkerConfigsRepository, while the web and
 * file-system repositories are bound to themselves, so any request for either concrete type gets
 * one shared instance.
 */
using Ninject.Modules;
using JalriTra.Domain.RawWorkerConfigsRepository;
using JalriTra.Domain.RawWorkerConfigsRepository.Factories;
using JalriTra.Domain.RawWorkerConfigsRepository.Interfaces;

namespace JalriTra.Infrastructure
{
	public class AppServerDomainIoCBindings : NinjectModule
	{
		public override void Load()
		{
			Bind<IAppServer>().To<AppServer>().InSingletonScope();
			Bind<IWorkerConfigsRepository>().To<WorkerConfigsRepository>().InSingletonScope();

			Bind<IRawWorkerConfigsRepository>().To<MultiSourceRawWorkerConfigsRepository>().InSingletonScope();
            // One factory instance is shared, but each GetCache call still builds new cache
            // objects.
            Bind<IFileSystemWorkerDataCacheFactory>().To<FileSystemWorkerDataCacheFactory>().InSingletonScope();
			Bind<WebRawWorkerConfigsRepository>().To<WebRawWorkerConfigsRepository>().InSingletonScope();
			Bind<FileSystemRawWorkerConfigsRepository>().To<FileSystemRawWorkerConfigsRepository>().InSingletonScope();

			Bind<IAppsInstances>().To<AppsInstances>().InSingletonScope();
			Bind<IWorkerDelta>().To<WorkersDelta>().InSingletonScope();
			Bind<IWcfAddresses>().To<WcfAddresses>().InSingletonScope();
			Bind<IEndPointDataFile>().To<EndPointDataFile>().InSingletonScope();
			Bind<IEndPointFeedResourceClient>().To<EndPointFeedResourceClient>().InSingletonScope();
		}
	}
}

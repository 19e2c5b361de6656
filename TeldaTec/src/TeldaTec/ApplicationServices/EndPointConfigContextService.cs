/*
 * Builds one Autofac container at construction and exposes it for resolving objects and for
 * running work inside a lifetime scope. The constructor calls BuildContainer, which takes the
 * registrations from the virtual RegisterInternalTypes and lets an optional customizer add or
 * replace registrations. It then builds them into the protected _container, which subclasses and
 * GetObject share. Most settings-backed components get their constructor arguments through
 * WithParameter lambdas that resolve BootSettings, RuntimeSettings or EndPointRuntimeSettings at
 * the moment the component is created, not at registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using GaltaNorEndPointCore.Domain;
using GaltaNorEndPointCore.Domain.BusinessTasks.PersistenceModel.TaskParameters;
using GaltaNorEndPointCore.Domain.BusinessTasks.Settings;
using GaltaNorEndPointCore.Domain.Services;
using GaltaNorEndPointCore.Infrastructure.Storage;
using GaltaNorEndPointCore.Repositories;
using TeldaTec.InfrastructureServices;
using TeldaTec.InfrastructureServices.Settings;

using GaltaNor.Infrastructure.Autofac;
using TeldaTec.Repositories.EnvironmentConfig;
using TeldaTec.Repositories.GeneratedSettings;
using TeldaTec.Repositories.SigningConfig;
using GaltaNorEndPointTrustedStore.Repositories;
using GaltaNorMessaging.InfrastructureServices;
using GaltaNorMessaging.InfrastructureServices.Messaging;
using GaltaNorMessaging.InfrastructureServices.Security;
using GaltaNorRuntime.Domain;
using GaltaNorRuntime.Domain.TaskRuntime;
using GaltaNorRuntime.Infrastructure;
using GaltaNorRuntime.InfrastructureServices.MessageServices;
using GaltaNorRuntime.InfrastructureServices.Settings;
using GaltaNorRuntimeCore.Domain.Services;

namespace TeldaTec.ApplicationServices
{
	internal class EndPointConfigContextService
	{
		/// <summary>
		/// Assigned once in the constructor and never replaced; subclasses resolve from it
		/// directly, and EndPointEngineService disposes it in Stop.
		/// </summary>
		protected readonly IContainer _container;
		private readonly IEnumerable<IExternalService> externalServices;

		/// <summary>
		/// BuildContainer calls the virtual RegisterInternalTypes, so a subclass override runs
		/// here, before the subclass constructor body, and must not rely on fields that constructor
		/// sets.
		/// </summary>
		public EndPointConfigContextService(Action<ContainerBuilder> containerBuilderCustomizer = null)
		{
			_container = BuildContainer(containerBuilderCustomizer);
		}

		public T GetObject<T>(params object[] parameterValues)
		{
			// With no arguments Autofac picks the constructor on its own; otherwise each argument
			// is bound by index, e.g. GetObject<T>("a", 5) gives "a" to the first constructor
			// parameter and 5 to the second. An explicit null array makes this Length check throw.
			if (parameterValues.Length == 0)
				return _container.Resolve<T>();

			else
			{
				var parameters = parameterValues
						.Select((v, i) => new PositionalParameter(i, v))
						.ToArray();
				return _container.Resolve<T>(parameters);
			}
		}

		public void DoLifetimeJob(Action job)
		{
			// The scope is not handed to job; it is only opened before the call and disposed
			// afterwards, even if job throws.
			using (var scope = _container.BeginLifetimeScope())
			{
				job();
			}
		}

		protected virtual ContainerBuilder RegisterInternalTypes()
		{
			var container = new ContainerBuilder();
			new RuntimeCommonComponentsRegistrar(container)
				.RegisterInternalTypes();

			container.RegisterType<BootSettings>()
				.AsSelf();
			// Registered by lambda, so the storage and the LocalAppDataConfigFile path are
			// resolved from the container each time the repository is built.
			container.Register(c => new GeneratedSettingsRepository(c.Resolve<IPersistedLocalAppDataStorage>(), c.Resolve<BootSettings>().LocalAppDataConfigFile))
				.AsImplementedInterfaces();

			container.RegisterType<RuntimeSettings>()
				.AsSelf();

			// The same class is registered twice, once per storage interface, and both
			// registrations receive BootSettings.ConfigPath as rootPath.
			container.RegisterType<FileSystemPersistedStorage>()
				.As<IPersistedConfigStorage>()
				.WithParameter(p => p.Name == "rootPath", (p, c) => c.Resolve<BootSettings>().ConfigPath);

			container.RegisterType<FileSystemPersistedStorage>()
				.As<IPersistedLocalAppDataStorage>()
				.WithParameter(p => p.Name == "rootPath", (p, c) => c.Resolve<BootSettings>().ConfigPath);

			container.RegisterType<EncryptDescryptService>()
				.AsSelf()
				.FindInternalConstructors();

			// Both clientId and user take MessagingEndPointUserName. The certificate list comes
			// from the static TrustedCertificates rather than from the container, and
			// declareQueuePassiveOnPublish is fixed to true.
			container.RegisterType<MessagingConnectionInfo>()
				.AsSelf()
				.WithParameter(p => p.Name == "host", (p, c) => c.Resolve<EndPointRuntimeSettings>().MessagingEndPointHost)
				.WithParameter(p => p.Name == "port", (p, c) => c.Resolve<EndPointRuntimeSettings>().MessagingEndPointPort)
				.WithParameter(p => p.Name == "clientId", (p, c) => c.Resolve<EndPointRuntimeSettings>().MessagingEndPointUserName)
				.WithParameter(p => p.Name == "user", (p, c) => c.Resolve<EndPointRuntimeSettings>().MessagingEndPointUserName)
				.WithParameter(p => p.Name == "password", (p, c) => c.Resolve<EndPointRuntimeSettings>().MessagingEndPointUserPassword)
				.WithParameter(p => p.Name == "expectedCertificate", (p, c) => TrustedCertificates.Certificates)
				.WithParameter(p => p.Name == "hearbeatAddress", (p, c) => c.Resolve<RuntimeSettings>().RunTaskListenAddress)
				.WithParameter(p => p.Name == "declareQueuePassiveOnPublish", (p, c) => true)
				;

			container.RegisterType<MessagingTransportService>()
				.AsImplementedInterfaces();

			container.RegisterType<TrustedXmlSigningService>()
				.As<TrustedXmlSigningService>()
				.WithParameter(p => p.Name == "trustedAuthorPrivateKey", (p, c) => c.Resolve<EndPointRuntimeSettings>().EndPointKey)
				;

			container.RegisterType<RemoteHubMessageService>()
				.AsImplementedInterfaces()
				.WithParameter(p => p.Name == "listenAddress", (p, c) => c.Resolve<RuntimeSettings>().RunTaskListenAddress)
				;

			container.RegisterType<XmlExportImportService>()
				.AsSelf();

			container.RegisterType<XmlEnvironmentSettingsRepository>()
				.AsImplementedInterfaces();

			container.RegisterType<AssemblyStoreTrustedAuthorsRepository>()
				.AsImplementedInterfaces()
				.WithParameter(p => p.Name == "customTrustedAuthor",
					(p, c) => new GaltaNorRuntime.Repositories.SigningConfig.CustomTrustedAuthor { Certificate = c.Resolve<EndPointRuntimeSettings>().EndPointCertificate });

			container.RegisterType<FileSystemTrustedAuthorsRepository>()
				.AsImplementedInterfaces();

			container.RegisterType<SharedSettings>()
				.AsSelf();

			container.RegisterType<EndPointRuntimeSettings>()
				.AsSelf();

			container.RegisterType<CertificateGenerationService>()
				.AsSelf();

			container.RegisterType<TaskRunMessageService>()
				.AsImplementedInterfaces();

			// Single instance, so every component and Start() share one RuntimeState, including
			// the ExitForRestart delegate that Start() assigns.
			container.RegisterType<RuntimeState>()
				.AsSelf()
				.SingleInstance();

			container.RegisterType<TaskCallbacksFactory>()
				.AsSelf()
				.SingleInstance();

			container.RegisterType<EnvironmentConfigTransformer>()
				.AsSelf();

			container.RegisterType<OnPremisesEnvironmentSettings>()
				.AsSelf();

			container.RegisterType<EnvironmentConfigDTO>()
				.AsSelf();

			container.RegisterType<StepsParametersTemplate>()
				.AsSelf()
				.FindInternalConstructors();

			container.RegisterType<StepParametersTemplate>()
				.AsSelf()
				.FindInternalConstructors();

			container.RegisterType<StepInputVariableTemplate>()
				.AsSelf()
				.FindInternalConstructors();

			container.RegisterType<EndPointConfigDefaultAuthorRepository>()
				.AsImplementedInterfaces()
				.FindInternalConstructors();

			return container;
		}

		IContainer BuildContainer(Action<ContainerBuilder> containerBuilderCustomizer = null)
		{
			var container = RegisterInternalTypes();

			// The customizer runs after the internal registrations, and in Autofac the last
			// registration for a service wins by default, so it can replace any default above.
			if (containerBuilderCustomizer != null)
				containerBuilderCustomizer(container);

			return container.Build();
		}
	}
}

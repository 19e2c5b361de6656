/*
 * Runs the end point as an IProgram. It extends the container of EndPointConfigContextService with
 * single-instance TaskRunService and MessageRouter registrations, and it starts and stops a set of
 * external services around that container. Start wires RuntimeState.ExitForRestart to
 * StopForRestart, which stops everything and ends the process with exit code 2.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Autofac;
using GaltaNorEndPointCore.Domain.Messeging;
using TeldaTec.DomainServices;
using GaltaNorRuntime.Domain;
using TeldaTec.Infrastructure.Runtime.Abstract;

namespace TeldaTec.ApplicationServices
{		
	internal class EndPointEngineService : EndPointConfigContextService, IProgram
	{
		MessageRouter _messageRouter;
		private readonly IEnumerable<IExternalService> _externalServices;
			
		public EndPointEngineService(Action<object> containerBuilderCustomizer = null, IEnumerable<IExternalService> externalServices = null)
			:base(containerBuilderCustomizer)
		{
			// A null list becomes empty, so Start and Stop can always iterate it.
			_externalServices = externalServices ?? Enumerable.Empty<IExternalService>();
		}

		protected override ContainerBuilder RegisterInternalTypes()
		{
			var container = base.RegisterInternalTypes();

            container.RegisterType<TaskRunService>()
                .AsImplementedInterfaces()
                .SingleInstance();    

			container.RegisterType<MessageRouter>()
				.AsSelf()
				.SingleInstance();  

			return container;
		}

		public string Name => "ZalraVoEndPoint";

		public void Start()
		{
			Trace.TraceInformation("EndPoint Start() started");

			// RuntimeState is single-instance, so any component holding it can trigger
			// StopForRestart through this delegate.
			this._container.Resolve<RuntimeState>().ExitForRestart = () => StopForRestart();

			Trace.TraceInformation($"Starting EndPointId: {_container.Resolve<GaltaNorEndPointCore.Domain.EndPointRuntimeSettings>().EndPointIdentifier}");

			Trace.TraceInformation("MessageRouter starting skipped");

			Trace.TraceInformation("Starting external services");
			ForEachExternalService(es => { es.Start(); });

			Trace.TraceInformation("EndPoint Start() ended");
		}

		public void Stop()
		{
			Trace.TraceInformation("EndPoint Stop() started");

			if (this._messageRouter != null)
			{
				this._messageRouter = null;
			}

			// Disposing the container releases the components it owns; the external services are
			// stopped only after this step.
			_container.Dispose();

			Trace.TraceInformation("Stopping external services");
			ForEachExternalService(es => { es.Stop(); });

			Trace.TraceInformation("EndPoint Stop() ended");
		}

		public void StopForRestart()
		{
			Trace.TraceInformation("EndPoint Stop for restart called");
			this.Stop();

            Thread.Sleep(500);
            Trace.TraceInformation("Exiting with code 2");
			// Ends the process with exit code 2 once Stop has run; no code after this call
			// executes.
			Environment.Exit(2);
		}

		private void ForEachExternalService(Action<IExternalService> job)
		{
			foreach (var externalService in _externalServices)
			{
				// Each service gets its own try, so an exception is traced and the remaining
				// services are still processed.
				try
				{
					Trace.TraceInformation($"Processing {externalService.GetType().Name}");
					job(externalService);
				}
				catch (Exception ex)
				{
					Trace.TraceError(ex.ToString());
				}
			}
		}
	}
}

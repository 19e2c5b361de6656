// Stand-in for the maker's framework (GaltaNor): container helpers and the runtime's common registrations.
using System;
using System.Reflection;
using Autofac;
using Autofac.Builder;

namespace GaltaNor.Infrastructure.Autofac
{
    public static class RegistrationBuilderExtensions
    {
        /// <summary>Lets the container build the type through its non-public constructors.</summary>
        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> FindInternalConstructors<TLimit, TActivatorData, TStyle>(
            this IRegistrationBuilder<TLimit, TActivatorData, TStyle> registration)
            where TActivatorData : ReflectionActivatorData
        {
            return registration.FindConstructorsWith(type => type.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance));
        }

        /// <summary>A constructor parameter value, the parameter chosen by the parameter alone.</summary>
        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> WithParameter<TLimit, TActivatorData, TStyle>(
            this IRegistrationBuilder<TLimit, TActivatorData, TStyle> registration,
            Func<ParameterInfo, bool> parameterSelector, Func<ParameterInfo, IComponentContext, object> valueProvider)
            where TActivatorData : ReflectionActivatorData
        {
            return registration.WithParameter((p, c) => parameterSelector(p), valueProvider);
        }
    }
}

namespace GaltaNorRuntime.Infrastructure
{
    using GaltaNorRuntime.InfrastructureServices;

    /// <summary>Registers what every runtime container needs: serialization, environment runtimes and instances.</summary>
    public class RuntimeCommonComponentsRegistrar
    {
        private readonly ContainerBuilder _builder;

        public RuntimeCommonComponentsRegistrar(ContainerBuilder builder)
        {
            _builder = builder;
        }

        public void RegisterInternalTypes()
        {
            _builder.RegisterType<XmlSerializerService>().AsSelf();
            _builder.RegisterType<EnvironmentRuntimeFactory>().As<IEnvironmentRuntimeFactory>();
            _builder.RegisterType<EnvironmentInstanceService>().As<IEnvironmentInstanceService>();
        }
    }
}

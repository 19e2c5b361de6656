/*
 * Fills an Autofac ContainerBuilder by scanning the executing assembly and some of its referenced
 * assemblies, and registers their types under the interfaces they implement. It then adds the
 * caller's objects as singletons. The builder is returned without being built, so callers can
 * still add registrations.
 */
using System;
using System.Linq;
using Autofac;
using System.Reflection;

namespace TeldaTec.Infrastructure
{
    class RuntimeContainer
    {
        public ContainerBuilder BuilderInstance(params object[] customObjects)
        {
            var builder = new ContainerBuilder();
            var containerAssembly = Assembly.GetExecutingAssembly();
            builder.RegisterAssemblyTypes(containerAssembly).AsImplementedInterfaces();
            // Only referenced assemblies whose name starts with this prefix are loaded and
            // scanned.
            foreach (var assemblyReference in containerAssembly.GetReferencedAssemblies().Where(a => a.Name.StartsWith("CouldStairs")))
                builder.RegisterAssemblyTypes(Assembly.Load(assemblyReference)).AsImplementedInterfaces();

            // Caller-supplied objects are registered as singletons under their own type and all
            // their interfaces.
            foreach (var instance in customObjects)
                builder.RegisterInstance(instance).AsSelf().AsImplementedInterfaces().SingleInstance();

            return builder;
        }
    }
}

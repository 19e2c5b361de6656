/*
 * Contract for a runner that runs the app and reports whether it runs as a service.
 */
namespace TeldaTec.Infrastructure.Runtime.Abstract
{
    internal interface IApplicationRunner
    {
        bool IsServiceRunner { get; }
        void Run();
    }
}

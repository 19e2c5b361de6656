/*
 * Command-line options contract that exposes only whether to run as an app.
 */
namespace TeldaTec.Infrastructure.Startup.Abstract
{
    internal interface ICmdOptions
    {
        bool RunAsApp { get; }
        
    }
}

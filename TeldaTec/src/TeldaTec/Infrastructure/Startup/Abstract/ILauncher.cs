/*
 * Contract for a launcher that runs from the raw command-line arguments.
 */
namespace TeldaTec.Infrastructure.Startup.Abstract
{
    internal interface ILauncher
    {
        void Run(string[] args);
    }
}

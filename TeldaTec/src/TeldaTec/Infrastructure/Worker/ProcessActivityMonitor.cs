/*
 * Only a constructor that takes a process id, which it does not keep.
 */
namespace TeldaTec.Infrastructure.Worker
{
    class ProcessActivityMonitor
    {
        public ProcessActivityMonitor(int processId)
        {
        }
    }
}

/*
 * Declares two read-only worker strings and a Launch method taking five string arguments.
 */
namespace JalriTra
{
	public interface IAppWorkerLauncherApplicationService
	{
		string WorkerExecutablePath { get; }
		string WorkerProcessName { get; }

		void Launch(string instanceKey, string processCode, string runtimeHash, string configHash, string version);
	}
}

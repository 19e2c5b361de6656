/*
 * Declares one contract, which applies a worker delta snapshot to the app instances.
 */
namespace JalriTra
{
	public interface IAppsInstances
	{
		void ApplyDelta(WorkerDeltaSnapshotDto delta);
	}
}

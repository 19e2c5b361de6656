/*
 * Contract producing a snapshot of worker state.
 */
namespace JalriTra
{
	public interface IWorkerDelta
	{
		WorkerDeltaSnapshotDto MakeStateSnapshot();
	}
}

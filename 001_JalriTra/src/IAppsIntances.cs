namespace JalriTra
{
	public interface IAppsIntances
	{
		void ApplyDelta(WorkerDeltaSnapshotDto delta);
	}
}

/*
 * Contract listing running workers and registering a new one under a key.
 */
using System.Collections.Generic;

namespace JalriTra
{
	public interface IRunningWorkersRepository
	{
		IEnumerable<WorkerRuntimeInfoDto> All();
		void New(string key, WorkerConfigDto configDto);
	}
}

/*
 * Contract listing all worker configurations.
 */
using System.Collections.Generic;

namespace JalriTra
{
	public interface IWorkerConfigsRepository
	{
		IEnumerable<WorkerConfigDto> All();
	}
}

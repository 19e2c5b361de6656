/*
 * Contract creating new workers feed clients.
 */
namespace JalriTra
{
	public interface IWcfWorkersFeedClientFactory
	{
		IWcfWorkersFeedClient New();
	}
}

/*
 * Contract for a server that can be told to reload.
 */
namespace JalriTra
{
	public interface IAppServer
	{
		void Reload();
	}
}

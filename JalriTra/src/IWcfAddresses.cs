/*
 * Contract exposing the master feed URL.
 */
namespace JalriTra
{
	public interface IWcfAddresses
	{
		string MasterFeedUrl { get; }
        
	}
}

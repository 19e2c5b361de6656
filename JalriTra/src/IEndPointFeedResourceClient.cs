/*
 * Contract for downloading a string from a feed resource path.
 */
namespace JalriTra
{
	public interface IEndPointFeedResourceClient
	{
		string DownloadString(string url);
	}
}

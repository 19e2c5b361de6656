/*
 * Contract for web downloads with basic authentication and a timeout.
 */
namespace JalriTra
{
	public interface IWebResourceClient
	{
		void SetBasicAuth(string user, string password);
		string DownloadString(string url, int timeout);
	}
}

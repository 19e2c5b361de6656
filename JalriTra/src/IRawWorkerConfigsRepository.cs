/*
 * Contract for fetching site config, app config and app runtime XML; the latter two take a hash.
 */
using System.Xml.Linq;

namespace JalriTra
{
	public interface IRawWorkerConfigsRepository
	{
		XElement GetSiteConfigXml();
		XElement GetAppConfigXml(string appCode, string hash);
		XElement GetAppRuntimeXml(string appCode, string hash);
	}
}

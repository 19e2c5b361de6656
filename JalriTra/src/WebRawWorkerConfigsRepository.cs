/*
 * Fetches site config, app config and runtime XML from the endpoint feed, saving each to a
 * per-scope file cache and falling back to that cache when the feed fails. Configs are downloaded
 * first and cached afterwards; runtimes are read from the cache first and downloaded only on a
 * miss. The three caches share one responsiveness check that downloads the site config, which the
 * caches use to decide whether stale or mismatched files may still be served.
 */
using System;
using System.Xml.Linq;
using JalriTra.Domain.RawWorkerConfigsRepository;
using JalriTra.Domain.RawWorkerConfigsRepository.Interfaces;

namespace JalriTra
{
	public class WebRawWorkerConfigsRepository : IRawWorkerConfigsRepository
	{
		private readonly IEndPointFeedResourceClient _webClient;
		private readonly IEndPointDataFile _endPointDataFile;

		private readonly IFileSystemWorkerDataCache _cacheRuntimes;
		private readonly IFileSystemWorkerDataCache _cacheConfigs;
		private readonly IFileSystemWorkerDataCache _cacheSiteConfig;

		/// <summary>
		/// True if the site config downloads and parses; any exception means unresponsive. Each
		/// call makes a request.
		/// </summary>
		private readonly Func<bool> _feedDoesRespond;

		/// <summary>
		/// Swallows cache exceptions so a failed lookup reads as null.
		/// </summary>
		private readonly Func<string, string, string, IFileSystemWorkerDataCache, XElement> _getCachedContent;


		private const string SCOPE_RUNTIMES = "runtimes";
		private const string SCOPE_CONFIGS = "configs";
		private const string SCOPE_SITECONFIG = "site_config";

		private const string CONTENT_TYPE_CONFIG = "config";
		private const string CONTENT_TYPE_RUNTIME = "runtime";

		public WebRawWorkerConfigsRepository(IEndPointFeedResourceClient webClient, IEndPointDataFile endPointDataFile,
			IFileSystemWorkerDataCacheFactory fileSystemWorkerDataCacheFactory)
		{
			_webClient = webClient;
			_endPointDataFile = endPointDataFile;
			// Discards every log message passed to the caches.
			Action<string> doNotWriteAnything = x => { };
			_feedDoesRespond = () =>
			{
				try
				{
					DownloadXmlString("/site_configs/" + _endPointDataFile.EndPointId);
				}
				catch (Exception)
				{
					return false;
				}
				return true;
			};
			_getCachedContent = (appCode, contentType, hash, cache) =>
			{
				try
				{
					return cache.GetCachedContent(appCode, contentType, hash);
				}
				catch (Exception)
				{
					return null;
				}
			};

			// Each scope gets its own directory, so site config, configs and runtimes never share
			// files.
			_cacheRuntimes = fileSystemWorkerDataCacheFactory.GetCache(doNotWriteAnything, SCOPE_RUNTIMES, _feedDoesRespond);
		    _cacheConfigs = fileSystemWorkerDataCacheFactory.GetCache(doNotWriteAnything, SCOPE_CONFIGS, _feedDoesRespond);
		    _cacheSiteConfig = fileSystemWorkerDataCacheFactory.GetCache(doNotWriteAnything, SCOPE_SITECONFIG, _feedDoesRespond);
		}

		public XElement GetSiteConfigXml()
		{
			XElement xml = null;
			try
			{
				xml = DownloadXmlString("/site_configs/" + _endPointDataFile.EndPointId);
				// A false result is ignored; if storing throws, the catch below returns the
				// already downloaded xml.
				_cacheSiteConfig.StoreContentInCache(SCOPE_SITECONFIG, SCOPE_SITECONFIG, xml);
			}
			catch (Exception)
			{
				// xml is non-null here only when the download succeeded but caching threw.
				xml = xml ?? _getCachedContent(SCOPE_SITECONFIG, SCOPE_SITECONFIG, "", _cacheSiteConfig);
				if (xml == null)
					throw new ApplicationException("Can't access site config for " + _endPointDataFile.EndPointId +
					                               " (feed not available, cache not exists or expired)");

			}

			return xml;
		}

		public XElement GetAppConfigXml(string appCode, string hash)
		{
			XElement xml = null;
			try
			{
				xml = DownloadXmlString("/app_configs/" + appCode + "/" + _endPointDataFile.EndPointId);
				// The hash is stored with the config, so a later lookup with a different hash
				// counts as a mismatch.
				_cacheConfigs.StoreContentInCache(appCode, CONTENT_TYPE_CONFIG, xml, hash);
			}
			catch (Exception)
			{
				xml = xml ?? _getCachedContent(appCode, CONTENT_TYPE_CONFIG, hash, _cacheConfigs);
				if (xml == null)
					throw new ApplicationException("Can't access XML config for " + appCode +
					                               " (feed not available, cache not exists or expired)");

			}
			return xml;
		}

		public XElement GetAppRuntimeXml(string appCode, string hash)
		{
			// A cache hit skips the download; a hash mismatch inside the lookup may itself run the
			// feed check.
			XElement xml = _getCachedContent(appCode, CONTENT_TYPE_RUNTIME, hash, _cacheRuntimes);
			if (xml == null)
				try
				{
					xml = DownloadXmlString("/app_runtimes/" + appCode + "/" + _endPointDataFile.EndPointId);
					_cacheRuntimes.StoreContentInCache(appCode, CONTENT_TYPE_RUNTIME, xml, hash);
				}
				catch (Exception)
				{
					// xml is set only if the download succeeded and storing threw; then the
					// downloaded XML is returned.
					if (xml == null)
						throw new ApplicationException("Can't access XML config for " + appCode +
						                               " (feed not available, cache not exists or expired)");
				}
			return xml;
		}

		private XElement DownloadXmlString(string path)
		{
			var data = _webClient.DownloadString(path);
			// Malformed XML throws here, which callers handle like a failed download.
			var doc = XDocument.Parse(data);
			return doc.Root;
		}
	}
}

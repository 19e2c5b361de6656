/*
 * Front end of the per-scope file cache: stores XML as a SensitiveString-encoded .dat file plus a
 * .hdr file holding the hash, and reads it back through the injected repo, choosing age-based or
 * hash-based lookup by content type. The typed getters implement IRawWorkerConfigsRepository from
 * the cache alone and throw when nothing usable is cached. Writes go through the base class to the
 * file manager; the repo handles age, hash and feed-responsiveness checks.
 */
using System;
using System.Xml.Linq;
using JalriTra.Domain.RawWorkerConfigsRepository.DataCache;
using JalriTra.Domain.RawWorkerConfigsRepository.Interfaces;

namespace JalriTra.Domain.RawWorkerConfigsRepository
{
	public class FileSystemWorkerDataCache : BaseFileSystemDataCache, IRawWorkerConfigsRepository, IFileSystemWorkerDataCache
	{
		private readonly IFileSystemWorkerDataCacheRepo _dataCacheRepo;
		private readonly ICacheFileNameBuilder _cacheFileNameBuilder;

		public FileSystemWorkerDataCache(IFileSystemWorkerDataCacheRepo dataCacheRepo,  Action<string> writeLog, string scope, int seconds,
			bool auto, IDataFileCacheManager dataFileCacheManager, ICacheFileNameBuilder cacheFileNameBuilder) :
			base(writeLog, scope, seconds, auto,dataFileCacheManager)
		{
			_writeLog(string.Format("FileSystemWorkerDataCache initialized for scope {0} ({1}, {2})", scope, _cacheTimeSec,
				_autoModeNoExpiration));
			_dataCacheRepo = dataCacheRepo;
			_cacheFileNameBuilder = cacheFileNameBuilder;
		}

        public XElement GetCachedContent(string appCode, string contentType, string hash = "")
		{
			// site_config is looked up by age, config and runtime by hash; any other type, or
			// null, falls through to the auto-mode rule below.
			if (contentType != null)
				switch (contentType)
				{
					// GetSiteConfigXml passes this value as both appCode and contentType, so the
					// file is site_config_site_config.
					case SCOPE_SITECONFIG:
						_writeLog("GetCachedContentByExpirationTime for  " + appCode + " " + contentType);
						return _dataCacheRepo.GetCachedContentByExpirationTime(appCode, contentType);
					case CONTENT_TYPE_CONFIG:
						_writeLog("GetCachedContentByHash for  " + appCode + " " + contentType + " " + hash);
						return _dataCacheRepo.GetCachedContentByHash(appCode, contentType, hash);
					case CONTENT_TYPE_RUNTIME:
						_writeLog("GetCachedContentByHash for  " + appCode + " " + contentType + " " + hash);
						return _dataCacheRepo.GetCachedContentByHash(appCode, contentType, hash);
					default:
						break;
				}
			// Example: auto off, or an empty hash, means lookup by age; auto on with hash "abc"
			// means lookup by hash.
			if (!_autoModeNoExpiration || string.IsNullOrWhiteSpace(hash))
			{
				_writeLog("GetCachedContentByExpirationTime for  " + appCode + " " + contentType);
				return _dataCacheRepo.GetCachedContentByExpirationTime(appCode, contentType);
			}
			_writeLog("GetCachedContentByHash for  " + appCode + " " + contentType + " " + hash);
			return _dataCacheRepo.GetCachedContentByHash(appCode, contentType, hash);
		}

		public bool StoreContentInCache(string appCode, string contentType, XElement content, string hash = "")
		{
			// With no window and auto off, nothing is written but success is reported.
			if (_cacheTimeSec <= 0.0 && !_autoModeNoExpiration)
				return true;
			_writeLog("StoreContentInCache " + appCode + " " + contentType);
			string name = _cacheFileNameBuilder.BuildFilename(appCode, contentType, hash);
			string dataPath = System.IO.Path.Combine(_cachePath, name + ".dat");
			string hashPath = System.IO.Path.Combine(_cachePath, name + ".hdr");
			// Readers decode this with SensitiveString.ReadString before parsing.
			var secureContent = new SensitiveString(content.ToString());
			var written = WriteToFile(dataPath, secureContent.WriteString());
			// Written even when hash is empty, leaving an empty .hdr; both writes are attempted
			// even if the first fails.
			var writtenHash = WriteToFile(hashPath, hash);
			return written && writtenHash;
		}


		public XElement GetSiteConfigXml()
		{
			// Throws instead of returning null so a missing or expired site config surfaces as an
			// error.
			XElement result = GetCachedContent(SCOPE_SITECONFIG, SCOPE_SITECONFIG);
			if (result != null)
				return result;
			throw new ApplicationException("Can't get cached site-config (cache not exists or expired)");
		}

		public XElement GetAppConfigXml(string appCode, string hash)
		{
			XElement result = GetCachedContent(appCode, CONTENT_TYPE_CONFIG, hash);
			if (result != null)
				return result;
			throw new ApplicationException("Can't get cached config-xml (cache not exists or expired)");
		}

		public XElement GetAppRuntimeXml(string appCode, string hash)
		{
			XElement result = GetCachedContent(appCode, CONTENT_TYPE_RUNTIME, hash);
			if (result != null)
				return result;
			throw new ApplicationException("Can't get cached runtime (cache not exists or expired)");
		}
	}
}

/*
 * Looks up cached XML in two ways: by file age against the expiry window, or by comparing a stored
 * .hdr hash file with the hash the caller expects. Stale or mismatched entries are still returned
 * when the feed callback reports no response, so callers keep working offline; otherwise the
 * lookup yields null and, on the hash path, deletes the file pair. Paths come from the name
 * builder and file manager under the base class's per-scope directory.
 */
using System;
using System.Text;
using System.Xml.Linq;
using JalriTra.Domain.RawWorkerConfigsRepository.Interfaces;

namespace JalriTra.Domain.RawWorkerConfigsRepository.DataCache
{
    class FileSystemWorkerDataCacheRepo : BaseFileSystemDataCache, IFileSystemWorkerDataCacheRepo
    {
        /// <summary>
        /// Consulted only when an entry is stale or mismatched; its answer decides between serving
        /// old content and discarding it.
        /// </summary>
        private readonly Func<bool> _feedIsResponsive;
        private readonly ICacheFileNameBuilder _cacheFileNameBuilder;

        public FileSystemWorkerDataCacheRepo(Action<string> writeLog, string scope, int seconds, bool auto,
            Func<bool> feedIsResponsive, IDataFileCacheManager dataFileCacheManager, ICacheFileNameBuilder cacheFileNameBuilder) :
            base(writeLog, scope, seconds, auto, dataFileCacheManager)
        {
            _feedIsResponsive = feedIsResponsive;
            _cacheFileNameBuilder = cacheFileNameBuilder;
        }

        public XElement GetCachedContentByExpirationTime(string appCode, string contentType)
        {
            _writeLog("GetCachedContentByExpirationTime call (" + appCode + ", " + contentType + ")");
            // A zero or negative window disables age-based lookup even when the file exists.
            if (_cacheTimeSec <= 0.0)
                return null;
            // The hash is passed empty; with the shown builder the name is appCode_contentType
            // regardless.
            string file_name = _cacheFileNameBuilder.BuildFilename(appCode, contentType, string.Empty);
            string path = _dataFileCacheManager.CreatePath(_cachePath, file_name + ".dat");
            _writeLog("path=" + path);
            if (_dataFileCacheManager.DoesFileExists(path))
            {
                DateTime lastWriteTimeUtc = _dataFileCacheManager.GetLastWriteTimeUtc(path);
                // Example: with the factory's 259200-second window, at noon the cutoff is noon
                // three days earlier; a file last written before it is stale.
                DateTime expiryCutoff = DateTime.UtcNow.AddSeconds(_cacheTimeSec * -1.0);
                if (expiryCutoff > lastWriteTimeUtc)
                {
                    // In WebRawWorkerConfigsRepository this callback downloads the site config, so
                    // the check costs a network request.
                    if (!_feedIsResponsive())
                        return ReadCachedFile(path);
                    _writeLog(string.Format("File expired, exp={0}, write_time={1}", expiryCutoff, lastWriteTimeUtc));
                    return null;
                }
                return ReadCachedFile(path);
            }
            _writeLog("Cache file not exists");
            return null;
        }

        /// <summary>
        /// Any read or parse error is logged and becomes null, so a corrupt file looks like a miss;
        /// unlike the hash path, the file is not deleted here.
        /// </summary>
        private XElement ReadCachedFile(string path)
        {
            try
            {
                return _dataFileCacheManager.GetSensitiveXmlContent(path, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                _writeLog("Can't read file cache: " + ex.Message);
                return null;
            }
        }

        public XElement GetCachedContentByHash(string appCode, string contentType, string hash)
        {
            _writeLog("GetCachedContentByHash call (" + appCode + ", " + contentType + ", " + hash + ")");
            string name = _cacheFileNameBuilder.BuildFilename(appCode, contentType, hash);
            string dataPath = _dataFileCacheManager.CreatePath(_cachePath, name + ".dat");
            string hashPath =  _dataFileCacheManager.CreatePath(_cachePath, name + ".hdr");
            // Both files must exist; if either is missing, both are deleted below so no half pair
            // remains.
            if (_dataFileCacheManager.DoesFileExists(hashPath) && _dataFileCacheManager.DoesFileExists(dataPath))
            {
                try
                {
                    // Exact string match against whatever text was stored in the .hdr, including
                    // an empty hash.
                    if (_dataFileCacheManager.GetSensitiveContent(hashPath) != hash)
                    {
                        if (!_feedIsResponsive())
                            return _dataFileCacheManager.GetSensitiveXmlContent(dataPath);
                        this.DeleteFileFromCache(dataPath);
                        this.DeleteFileFromCache(hashPath);
                        _writeLog("Runtime hash mismatch");
                        return null;
                    }
                    return _dataFileCacheManager.GetSensitiveXmlContent(dataPath);
                }
                catch (Exception ex)
                {
                    _writeLog("Can't read file cache: " + ex.Message);
                    this.DeleteFileFromCache(dataPath);
                    this.DeleteFileFromCache(hashPath);
                    return null;
                }
            }
            _writeLog("Cache not exists");
            // Deleting a missing file just returns false, so this is harmless when neither file
            // exists.
            this.DeleteFileFromCache(dataPath);
            this.DeleteFileFromCache(hashPath);
            return null;
        }
    }
}

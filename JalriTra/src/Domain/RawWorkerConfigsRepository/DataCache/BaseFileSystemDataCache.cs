/*
 * Base for the file-backed XML caches: the constructor fixes the expiry window, the no-expiration
 * flag and a per-scope cache directory, and keeps the log callback and file manager that derived
 * classes share. The directory name contains an MD5 hex digest of the current working directory,
 * so processes started from different working directories use separate caches. Deletes and writes
 * are forwarded to the injected IDataFileCacheManager, which reports success as a bool.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using JalriTra.Domain.RawWorkerConfigsRepository.Interfaces;

namespace JalriTra.Domain.RawWorkerConfigsRepository.DataCache
{
    public abstract class BaseFileSystemDataCache
    { 

        /// <summary>
        /// Expiry window in seconds; derived classes treat zero or less as caching switched off.
        /// </summary>
        protected readonly double _cacheTimeSec;
        /// <summary>
        /// When true, storing proceeds even with a zero window, and lookups of unrecognised content
        /// types with a non-empty hash go by hash.
        /// </summary>
        protected readonly bool _autoModeNoExpiration;
        protected readonly string _cachePath;
        protected readonly string _md5;
        protected readonly Action<string> _writeLog;
        protected readonly IDataFileCacheManager _dataFileCacheManager;

        protected const string SCOPE_SITECONFIG = "site_config";
        protected const string CONTENT_TYPE_CONFIG = "config";
        protected const string CONTENT_TYPE_RUNTIME = "runtime";


        public BaseFileSystemDataCache(Action<string> writeLog, string scope, int seconds, bool auto, IDataFileCacheManager dataFileCacheManager)
        {
            _writeLog = writeLog;
            _cacheTimeSec = seconds;
            _autoModeNoExpiration = auto;
            // Computed before _cachePath because the path embeds it.
            _md5 = this.CreateMD5(Environment.CurrentDirectory);
            // Resolves to <AppData>/ZalraVo/<32 hex chars>/cache/<scope>, created here, so
            // construction touches the disk.
            _cachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "ZalraVo/" + _md5 + "/cache/" + scope);
            if (!Directory.Exists(_cachePath))
                Directory.CreateDirectory(_cachePath);
            _dataFileCacheManager = dataFileCacheManager;
        }

        protected string CreateMD5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Characters outside ASCII are encoded as '?' before hashing.
                byte[] bytes = Encoding.ASCII.GetBytes(input);
                byte[] hash = md5.ComputeHash(bytes);
                var stringBuilder = new StringBuilder();
                // Each of the 16 hash bytes becomes two lowercase hex digits, giving a
                // 32-character string.
                for (int index = 0; index < hash.Length; ++index)
                    stringBuilder.Append(hash[index].ToString("x2"));
                return stringBuilder.ToString();
            }
        }

        protected bool DeleteFileFromCache(string path)
        {
            // With the shown DataFileCacheManager, a missing file or a failed delete both return
            // false.
            _writeLog("deleteing file in " + path );
            return _dataFileCacheManager.DeleteFileFromCache(path);
        }

        protected bool WriteToFile(string path, string content)
        {
            // Unlike deletion this does not log, so a failed write shows only in the returned
            // false.
            return _dataFileCacheManager.WriteFileFromCache(path, content);
        }
    }
}

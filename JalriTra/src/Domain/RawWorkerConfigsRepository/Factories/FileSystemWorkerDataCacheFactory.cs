/*
 * Builds a file cache for one scope by wiring a lookup repo and a FileSystemWorkerDataCache that
 * share one file manager and one name builder. Both get a three-day window of 259200 seconds and
 * auto mode false.
 */
using System;
using JalriTra.Domain.RawWorkerConfigsRepository.DataCache;
using JalriTra.Domain.RawWorkerConfigsRepository.Interfaces;

namespace JalriTra.Domain.RawWorkerConfigsRepository.Factories
{
    public class FileSystemWorkerDataCacheFactory : IFileSystemWorkerDataCacheFactory
    {
        private const int CONFIGS_EXP_IN_DAYS = 3;
        private const bool CACHE_AUTO_MODE = true;
        public IFileSystemWorkerDataCache GetCache(Action<string> writeLog, string scope, Func<bool> feedDoesRespond)
        {
            var dataFileCacheManager = new DataFileCacheManager();
            var cacheFileNameBuilder = new CacheFileNameBuilder();
            // The repo and the cache each create the same scope directory; the repo serves reads,
            // the cache performs writes.
            var repo = new FileSystemWorkerDataCacheRepo(writeLog, scope, (int)TimeSpan.FromDays(CONFIGS_EXP_IN_DAYS).TotalSeconds, false, feedDoesRespond, dataFileCacheManager, cacheFileNameBuilder);
            return new FileSystemWorkerDataCache(repo, writeLog, scope, (int)TimeSpan.FromDays(CONFIGS_EXP_IN_DAYS).TotalSeconds, false, dataFileCacheManager, cacheFileNameBuilder);
        }
    }
}

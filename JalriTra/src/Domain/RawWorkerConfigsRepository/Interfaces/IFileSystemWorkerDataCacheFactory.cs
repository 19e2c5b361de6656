/*
 * Contract creating a file cache for one scope from a log callback and a feed-responsiveness
 * check.
 */
using System;

namespace JalriTra.Domain.RawWorkerConfigsRepository.Interfaces
{
    public interface IFileSystemWorkerDataCacheFactory
    {
        IFileSystemWorkerDataCache GetCache(Action<string> writeLog, string scope, Func<bool> feedDoesRespond);
    }
}

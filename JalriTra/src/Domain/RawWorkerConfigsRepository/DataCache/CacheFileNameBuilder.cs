/*
 * Names cache files appCode_contentType; the hash argument is not used, so each pair maps to one
 * file.
 */
using JalriTra.Domain.RawWorkerConfigsRepository.Interfaces;

namespace JalriTra.Domain.RawWorkerConfigsRepository.DataCache
{
    public class CacheFileNameBuilder : ICacheFileNameBuilder
    {
        public string BuildFilename(string appCode, string contentType, string hash)
        {
            return appCode + "_" + contentType;
        }
    }
}

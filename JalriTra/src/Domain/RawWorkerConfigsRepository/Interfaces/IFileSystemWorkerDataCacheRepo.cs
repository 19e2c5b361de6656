/*
 * Contract for cache lookups either by the hash stored beside the data or by file age; the shown
 * implementation returns null on a miss.
 */
using System.Xml.Linq;

namespace JalriTra.Domain.RawWorkerConfigsRepository.Interfaces
{
    public interface IFileSystemWorkerDataCacheRepo
    {
        XElement GetCachedContentByHash(string appCode, string contentType, string hash);
        XElement GetCachedContentByExpirationTime(string appCode, string contentType);
    }
}

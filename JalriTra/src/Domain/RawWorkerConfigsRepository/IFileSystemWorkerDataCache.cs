/*
 * Contract for storing XML under an app code and content type with an optional hash, defaulting to
 * empty, and reading it back.
 */
using System.Xml.Linq;

namespace JalriTra.Domain.RawWorkerConfigsRepository
{
    public interface IFileSystemWorkerDataCache
    {
        bool StoreContentInCache(string appCode, string contentType, XElement content, string hash = "");
        XElement GetCachedContent(string appCode, string contentType, string hash = "");
    }
}

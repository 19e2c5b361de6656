/*
 * Contract turning app code, content type and hash into a cache file base name.
 */
namespace JalriTra.Domain.RawWorkerConfigsRepository.Interfaces
{
    public interface ICacheFileNameBuilder
    {
        string BuildFilename(string appCode, string contentType, string hash);
    }
}

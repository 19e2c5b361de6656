/*
 * Contract for the file operations the caches need: delete and write report success as bool, reads
 * return raw text or decoded XML, plus existence checks, write timestamps and path joining.
 */
using System;
using System.Text;
using System.Xml.Linq;

namespace JalriTra.Domain.RawWorkerConfigsRepository.Interfaces
{
    public interface IDataFileCacheManager
    {
        bool DeleteFileFromCache(string path);
        bool WriteFileFromCache(string path, string content);
        XElement GetSensitiveXmlContent(string path);
        string GetSensitiveContent(string path);
        XElement GetSensitiveXmlContent(string path, Encoding encoding);
        DateTime GetLastWriteTimeUtc(string path);
        bool DoesFileExists(string path);

        string CreatePath(string cache_path, string file_name);
    }
}

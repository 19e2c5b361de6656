/*
 * Wraps the System.IO calls the caches need, so that deletes and writes report failure as false,
 * while reads, timestamps and path joins let exceptions reach the caller. XML reads decode the
 * stored text through SensitiveString before parsing and return the document root.
 */
using System;
using JalriTra.Domain.RawWorkerConfigsRepository.Interfaces;
using System.Xml.Linq;
using System.Text;
using System.IO;

namespace JalriTra.Domain.RawWorkerConfigsRepository.DataCache
{
    class DataFileCacheManager : IDataFileCacheManager
    {
        public bool DeleteFileFromCache(string path)
        {
            bool result;
            // A missing file yields false, the same as a failed delete, so callers cannot tell the
            // two apart.
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                    result = true;
                }
                catch
                {
                    result = false;
                }
            }
            else
            {
                return false;
            }
            return result;
        }

        public bool WriteFileFromCache(string path, string content)
        {
            try
            {
                File.WriteAllText(path, content, Encoding.UTF8);
                return true;
            }
            catch
            {
                // Any file left at path after the failed write is removed, so a later read does
                // not find it.
                DeleteFileFromCache(path);
                return false;
            }
        }


        /// <summary>
        /// Uses File.ReadAllText's default encoding detection; the overload below forces an
        /// encoding.
        /// </summary>
        public XElement GetSensitiveXmlContent(string path)
        {
            var read = File.ReadAllText(path);
            var decoded = new SensitiveString().ReadString(read);
            return XDocument.Parse(decoded.ToString()).Root;
        }

        /// <summary>
        /// Returns raw text with no SensitiveString decoding; the hash lookup compares it to the
        /// expected hash as-is.
        /// </summary>
        public string GetSensitiveContent(string path)
        {
            return File.ReadAllText(path);
        }

        public XElement GetSensitiveXmlContent(string path, Encoding encoding)
        {
            var read = File.ReadAllText(path, encoding);
            var decoded = new SensitiveString().ReadString(read);
            return XDocument.Parse(decoded.ToString()).Root;
        }

        public DateTime GetLastWriteTimeUtc(string path)
        {
            return File.GetLastWriteTimeUtc(path);
        }

        public bool DoesFileExists(string path)
        {
            return File.Exists(path);
        }

        public string CreatePath(string cache_path, string file_name)
        {
            return Path.Combine(cache_path, file_name);
        }
    }
}

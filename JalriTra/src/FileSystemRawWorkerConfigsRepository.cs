/*
 * Reads app and site config XML from files under a relative config folder and returns null when a
 * file is absent, so a caller can fall back to another source.
 */
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;

namespace JalriTra {
    class FileSystemRawWorkerConfigsRepository : IRawWorkerConfigsRepository {
        /// <summary>
        /// The hash argument is not used; only the app code picks the file.
        /// </summary>
        public XElement GetAppConfigXml(string appCode, string hash = "") {
            return GetOrNull("app_config_" + appCode + ".xml");
        }

        public XElement GetAppRuntimeXml(string appCode, string hash = "") {
            return GetOrNull("app_runtime_" + appCode + ".xml");
        }

        public XElement GetSiteConfigXml() {
            return GetOrNull("site_config.xml");
        }

        /// <summary>
        /// XElement.Load throws on malformed XML rather than returning null.
        /// </summary>
        private XElement GetOrNull(string configFileName) {
            string path = "config/" + configFileName;            
            if(File.Exists(path))
                return XElement.Load(path);

            return null;
        }
    }
}

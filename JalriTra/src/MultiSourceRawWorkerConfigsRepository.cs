/*
 * Serves each config lookup from the local file repository first and asks the web repository only
 * when the file lookup returns null, so a local file overrides the web copy.
 */
using System.Xml.Linq;
using System;

namespace JalriTra {
    class MultiSourceRawWorkerConfigsRepository : IRawWorkerConfigsRepository {
        private readonly WebRawWorkerConfigsRepository _webRepository;
        private readonly FileSystemRawWorkerConfigsRepository _fsRepository;

        public MultiSourceRawWorkerConfigsRepository(WebRawWorkerConfigsRepository webRepository, FileSystemRawWorkerConfigsRepository fsRepository) {
            _webRepository = webRepository;
            _fsRepository = fsRepository;
        }

        public XElement GetAppConfigXml(string appCode, string hash) {
            Func<IRawWorkerConfigsRepository, XElement> getConfig = repo => repo.GetAppConfigXml(appCode, hash);
            // An exception from the file repository, such as malformed XML, propagates from here
            // without any attempt to use the web repository.
            return
                getConfig(_fsRepository) ??
                getConfig(_webRepository);
        }

        public XElement GetAppRuntimeXml(string appCode, string hash) {
            Func<IRawWorkerConfigsRepository, XElement> getConfig = repo => repo.GetAppRuntimeXml(appCode, hash);
            return
                getConfig(_fsRepository) ??
                getConfig(_webRepository);

        }

        /// <summary>
        /// Site config follows the same rule: a local site_config.xml wins over the web one.
        /// </summary>
        public XElement GetSiteConfigXml() {
            Func<IRawWorkerConfigsRepository, XElement> getConfig = repo => repo.GetSiteConfigXml();
            return
                getConfig(_fsRepository) ??
                getConfig(_webRepository);
        }
    }
}

/*
 * Turns the site config XML into one WorkerConfigDto per AppConfig element. It also defines the
 * config and running-worker DTOs that the delta logic compares by app code and hashes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System;

namespace JalriTra {
    public class WorkerConfigsRepository : IWorkerConfigsRepository{
        private readonly IRawWorkerConfigsRepository _rawDeploymentConfigRepository;

        public WorkerConfigsRepository(IRawWorkerConfigsRepository rawDeploymentConfigRepository) {
            _rawDeploymentConfigRepository = rawDeploymentConfigRepository;
        }

        /// <summary>
        /// This is a lazy iterator: the site config is fetched only when enumeration starts, and
        /// fetched again on each new enumeration.
        /// </summary>
        public IEnumerable<WorkerConfigDto> All() {
            var siteConfigXml = _rawDeploymentConfigRepository.GetSiteConfigXml();
            System.Diagnostics.Trace.TraceInformation(string.Format("SiteConfigXml: {0}", siteConfigXml));

            // A missing Apps element gives no workers rather than an error.
            var apps = siteConfigXml.Element("Apps")?.Descendants("AppConfig") ?? Enumerable.Empty<XElement>();

            foreach (var appConfig in apps) {
                // Code must occur exactly once under each AppConfig or Single throws. The hashes
                // and Stream fall back to null when absent, and Stream becomes the Version.
                yield return new WorkerConfigDto(
                    appConfig.Descendants("Code").Single().Value,
                    appConfig.Descendants("RuntimeHash").FirstOrDefault()?.Value,
                    appConfig.Descendants("ConfigHash").FirstOrDefault()?.Value,
                    appConfig.Descendants("Stream").FirstOrDefault()?.Value
                );
            }
        }
    }

    public class WorkerConfigDto
    {
        public WorkerConfigDto(string appCode, string runtimeHash, string configHash, string version = "")
        {
            AppCode = appCode;
            RuntimeHash = runtimeHash;
            ConfigHash = configHash;
            Version = version;
        }
        public string AppCode { get; }
        public string RuntimeHash { get; }
        public string ConfigHash { get; }
        public string Version { get; }

        public override string ToString() {
            return "WorkerConfigDto=" + AppCode + "," + RuntimeHash + "," + ConfigHash + "," + Version;
        }
    }

    public class WorkerRuntimeInfoDto {
        public WorkerRuntimeInfoDto(WorkerConfigDto configuration) {
            // A null configuration is rejected because the delta code reads Configuration.AppCode
            // without checking it.
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public WorkerConfigDto Configuration { get; }

        public override string ToString()
        {
            return "WorkerRuntimeInfoDto=" + Configuration?.ToString();
        }
    }
}

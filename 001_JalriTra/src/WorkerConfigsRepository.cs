using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System;

namespace JalriTra {
    public class WorkerConfigsRepository : IWorkerConfigsRepository{
        private readonly IRawWorkerConfigsRepository _rawDepoymentConfigRepository;

        public WorkerConfigsRepository(IRawWorkerConfigsRepository rawDepoymentConfigRepository) {
            _rawDepoymentConfigRepository = rawDepoymentConfigRepository;
        }

        /// <summary>
        /// This is an iterator. The site config is read only when the sequence is enumerated, and
        /// again on every enumeration.
        /// </summary>
        public IEnumerable<WorkerConfigDto> All() {
            var x = _rawDepoymentConfigRepository.GetSiteConfigXml();
            System.Diagnostics.Trace.TraceInformation((string.Format("SiteConfigXml: {0}", x)));

            // A document without Apps gives an empty sequence.
            var apps = x.Element("Apps")?.Descendants("AppConfig") ?? Enumerable.Empty<XElement>();

            foreach (var con in apps) {
                // Code must occur exactly once per AppConfig, or Single throws. Missing hashes
                // become null, and those configs are later filtered out. The Stream element fills
                // Version.
                yield return new WorkerConfigDto(
                    con.Descendants("Code").Single().Value,
                    con.Descendants("RuntimeHash").FirstOrDefault()?.Value,
                    con.Descendants("ConfigHash").FirstOrDefault()?.Value,
                    con.Descendants("Stream").FirstOrDefault()?.Value
                );
            }
        }
    }

    public class WorkerConfigDto
    {
        public WorkerConfigDto(string processCode, string runtimeHash, string configHash, string version = "")
        {
            AppCode = processCode;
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
            // A null configuration is rejected here, so Configuration is never null afterwards.
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public WorkerConfigDto Configuration { get; }

        public override string ToString()
        {
            return "WorkerRuntimeInfoDto=" + Configuration?.ToString();
        }
    }
}

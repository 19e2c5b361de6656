/*
 * Compares the desired worker configs against the running workers, keyed by app code, and sorts
 * each app into a start, restart or stop list. The lists are wrapped in a read-only snapshot. Only
 * configs with both a runtime hash and a config hash count as desired. Each call recomputes from
 * both repositories.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System;

namespace JalriTra {
    public class WorkersDelta : IWorkerDelta {
        private readonly Func<WorkerDeltaSnapshotDto> _makeSnapshot;

        public WorkersDelta(IWorkerConfigsRepository workerConfigsRepository, IRunningWorkersRepository runningWorkersRepository)
        {
            _makeSnapshot = () => {
                var toStart = new List<WorkerConfigDto>();
                var toRestart = new List<WorkerConfigDto>();
                var toStop = new List<WorkerRuntimeInfoDto>();

                // ToDictionary throws if two valid configs share an app code.
                var validConfigs = workerConfigsRepository.All().Where(a => !string.IsNullOrEmpty(a.RuntimeHash) && !string.IsNullOrEmpty(a.ConfigHash)).ToDictionary(c => c.AppCode, c => c);
                Trace.TraceInformation("valid configs: " + string.Join(",", validConfigs.Keys));

                var workers = runningWorkersRepository.All().ToLookup(r => r.Configuration.AppCode, r => r);
                var runningWorkersAppCodes = workers.Select(c => c.Key).ToList();
                Trace.TraceInformation("running workers: " + string.Join(",", runningWorkersAppCodes));

                foreach (var worker in workers) {
                    // An app with several running entries is left out of every list, including
                    // starts, since its lookup group is not empty.
                    if (worker.Count() > 1) {
                        Trace.TraceWarning("Multiple runners, instance skipped");
                        continue;
                    }

                    var workerInfo = worker.First();
                    if (validConfigs.ContainsKey(worker.Key)) {
                        var config = validConfigs[worker.Key];
                        // A change in either hash restarts the worker with the new config; a
                        // change in Version alone does not.
                        if (workerInfo.Configuration.RuntimeHash != config.RuntimeHash || workerInfo.Configuration.ConfigHash != config.ConfigHash) {
                            toRestart.Add(config);
                        }
                    } else {
                        // A running app whose config is missing or lacks a hash is stopped.
                        toStop.Add(workerInfo);
                    }
                }

                foreach (var validConfig in validConfigs) {
                    // Indexing a lookup with an absent key yields an empty group. For example,
                    // configs A(r1,c1) and B(r2,c2), with A running as (r1,c9) and C also running,
                    // give restart A, stop C, start B.
                    if (workers[validConfig.Key].Count() == 0) {
                        toStart.Add(validConfig.Value);
                    }
                }

                return new WorkerDeltaSnapshotDto(toStart, toRestart, toStop, runningWorkersAppCodes);
            };
        }
        
        public WorkerDeltaSnapshotDto MakeStateSnapshot() {
            return _makeSnapshot();
        }
    }

    public class WorkerDeltaSnapshotDto {
        public WorkerDeltaSnapshotDto(List<WorkerConfigDto> toStart, List<WorkerConfigDto> toRestart, List<WorkerRuntimeInfoDto> toStop, List<string> runningWorkersAppCodes)
        {
            // AsReadOnly wraps the passed lists rather than copying them, so consumers cannot
            // change the snapshot through these properties.
            ToStart = toStart.AsReadOnly();
            ToRestart = toRestart.AsReadOnly();
            ToStop = toStop.AsReadOnly();
            RunningWorkersAppCodes = runningWorkersAppCodes.AsReadOnly();
        }

        public IEnumerable<WorkerConfigDto> ToStart { get; }
        public IEnumerable<WorkerConfigDto> ToRestart { get; }
        public IEnumerable<WorkerRuntimeInfoDto> ToStop { get; }
        public IEnumerable<string> RunningWorkersAppCodes { get; }

        /// <summary>
        /// Produces multi-line text with one header per list, which AppServer writes to the trace.
        /// </summary>
        public override string ToString() {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("ToStart:");
            foreach(var a in ToStart) {
                sb.AppendLine(a.ToString());
            }
            sb.AppendLine("ToRestart:");
            foreach(var a in ToRestart) {
                sb.AppendLine(a.ToString());
            }
            sb.AppendLine("ToStop:");
            foreach(var a in ToStop) {
                sb.AppendLine(a.ToString());
            }
            sb.AppendLine("RunningWorkersAppCodes:");
            foreach(var a in RunningWorkersAppCodes) {
                sb.AppendLine(a.ToString());
            }
            return sb.ToString();
        }
    }
}

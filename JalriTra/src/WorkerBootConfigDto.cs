/*
 * Parses worker startup arguments by position; the first five are required, and a sixth, if
 * present, holds options.
 */
namespace JalriTra
{
    public class WorkerBootConfigDto
    {
        public WorkerBootConfigDto(string[] args)
        {
            AppCode = args[0];
            InstanceKey = args[1];
            RuntimeHash = args[2];
            ConfigHash = args[3];
            Version = args[4];
            if (args.Length > 5) Options = args[5];
        }

        public string AppCode { get; }

        public string InstanceKey { get; }
        public string RuntimeHash { get; }
        public string ConfigHash { get; }
        public string Version { get; }
        public string Options { get; }

        /// <summary>
        /// A case-insensitive substring test, so Options of "Debug,NOMASTER" gives true and null
        /// Options gives false.
        /// </summary>
        public bool NoMaster => (Options ?? "").ToLower().Contains("NoMaster".ToLower());
    }
}

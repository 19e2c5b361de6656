/*
 * Builds the named-pipe master feed address from a SHA-1 hash of the executable path, so each
 * install location gets its own pipe.
 */
using System;
using System.Linq;
namespace JalriTra {
    public class WcfAddresses : IWcfAddresses {
        public WcfAddresses(IRunningEnvironmentInfo runningEnvironmentInfo) {
            string processFullPath = runningEnvironmentInfo.ExecutableLocation;
            string processHash;
            using(var sha1 = new System.Security.Cryptography.SHA1Managed()) {
                var hash = sha1.ComputeHash(System.Text.Encoding.Unicode.GetBytes(processFullPath));
                // Two lowercase hex digits per byte turn the 20-byte hash into a 40-character
                // suffix.
                processHash = String.Join("", hash.Select(h=>h.ToString("x2")));
            }

            MasterFeedUrl = "net.pipe://localhost/ZalraVoAppServer/" + processHash;
        }

        public string MasterFeedUrl { get; }
    }
}

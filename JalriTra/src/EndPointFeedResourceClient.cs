/*
 * Downloads a feed path by trying each feed root in turn and returning the first successful
 * response; once every root has failed it throws ApplicationException. If the SI_EPFEED_ROOT
 * environment variable is set, it replaces the list with that single root.
 */
using System;
using System.Diagnostics;
using System.Net;

namespace JalriTra {
    public class EndPointFeedResourceClient : IEndPointFeedResourceClient {
        private const int ONE_MBIT_TIMEOUT = 15000;

        readonly IWebResourceClient _webResourceClient;
        private readonly string[] _epFeedRoots = new[] {
            "https://endpointfeed.feeds.example",
            "https://endpointfeed-1.feeds.example",
            "https://endpointfeed-2.feeds.example"
        };

        public EndPointFeedResourceClient(IWebResourceClient webResourceClient, IEndPointDataFile endPointDataFile) {
            _webResourceClient = webResourceClient; 
            string env = Environment.GetEnvironmentVariable("SI_EPFEED_ROOT");
            if (!string.IsNullOrWhiteSpace(env)) {
                _epFeedRoots = new[] {env};
            }

            webResourceClient.SetBasicAuth(endPointDataFile.EndPointId, endPointDataFile.EndPointId);
        }

        public string DownloadString(string url) {
            var retry = 0;
            // The timeout grows only after a timeout: roots get 15000, then 60000, then 120000 ms
            // if each one times out. Any other error moves to the next root with the same timeout.
            int[] MULTIPLIERS = new[]{1, 4, 8};
            foreach (string root in _epFeedRoots) {
                var currentTimeout = ONE_MBIT_TIMEOUT * MULTIPLIERS[retry];
                try {
                    return _webResourceClient.DownloadString(root + url, currentTimeout);
                } catch (WebException e) {
                    Trace.TraceError(root + " error: " + e.ToString());
                    // Other WebException statuses fall through to the next root, the same as the
                    // general catch below.
                    if (e.Status == WebExceptionStatus.Timeout) {
                        Trace.TraceError(string.Format("Timeout occured the current timeout was {0} ms for feed {1}",
                            currentTimeout, root));
                        retry++;
                        continue;
                    }
                } catch (Exception e) {
                    Trace.TraceError(root + " error: " + e);
                }
            }
            throw new ApplicationException("Can't access " + url);
        }
    }
}

/*
 * Runs the app-server domain once against the real machine. Local files, HTTP downloads with basic
 * auth and the entry assembly's location are bound into a Ninject kernel beside
 * AppServerDomainIoCBindings. One InMemoryWorkers object serves as both the worker feed and the
 * running-worker repository, so the feeds the domain opens decide which started workers All
 * reports. Main prints the site config and reloads the app server. It then prints the config and
 * runtime XML of the first reported worker and the master feed address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using JalriTra;
using JalriTra.Infrastructure;
using Ninject;

namespace AppServerExample
{
    /// <summary>The file's text; null for a missing file.</summary>
    class LocalFileSystem : IFileSystem
    {
        public string ReadAllText(string path, Encoding encoding)
        {
            // The existence check turns a missing file into null instead of a
            // FileNotFoundException.
            return File.Exists(path) ? File.ReadAllText(path, encoding) : null;
        }
    }

    /// <summary>HTTP GET with basic auth; a timeout comes out as a WebException with status Timeout.</summary>
    class HttpResourceClient : IWebResourceClient
    {
        private string _authorization;

        public void SetBasicAuth(string user, string password)
        {
            // The header value is built once and reused by every later download. For example, user
            // ep-1 and password x send the Base64 of the UTF-8 bytes of "ep-1:x".
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
        }

        public string DownloadString(string url, int timeout)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            // The same millisecond value bounds both the wait for the response and the reading of
            // the body.
            request.Timeout = timeout;
            request.ReadWriteTimeout = timeout;
            request.Headers[HttpRequestHeader.Authorization] = _authorization;
            // The response is disposed after the reader has read the whole body.
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }
    }

    class ThisExecutable : IRunningEnvironmentInfo
    {
        /// <summary>
        /// This is the path of the assembly that started the process, not of this library.
        /// </summary>
        public string ExecutableLocation => Assembly.GetEntryAssembly().Location;
    }

    /// <summary>Workers and their feeds in memory: a worker counts as running while its feed is open.</summary>
    class InMemoryWorkers : IWcfWorkersFeed, IRunningWorkersRepository
    {
        /// <summary>
        /// A key counts once, because the HashSet rejects duplicates; OpenFeed then reports false.
        /// </summary>
        private readonly HashSet<string> _openFeeds = new HashSet<string>();
        /// <summary>
        /// Holds the last config started per key; starting the same key again overwrites its entry.
        /// </summary>
        private readonly Dictionary<string, WorkerConfigDto> _workers = new Dictionary<string, WorkerConfigDto>();

        public bool OpenFeed(string key) { return _openFeeds.Add(key); }
        public bool CloseFeed(string key) { return _openFeeds.Remove(key); }
        public void Dispose() { _openFeeds.Clear(); }

        public IEnumerable<WorkerRuntimeInfoDto> All()
        {
            // Only workers whose feed is open are reported, so closing a feed hides a worker
            // without forgetting its config. ToList returns a snapshot, which later feed changes
            // do not alter.
            return _workers.Where(w => _openFeeds.Contains(w.Key)).Select(w => new WorkerRuntimeInfoDto(w.Value)).ToList();
        }

        public void New(string key, WorkerConfigDto configDto)
        {
            _workers[key] = configDto;
            Console.WriteLine("started " + key + ": " + configDto);
        }
    }

    static class Program
    {
        static void Main()
        {
            var workers = new InMemoryWorkers();
            var kernel = new StandardKernel(new AppServerDomainIoCBindings());
            kernel.Bind<IFileSystem>().To<LocalFileSystem>();
            kernel.Bind<IWebResourceClient>().To<HttpResourceClient>();
            kernel.Bind<IRunningEnvironmentInfo>().To<ThisExecutable>();
            // Both interfaces bind to the same instance, so the feeds the domain opens or closes
            // show up in what the repository's All returns.
            kernel.Bind<IWcfWorkersFeed>().ToConstant(workers);
            kernel.Bind<IRunningWorkersRepository>().ToConstant(workers);

            var configs = kernel.Get<IRawWorkerConfigsRepository>();
            Console.WriteLine("site config: " + configs.GetSiteConfigXml());
            // Reload is what starts workers through New, so it must run before All is read below.
            kernel.Get<IAppServer>().Reload();

            // First throws InvalidOperationException when All reports no worker.
            var app = workers.All().First().Configuration;
            Console.WriteLine("config of " + app.AppCode + ": " + configs.GetAppConfigXml(app.AppCode, app.ConfigHash));
            Console.WriteLine("runtime of " + app.AppCode + ": " + configs.GetAppRuntimeXml(app.AppCode, app.RuntimeHash));
            Console.WriteLine("master feed: " + kernel.Get<IWcfAddresses>().MasterFeedUrl);
        }
    }
}

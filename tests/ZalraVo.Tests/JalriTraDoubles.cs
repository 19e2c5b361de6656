/*
 * Holds test doubles and JalriTraKernel, which loads AppServerDomainIoCBindings and binds the
 * doubles as constants. A test thus keeps the very objects the domain calls and can inspect them
 * afterwards. FakeFeeds and FakeWorkers record opened, closed and started keys. FakeWeb answers
 * from a url dictionary and records each request with its timeout. FakeFileSystem serves text from
 * a path dictionary, and SiteConfig wraps app fragments into site config XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using JalriTra;
using JalriTra.Infrastructure;
using Ninject;

namespace ZalraVo.Tests
{
    /// <summary>The five interfaces that AppServerDomainIoCBindings leaves to its caller, as small doubles.</summary>
    class FakeFeeds : IWcfWorkersFeed
    {
        public readonly List<string> Opened = new List<string>();
        public readonly List<string> Closed = new List<string>();
        /// <summary>
        /// Runs after the key is recorded, so a test can change other doubles in the middle of a
        /// Reload.
        /// </summary>
        public Action<string> Closing = key => { };
        /// <summary>
        /// Always reports success, even for a key that is already open.
        /// </summary>
        public bool OpenFeed(string key) { Opened.Add(key); return true; }
        public bool CloseFeed(string key) { Closed.Add(key); Closing(key); return true; }
        public void Dispose() { }
    }

    class FakeWorkers : IRunningWorkersRepository
    {
        public readonly List<WorkerRuntimeInfoDto> Running = new List<WorkerRuntimeInfoDto>();
        public readonly List<KeyValuePair<string, WorkerConfigDto>> Started = new List<KeyValuePair<string, WorkerConfigDto>>();
        /// <summary>
        /// Returns the live list, so changes made during Reload show up in its next call.
        /// </summary>
        public IEnumerable<WorkerRuntimeInfoDto> All() { return Running; }
        public void New(string key, WorkerConfigDto configDto) { Started.Add(new KeyValuePair<string, WorkerConfigDto>(key, configDto)); }
    }

    /// <summary>Answers from a dictionary of full urls; anything else fails as an unreachable feed.</summary>
    class FakeWeb : IWebResourceClient
    {
        public readonly Dictionary<string, string> Answers = new Dictionary<string, string>();
        public readonly List<KeyValuePair<string, int>> Requests = new List<KeyValuePair<string, int>>();
        /// <summary>
        /// A test can replace this to pick the exception per url, for example a Timeout status for
        /// one root only.
        /// </summary>
        public Func<string, Exception> Failure = url => new WebException("unreachable", WebExceptionStatus.ConnectFailure);
        public string User, Password;

        public void SetBasicAuth(string user, string password) { User = user; Password = password; }

        public string DownloadString(string url, int timeout)
        {
            // Every call is recorded, whether answered or not, before any failure is thrown.
            Requests.Add(new KeyValuePair<string, int>(url, timeout));
            if (Answers.TryGetValue(url, out var answer)) return answer;
            throw Failure(url);
        }
    }

    class FakeFileSystem : IFileSystem
    {
        public readonly Dictionary<string, string> Files = new Dictionary<string, string>();
        public string ReadAllText(string path, Encoding encoding) { return Files.TryGetValue(path, out var text) ? text : null; }
    }

    class FakeEnvironment : IRunningEnvironmentInfo
    {
        public string ExecutableLocation { get; set; } = "/opt/zalravo/AppServer.exe";
    }

    static class JalriTraKernel
    {
        public static StandardKernel New(FakeWorkers workers, FakeFeeds feeds, IWebResourceClient web = null, IFileSystem files = null)
        {
            var kernel = new StandardKernel(new AppServerDomainIoCBindings());
            kernel.Bind<IRunningWorkersRepository>().ToConstant(workers);
            kernel.Bind<IWcfWorkersFeed>().ToConstant(feeds);
            // A missing web client or file system defaults to an empty fake, so every download
            // fails and every file reads as null.
            kernel.Bind<IWebResourceClient>().ToConstant(web ?? new FakeWeb());
            kernel.Bind<IFileSystem>().ToConstant(files ?? new FakeFileSystem());
            kernel.Bind<IRunningEnvironmentInfo>().ToConstant(new FakeEnvironment());
            return kernel;
        }

        public static string SiteConfig(params string[] apps)
        {
            // For example, SiteConfig("<Code>crm</Code>") gives
            // <SiteConfig><Apps><AppConfig><Code>crm</Code></AppConfig></Apps></SiteConfig>.
            return "<SiteConfig><Apps>" + string.Concat(apps.Select(a => "<AppConfig>" + a + "</AppConfig>")) + "</Apps></SiteConfig>";
        }
    }
}

/*
 * These are tests of the app-server domain, wired through JalriTraKernel with fakes.
 * AppServerRulesTests writes a site config into a working folder and checks which feeds Reload
 * closes or opens and which workers it starts. WorkerConfigsTests points the feed root at a local
 * address through SI_EPFEED_ROOT and answers chosen paths with a FakeWeb. It checks the precedence
 * of a local file, a download and the on-disk cache. The remaining classes check the order of feed
 * roots and timeouts, the endpoint data file, the pipe addresses and the worker boot arguments.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using JalriTra;
using JalriTra.Domain.RawWorkerConfigsRepository;
using JalriTra.Domain.RawWorkerConfigsRepository.Interfaces;
using Ninject;
using Xunit;

namespace ZalraVo.Tests
{
    public class AppServerRulesTests
    {
        /// <summary>
        /// The config is written before the kernel is built, and the folder is disposed once Reload
        /// returns. Each call also gets a fresh kernel.
        /// </summary>
        static void Reload(string siteConfig, FakeWorkers workers, FakeFeeds feeds)
        {
            using (var folder = new TempWorkingFolder())
            {
                folder.WriteConfig("site_config.xml", siteConfig);
                JalriTraKernel.New(workers, feeds).Get<IAppServer>().Reload();
            }
        }

        [Fact]
        public void Reload_restarts_drops_and_skips_by_the_rules()
        {
            // A changed hash closes the feed; nothing starts while the old worker still runs.
            var workers = new FakeWorkers();
            // This worker differs from the site config below only in RuntimeHash (r1 running, r2
            // requested).
            workers.Running.Add(new WorkerRuntimeInfoDto(new WorkerConfigDto("crm", "r1", "c1")));
            var feeds = new FakeFeeds();
            Reload(JalriTraKernel.SiteConfig("<Code>crm</Code><RuntimeHash>r2</RuntimeHash><ConfigHash>c1</ConfigHash>"), workers, feeds);
            Assert.Equal(new[] { "crm" }, feeds.Closed);
            Assert.Empty(feeds.Opened);
            Assert.Empty(workers.Started);

            // Once the closed feed has ended the old worker, the restart opens it again and starts the new config.
            workers = new FakeWorkers();
            workers.Running.Add(new WorkerRuntimeInfoDto(new WorkerConfigDto("crm", "r1", "c1")));
            feeds = new FakeFeeds();
            // Closing runs inside CloseFeed, so clearing Running there makes Reload's later read
            // of All empty. That is what lets the same Reload call go on to open the feed and
            // start the worker.
            feeds.Closing = key => workers.Running.Clear();
            Reload(JalriTraKernel.SiteConfig("<Code>crm</Code><RuntimeHash>r2</RuntimeHash><ConfigHash>c1</ConfigHash>"), workers, feeds);
            Assert.Equal(new[] { "crm" }, feeds.Opened);
            // Exactly one worker is started, and its config carries the site config's new runtime
            // hash.
            Assert.Equal("r2", workers.Started.Single().Value.RuntimeHash);

            // A config missing a hash is dropped, and its running worker stopped.
            workers = new FakeWorkers();
            workers.Running.Add(new WorkerRuntimeInfoDto(new WorkerConfigDto("crm", "r1", "c1")));
            feeds = new FakeFeeds();
            // Here both entries lack a hash: crm has no ConfigHash and erp has no RuntimeHash.
            // Only crm is running, so Closed holds just crm and nothing starts.
            Reload(JalriTraKernel.SiteConfig("<Code>crm</Code><RuntimeHash>r1</RuntimeHash>",
                "<Code>erp</Code><ConfigHash>c1</ConfigHash>"), workers, feeds);
            Assert.Equal(new[] { "crm" }, feeds.Closed);
            Assert.Empty(workers.Started);

            // Two running workers of one app are left alone.
            workers = new FakeWorkers();
            workers.Running.Add(new WorkerRuntimeInfoDto(new WorkerConfigDto("crm", "r1", "c1")));
            // This is a second crm worker with other hashes. Reload does nothing, even though the
            // requested r2/c2 matches neither worker.
            workers.Running.Add(new WorkerRuntimeInfoDto(new WorkerConfigDto("crm", "r0", "c0")));
            feeds = new FakeFeeds();
            Reload(JalriTraKernel.SiteConfig("<Code>crm</Code><RuntimeHash>r2</RuntimeHash><ConfigHash>c2</ConfigHash>"), workers, feeds);
            Assert.Empty(feeds.Closed);
            Assert.Empty(feeds.Opened);
            Assert.Empty(workers.Started);
        }
    }

    /// <summary>
    /// All repositories in a test share one fake file system and one working folder, so a later
    /// repository sees what an earlier one cached. The constructor and Dispose bracket the
    /// SI_EPFEED_ROOT override.
    /// </summary>
    public class WorkerConfigsTests : IDisposable
    {
        const string Root = "http://127.0.0.1:8765";
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the value from
        /// before the override. When the variable was unset it is null, and passing null to
        /// SetEnvironmentVariable in Dispose removes the variable.
        /// </summary>
        private readonly string _previousRoot = Environment.GetEnvironmentVariable("SI_EPFEED_ROOT");
        private readonly TempWorkingFolder _folder = new TempWorkingFolder();
        private readonly FakeFileSystem _files = new FakeFileSystem();

        public WorkerConfigsTests()
        {
            Environment.SetEnvironmentVariable("SI_EPFEED_ROOT", Root);
            // The endpoint id ep-1 from this file becomes the last path segment of every feed url,
            // for example /site_configs/ep-1.
            _files.Files["config/galtanor_endpoint_data.xml"] =
                "<D><E><Key>EndPointId</Key><Value>plain:ep-1</Value></E><E><Key>EndPointPrivateCertificate</Key><Value>plain:cert</Value></E></D>";
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SI_EPFEED_ROOT", _previousRoot);
            _folder.Dispose();
        }

        /// <summary>The configs repository as the module joins it, over a feed that answers the given paths.</summary>
        IRawWorkerConfigsRepository Configs(FakeWeb web, params string[] answeredPaths)
        {
            // Each answered path replies with an element whose Path attribute echoes the path, so
            // a test can tell which url served the content.
            foreach (var path in answeredPaths)
                web.Answers[Root + path] = "<Answer Path=\"" + path + "\" />";
            return JalriTraKernel.New(new FakeWorkers(), new FakeFeeds(), web, _files).Get<IRawWorkerConfigsRepository>();
        }

        [Fact]
        public void A_local_file_wins_over_the_feed()
        {
            _folder.WriteConfig("app_config_crm.xml", "<Local />");
            // The feed would answer this request, yet the content comes from app_config_crm.xml in
            // the working folder.
            Assert.Equal("Local", Configs(new FakeWeb(), "/app_configs/crm/ep-1").GetAppConfigXml("crm", "c1").Name.LocalName);
        }

        [Fact]
        public void Downloads_are_cached_and_served_while_the_feed_is_down()
        {
            var site = Configs(new FakeWeb(), "/site_configs/ep-1").GetSiteConfigXml();
            Assert.Equal("/site_configs/ep-1", (string)site.Attribute("Path"));

            // The second repository has no answers at all, so equal output can only come from what
            // the first download cached.
            Assert.Equal(site.ToString(), Configs(new FakeWeb()).GetSiteConfigXml().ToString());
        }

        [Fact]
        public void A_cached_app_config_of_another_hash_is_served_while_the_feed_is_down_and_deleted_once_it_answers()
        {
            Configs(new FakeWeb(), "/app_configs/crm/ep-1").GetAppConfigXml("crm", "c1");

            // Hash c2 is requested while the feed is down, and the copy cached under c1 is served
            // instead of failing.
            Assert.Equal("/app_configs/crm/ep-1", (string)Configs(new FakeWeb()).GetAppConfigXml("crm", "c2").Attribute("Path"));

            // The feed now answers, but only the site config path. The app config c2 is
            // unanswered, so the call throws, and the stale c1 copy goes, as the next line shows.
            Assert.Throws<ApplicationException>(() => Configs(new FakeWeb(), "/site_configs/ep-1").GetAppConfigXml("crm", "c2"));
            // With the feed down again, nothing cached remains for crm, so even c1 throws.
            Assert.Throws<ApplicationException>(() => Configs(new FakeWeb()).GetAppConfigXml("crm", "c1"));
        }

        /// <summary>
        /// Acts as both factory and cache: every write throws IOException, and every read finds
        /// nothing.
        /// </summary>
        class UnwritableCaches : IFileSystemWorkerDataCacheFactory, IFileSystemWorkerDataCache
        {
            public IFileSystemWorkerDataCache GetCache(Action<string> writeLog, string scope, Func<bool> feedDoesRespond) { return this; }
            public bool StoreContentInCache(string appCode, string contentType, XElement content, string hash = "") { throw new IOException("disk full"); }
            public XElement GetCachedContent(string appCode, string contentType, string hash = "") { return null; }
        }

        [Fact]
        public void A_download_is_served_even_when_the_cache_cannot_be_written()
        {
            var web = new FakeWeb();
            foreach (var path in new[] { "/site_configs/ep-1", "/app_configs/crm/ep-1" })
                web.Answers[Root + path] = "<Answer Path=\"" + path + "\" />";
            var kernel = JalriTraKernel.New(new FakeWorkers(), new FakeFeeds(), web, _files);
            // Rebind replaces the module's cache factory after the module's bindings have been
            // loaded.
            kernel.Rebind<IFileSystemWorkerDataCacheFactory>().To<UnwritableCaches>();
            var configs = kernel.Get<IRawWorkerConfigsRepository>();

            // Both downloads still come through, so a failed cache write does not fail the read.
            Assert.Equal("/site_configs/ep-1", (string)configs.GetSiteConfigXml().Attribute("Path"));
            Assert.Equal("/app_configs/crm/ep-1", (string)configs.GetAppConfigXml("crm", "c1").Attribute("Path"));
        }

        [Fact]
        public void A_runtime_cached_with_the_same_hash_is_not_downloaded()
        {
            Configs(new FakeWeb(), "/app_runtimes/crm/ep-1").GetAppRuntimeXml("crm", "r1");

            var web = new FakeWeb();
            Assert.Equal("/app_runtimes/crm/ep-1", (string)Configs(web).GetAppRuntimeXml("crm", "r1").Attribute("Path"));
            // A cached runtime with the same hash means no request is made at all.
            Assert.Empty(web.Requests);
        }

        [Fact]
        public void Nothing_cached_and_the_feed_down_throws()
        {
            var configs = Configs(new FakeWeb());
            // The fake throws WebException, but the repository surfaces an ApplicationException
            // when nothing is cached.
            Assert.Throws<ApplicationException>(() => configs.GetSiteConfigXml());
            Assert.Throws<ApplicationException>(() => configs.GetAppRuntimeXml("crm", "r1"));
        }
    }

    public class EndPointFeedResourceClientTests
    {
        class DataFile : IEndPointDataFile
        {
            public string EndPointId => "ep-9";
            public string EndPointPrivateCertificate => null;
        }

        /// <summary>
        /// Runs one download that must fail under the given root override and returns the fake so
        /// its requests can be inspected. The previous variable is restored even when the assertion
        /// fails.
        /// </summary>
        static FakeWeb Download(string root, Func<string, Exception> failure)
        {
            var previous = Environment.GetEnvironmentVariable("SI_EPFEED_ROOT");
            Environment.SetEnvironmentVariable("SI_EPFEED_ROOT", root);
            try
            {
                var web = new FakeWeb { Failure = failure };
                Assert.Throws<ApplicationException>(() => new EndPointFeedResourceClient(web, new DataFile()).DownloadString("/site_configs/ep-9"));
                return web;
            }
            finally
            {
                Environment.SetEnvironmentVariable("SI_EPFEED_ROOT", previous);
            }
        }

        [Fact]
        public void Roots_are_tried_in_order_and_the_timeout_grows_only_after_a_timeout()
        {
            // Passing null removes SI_EPFEED_ROOT, so the built-in roots are used. The first root
            // times out, and the later ones fail to connect. The first attempt waits 15000 ms and
            // both later ones wait 60000 ms, so that one timeout raised the limit for every root
            // after it.
            var web = Download(null, url => new WebException("timeout",
                url.StartsWith("https://endpointfeed.feeds.example") ? WebExceptionStatus.Timeout : WebExceptionStatus.ConnectFailure));

            Assert.Equal(new[]
            {
                "https://endpointfeed.feeds.example/site_configs/ep-9:15000",
                "https://endpointfeed-1.feeds.example/site_configs/ep-9:60000",
                "https://endpointfeed-2.feeds.example/site_configs/ep-9:60000"
            }, web.Requests.Select(r => r.Key + ":" + r.Value));
            // The endpoint id serves as both user and password for basic auth.
            Assert.Equal(new[] { "ep-9", "ep-9" }, new[] { web.User, web.Password });
        }

        [Fact]
        public void SI_EPFEED_ROOT_replaces_the_roots()
        {
            // With the override set, only that root is tried, and even a non-web exception ends in
            // an ApplicationException.
            var web = Download("http://127.0.0.1:8765", url => new InvalidOperationException("down"));

            Assert.Equal(new[] { "http://127.0.0.1:8765/site_configs/ep-9" }, web.Requests.Select(r => r.Key));
        }
    }

    public class LibraryValuesTests
    {
        [Fact]
        public void EndPointDataFile_reads_plain_values_and_leaves_both_null_when_a_key_is_missing()
        {
            var files = new FakeFileSystem();
            files.Files["config/galtanor_endpoint_data.xml"] =
                "<D><E><Key>EndPointId</Key><Value>plain:ep-1</Value></E><E><Key>EndPointPrivateCertificate</Key><Value>plain:cert</Value></E></D>";
            var complete = new EndPointDataFile(files);
            // Each value comes back without its plain: prefix.
            Assert.Equal(new[] { "ep-1", "cert" }, new[] { complete.EndPointId, complete.EndPointPrivateCertificate });

            files.Files["config/galtanor_endpoint_data.xml"] = "<D><E><Key>EndPointId</Key><Value>plain:ep-1</Value></E></D>";
            // Without the certificate entry, the id is null too: the two values are read together
            // or not at all.
            var partial = new EndPointDataFile(files);
            Assert.Null(partial.EndPointId);
            Assert.Null(partial.EndPointPrivateCertificate);
        }

        [Fact]
        public void WcfAddresses_give_one_pipe_address_per_executable_path()
        {
            var first = new WcfAddresses(new FakeEnvironment { ExecutableLocation = "/opt/a/AppServer.exe" }).MasterFeedUrl;

            // The address ends in 40 hex characters derived from the executable path. The same
            // path gives the same address, and another path gives another address.
            Assert.Matches("^net.pipe://localhost/ZalraVoAppServer/[0-9a-f]{40}$", first);
            Assert.Equal(first, new WcfAddresses(new FakeEnvironment { ExecutableLocation = "/opt/a/AppServer.exe" }).MasterFeedUrl);
            Assert.NotEqual(first, new WcfAddresses(new FakeEnvironment { ExecutableLocation = "/opt/b/AppServer.exe" }).MasterFeedUrl);
        }

        [Fact]
        public void WorkerBootConfigDto_reads_five_arguments_and_NoMaster_from_the_sixth()
        {
            // The five positional arguments are read in order: AppCode, InstanceKey, RuntimeHash,
            // ConfigHash, Version.
            var boot = new WorkerBootConfigDto(new[] { "crm", "i1", "r1", "c1", "stable" });
            Assert.Equal(new[] { "crm", "i1", "r1", "c1", "stable" }, new[] { boot.AppCode, boot.InstanceKey, boot.RuntimeHash, boot.ConfigHash, boot.Version });
            Assert.False(boot.NoMaster);

            // An extra sixth argument, -NoMaster, sets NoMaster.
            Assert.True(new WorkerBootConfigDto(new[] { "crm", "i1", "r1", "c1", "stable", "-NoMaster" }).NoMaster);
        }
    }
}

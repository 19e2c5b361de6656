/*
 * Checks one Reload of the app server against a site config that lists only crm while a worker for
 * old is already running: crm's feed is opened, exactly one worker is started for crm with its
 * runtime hash, config hash and stream, and old's feed is closed.
 */
using System.Linq;
using JalriTra;
using Ninject;
using Xunit;

namespace ZalraVo.Tests
{
    public class AppServerTests
    {
        [Fact]
        public void Reload_starts_configured_apps_and_closes_feeds_of_unconfigured_ones()
        {
            using (var folder = new TempWorkingFolder())
            {
                folder.WriteConfig("site_config.xml", JalriTraKernel.SiteConfig(
                    "<Code>crm</Code><RuntimeHash>r1</RuntimeHash><ConfigHash>c1</ConfigHash><Stream>stable</Stream>"));
                var workers = new FakeWorkers();
                workers.Running.Add(new WorkerRuntimeInfoDto(new WorkerConfigDto("old", "r0", "c0")));
                var feeds = new FakeFeeds();

                JalriTraKernel.New(workers, feeds).Get<IAppServer>().Reload();

                Assert.Equal(new[] { "crm" }, feeds.Opened);
                var started = Assert.Single(workers.Started);
                Assert.Equal("crm", started.Key);
                // The Stream element's value, stable, is expected to come back as the started
                // worker's Version.
                Assert.Equal(new[] { "crm", "r1", "c1", "stable" },
                    new[] { started.Value.AppCode, started.Value.RuntimeHash, started.Value.ConfigHash, started.Value.Version });
                Assert.Equal(new[] { "old" }, feeds.Closed);
            }
        }
    }
}

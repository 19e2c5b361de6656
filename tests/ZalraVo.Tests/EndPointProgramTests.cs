/*
 * These are tests of the endpoint program's host side. The launcher picks a standalone or service
 * runner from the arguments. The engine, resolved from the same container Main builds, traces the
 * endpoint id it finds in galtanor_endpoint_data.xml. The control pipe's address is derived from
 * the working folder, and local app data files ignore the working folder. The standalone form puts
 * timestamped output first unless logs are hidden. Trace.Listeners is static, so the listener a
 * test adds is removed in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using Autofac;
using GaltaNorRuntime.Domain;
using JalriTra;
using TeldaTec.ApplicationServices;
using TeldaTec.Infrastructure;
using TeldaTec.Infrastructure.Runtime;
using TeldaTec.Infrastructure.Runtime.Abstract;
using TeldaTec.Infrastructure.Runtime.Host;
using TeldaTec.Infrastructure.Runtime.StandaloneForm;
using TeldaTec.Infrastructure.Startup;
using TeldaTec.Repositories.Files;
using Xunit;

namespace ZalraVo.Tests
{
    public class EndPointProgramTests
    {
        class Runner : IApplicationRunner
        {
            public bool IsServiceRunner { get; set; }
            /// <summary>
            /// Counts how many times the launcher ran this runner.
            /// </summary>
            public int Runs;
            public void Run() { Runs++; }
        }

        /// <summary>
        /// Collects everything written to Trace while it is attached, so the engine's startup line
        /// can be searched.
        /// </summary>
        class TraceLines : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) { Lines.Add(message); }
            public override void WriteLine(string message) { Lines.Add(message); }
        }

        [Theory]
        [InlineData(new string[0], false)]
        [InlineData(new[] { "-RunAsService" }, true)]
        [InlineData(new[] { "/runasservice" }, true)]
        public void Launcher_picks_the_runner_from_the_command_line(string[] args, bool service)
        {
            var standalone = new Runner();
            var windowsService = new Runner { IsServiceRunner = true };

            // Per the data rows, both -RunAsService and /runasservice select the service runner.
            // No arguments select the standalone runner.
            new Launcher(a => new CmdOptions(a), new[] { standalone, windowsService }).Run(args);

            Assert.Equal(service ? 0 : 1, standalone.Runs);
            Assert.Equal(service ? 1 : 0, windowsService.Runs);
        }

        public static IEnumerable<object[]> EndPointIds()
        {
            yield return new object[] { "plain:ep-plain-7", "ep-plain-7" };
            // The second row stores the id through SensitiveString's written form. The data file
            // must yield the same id from it as from the plain: form.
            yield return new object[] { new SensitiveString("ep-dpapi-7").WriteString(), "ep-dpapi-7" };
        }

        [Theory]
        [MemberData(nameof(EndPointIds))]
        public void Engine_starts_with_the_endpoint_id_of_the_data_file(string storedId, string endPointId)
        {
            using (var folder = new TempWorkingFolder())
            {
                folder.WriteConfig("galtanor_endpoint_data.xml",
                    "<EndPointData><Entry><Key>EndPointId</Key><Value>" + storedId + "</Value></Entry></EndPointData>");
                var trace = new TraceLines();
                Trace.Listeners.Add(trace);
                try
                {
                    // This is the same container-building chain as Main. Start reads the data file
                    // from the working folder written above.
                    var program = new RuntimeContainer().BuilderInstance().Build().Resolve<IProgram>();
                    program.Start();

                    Assert.Contains("Starting EndPointId: " + endPointId, string.Join("\n", trace.Lines));
                    // The cast expects IProgram to resolve to EndPointEngineService, whose
                    // RuntimeState has ExitForRestart set once started.
                    Assert.NotNull(((EndPointEngineService)program).GetObject<RuntimeState>().ExitForRestart);
                    program.Stop();
                }
                finally
                {
                    // Removing the listener keeps later code from writing into this list.
                    Trace.Listeners.Remove(trace);
                }
            }
        }

        [Fact]
        public void Control_pipe_listens_on_the_hash_of_the_working_folder()
        {
            using (var folder = new TempWorkingFolder())
            {
                var host = new RunnerHost();
                // The Lazy would yield null, because only the hosting of the control pipe is
                // checked here.
                host.StartHost(new StandaloneRunner(new Lazy<IProgram>(() => null), Enumerable.Empty<IExternalService>()));
                try
                {
                    Assert.Equal(CommunicationState.Opened, host.GetHost().State);
                    Assert.Equal("net.pipe://localhost/" + MD5HashCreator.CalculateHash(folder.Path) + "/ZalraVoHost",
                        host.GetHost().Description.Endpoints.Single().Address.Uri.ToString());
                }
                finally
                {
                    // Closing frees the pipe name for later tests.
                    host.GetHost().Close();
                }
            }
        }

        [Fact]
        public void Local_app_data_files_land_in_local_app_data_whatever_the_working_folder()
        {
            // A GUID in the name keeps runs from clashing, and the file is deleted afterwards.
            var name = "zalravo-test-" + Guid.NewGuid().ToString("N") + ".txt";
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (new TempWorkingFolder())
            {
                // The working folder has moved, yet the file lands in LocalApplicationData. The
                // non-ASCII text must read back as UTF-16 (Encoding.Unicode).
                new LocalAppDataRepository().WriteFile(name, "zażółć");
                try
                {
                    Assert.Equal("zażółć", File.ReadAllText(path, Encoding.Unicode));
                }
                finally
                {
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void Window_shows_new_output_first_only_while_logs_are_shown()
        {
            var form = new EndPointStandaloneForm();
            var hideLogs = (CheckBox)form.Controls["hideLogsCheckBox"];
            var log = (TextBox)form.Controls["logTextBox"];
            try
            {
                hideLogs.Checked = false;
                form.NotifyNewOutput("first");
                form.NotifyNewOutput("second");
                var lines = log.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                // The newest output comes first, and each line is a timestamp, a colon and the
                // message.
                Assert.EndsWith(":second", lines[0]);
                Assert.EndsWith(":first", lines[1]);
                // Cutting ":second" off the line must leave a parseable date.
                Assert.True(DateTime.TryParse(lines[0].Substring(0, lines[0].Length - ":second".Length), out _));

                hideLogs.Checked = true;
                form.NotifyNewOutput("third");
                // With logs hidden, new output is not added, and the form measures 500 by 175.
                Assert.DoesNotContain("third", log.Text);
                Assert.Equal(new Size(500, 175), form.Size);
            }
            finally
            {
                // Mono's NotifyIcon does not join the form's components: its tray window goes down here.
                ((IDisposable)typeof(EndPointStandaloneForm).GetField("notifyIcon1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Dispose();
                form.Dispose();
            }
        }
    }
}

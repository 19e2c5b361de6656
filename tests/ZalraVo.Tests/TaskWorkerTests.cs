/*
 * These tests cover the task worker from both ends. RunInWorker writes the endpoint's public key
 * and one environment into a working folder. It builds the worker's container with an in-process
 * master in place of the pipe client and runs WorkerServer. The worker's result, debug output,
 * events and errors come back through the master's callbacks into a WorkerRun. The client tests
 * drive WorkerClient with a fake IPC server and process, covering result return, error escalation
 * and kill on cancel. The last test covers the environment settings repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Xml;
using Autofac;
using Autofac.Features.OwnedInstances;
using GaltaNorEndPointCore.Domain.BusinessTasks.Settings;
using GaltaNorEndPointCore.Domain.Repositories.Environments;
using GaltaNorRuntime.Domain;
using GarvaTix.Domain.WorkerClient;
using GarvaTix.Domain.WorkerServer;
using GarvaTix.Domain.WorkerShared;
using GarvaTix.Infrastructure;
using GarvaTix.Infrastructure.Wcf;
using TeldaTec.ApplicationServices;
using TeldaTec.Domain.Worker.ErrorHandling;
using Xunit;

namespace ZalraVo.Tests
{
    public class TaskWorkerTests
    {
        /// <summary>
        /// {0} is the environment id. Each of the two steps yields one debug line, one
        /// StepCompleted event and one Step element in the result.
        /// </summary>
        const string Template = "<TaskRunTemplate><TaskName>Invoice sync</TaskName><EnvironmentId>{0}</EnvironmentId>" +
                                "<Steps><Step>read</Step><Step>post</Step></Steps></TaskRunTemplate>";

        /// <summary>Hands the worker the parent's WorkerMaster in process, where the pipe would.</summary>
        class MasterInProcess : IIpcClient
        {
            public WcfIpcServer.WorkerMaster Master;
            /// <summary>
            /// The uri is ignored, and the job runs at once on the caller's thread against the same
            /// master.
            /// </summary>
            public void DoClientJob(string uriString, Action<IWorkerMaster> job) { job(Master); }
        }

        static string Sign(string xml, RSA key)
        {
            // Whitespace is preserved because the digest covers the document as written, and
            // reformatting it would change the digest.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            var signedXml = new SignedXml(document) { SigningKey = key };
            // An empty URI references the whole document, and the enveloped transform leaves the
            // Signature element out of its own digest.
            var reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            // The Signature element is appended inside the root element, after the signed content.
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            return document.OuterXml;
        }

        class WorkerRun
        {
            public string Result;
            public readonly List<string> Debug = new List<string>();
            public readonly List<string> Events = new List<string>();
            public readonly List<Exception> Errors = new List<Exception>();
        }

        static WorkerRun RunInWorker(string templateXml, RSA endPointKey)
        {
            using (var folder = new TempWorkingFolder())
            {
                // Only the public half of the key is stored (ToXmlString(false)). It is escaped
                // for XML and carries the plain: prefix the data file reads.
                folder.WriteConfig("galtanor_endpoint_data.xml", "<EndPointData><Entry><Key>EndPointKey</Key><Value>" + System.Security.SecurityElement.Escape("plain:" +
                    endPointKey.ToXmlString(false)) + "</Value></Entry></EndPointData>");
                // Defines environment erp with handler Sql, which every Step element of the result
                // then carries.
                folder.WriteConfig("environments.xml", "<ArrayOfEnvironmentConfigDTO><EnvironmentConfigDTO><Id>erp</Id>" +
                    "<DisplayName>ERP</DisplayName><Handler>Sql</Handler></EnvironmentConfigDTO></ArrayOfEnvironmentConfigDTO>");
                var run = new WorkerRun();
                var callbacks = new TaskRunCallbacks
                {
                    OnDebugOutputCallback = run.Debug.Add,
                    OnEventCallback = e => run.Events.Add(e.EventName + ":" + string.Join("/", e.EventData))
                };
                // The master holds the template and routes the result, callbacks and errors into
                // run.
                var ipc = new MasterInProcess { Master = new WcfIpcServer.WorkerMaster(templateXml, r => run.Result = r, callbacks, run.Errors.Add) };
                // The registrations of WorkerServerFactory, the in-process master in place of the pipe client.
                var context = new EndPointConfigContextService(builder =>
                {
                    builder.RegisterType<TaskWorkerRunner>().AsImplementedInterfaces();
                    builder.RegisterType<WcfIpcClient>().AsImplementedInterfaces();
                    builder.RegisterType<WorkerServer>().AsSelf();
                    builder.RegisterType<WorkerErrorDefaultEscalationPolicy>().AsImplementedInterfaces();
                    builder.RegisterInstance(ipc).As<IIpcClient>();
                });
                // The assertions follow right after Run, so everything the worker reports has
                // arrived by the time it returns.
                context.GetObject<WorkerServer>().Run("net.pipe://localhost/CloudStairs.Worker/Run-test");
                return run;
            }
        }

        [Fact]
        public void Worker_runs_a_signed_template_and_reports_back()
        {
            using (var key = new RSACryptoServiceProvider(2048))
            {
                var run = RunInWorker(Sign(string.Format(Template, "erp"), key), key);

                Assert.Empty(run.Errors);
                // Line breaks and double spaces are removed first, so only the markup is compared.
                Assert.Equal("<TaskResult Task=\"Invoice sync\" Environment=\"erp\">" +
                             "<Step Name=\"read\" Environment=\"erp\" Handler=\"Sql\" /><Step Name=\"post\" Environment=\"erp\" Handler=\"Sql\" />" +
                             "</TaskResult>", run.Result.Replace("\r", "").Replace("\n", "").Replace("  ", ""));
                Assert.Equal(2, run.Debug.Count);
                Assert.Equal(new[] { "StepCompleted:Invoice sync/read", "StepCompleted:Invoice sync/post" }, run.Events);
            }
        }

        [Fact]
        public void Worker_refuses_a_wrong_signature_and_an_unknown_environment()
        {
            using (var key = new RSACryptoServiceProvider(2048))
            using (var otherKey = new RSACryptoServiceProvider(2048))
            {
                // The template is signed with otherKey, while the data file holds key's public
                // half.
                var forged = RunInWorker(Sign(string.Format(Template, "erp"), otherKey), key);
                Assert.Null(forged.Result);
                // The forged run produces exactly one error and no result.
                Assert.Contains("signature does not match", Assert.Single(forged.Errors).Message);

                var unknown = RunInWorker(Sign(string.Format(Template, "nowhere"), key), key);
                Assert.Null(unknown.Result);
                Assert.Contains("Unknown environment 'nowhere'", Assert.Single(unknown.Errors).Message);
                // No step runs for an unknown environment, so no debug output appears.
                Assert.Empty(unknown.Debug);
            }
        }

        class FakeIpcServer : IWorkerIpcServer
        {
            public Action<string> OnResult;
            public readonly List<Exception> Errors = new List<Exception>();
            /// <summary>
            /// Keeps onResult so the fake process can call it, and returns a fixed address.
            /// </summary>
            public string Open(string taskRunTemplateXml, Action<string> onResult, TaskRunCallbacks taskRunCallbacks) { OnResult = onResult; return "net.pipe://localhost/test"; }
            public IEnumerable<Exception> ClientSiteErrors => Errors;
            public void Dispose() { }
        }

        class FakeProcess : IWorkerProcess
        {
            /// <summary>
            /// Receives the arguments of Start, which the test below shows to be the address Open
            /// returned.
            /// </summary>
            public Action<string> OnStart = a => { };
            public bool Exits = true, Killed;
            public void Start(string arguments) { OnStart(arguments); }
            /// <summary>
            /// Exits is the answer to every wait; false stands for a worker that never stops.
            /// </summary>
            public bool WaitForExit(TimeSpan timeout) { return Exits; }
            public void Kill() { Killed = true; }
            public int ProcessId => 1;
            public void Dispose() { }
        }

        static string RunClient(FakeIpcServer server, FakeProcess process, CancellationToken token = default(CancellationToken))
        {
            // Each Owned uses the fake as both its value and its lifetime, so disposing it
            // disposes the fake.
            var client = new WorkerClient(() => new Owned<IWorkerProcess>(process, process), () => new Owned<IWorkerIpcServer>(server, server),
                new WorkerErrorDefaultEscalationPolicy());
            return client.RunTask("<TaskRunTemplate/>", new TaskRunCallbacks(), token);
        }

        [Fact]
        public void Client_returns_the_result_the_worker_set()
        {
            var server = new FakeIpcServer();
            var process = new FakeProcess();
            // Sets the result during Start and embeds the arguments in it to prove the address was
            // passed.
            process.OnStart = address => server.OnResult("<TaskResult from=\"" + address + "\"/>");

            Assert.Equal("<TaskResult from=\"net.pipe://localhost/test\"/>", RunClient(server, process));
        }

        [Fact]
        public void Client_escalates_worker_errors_one_as_it_is_several_together()
        {
            var one = new FakeIpcServer();
            var error = new Exception("A");
            one.Errors.Add(error);
            // A single worker error is rethrown as the very same instance.
            Assert.Same(error, Assert.Throws<Exception>(() => RunClient(one, new FakeProcess())));

            var two = new FakeIpcServer();
            two.Errors.AddRange(new[] { new Exception("A"), new Exception("B") });
            var aggregate = Assert.Throws<AggregateException>(() => RunClient(two, new FakeProcess()));
            // Two or more errors are wrapped in one AggregateException. Its message counts them
            // and joins their messages with commas.
            Assert.StartsWith("Worker experienced 2 errors while processing: A,B", aggregate.Message);
        }

        [Fact]
        public void Client_kills_the_worker_when_cancelled()
        {
            var process = new FakeProcess { Exits = false };
            using (var cancelled = new CancellationTokenSource())
            {
                // The token is cancelled before the run. The client returns null, and since the
                // process never exits, it is killed.
                cancelled.Cancel();
                Assert.Null(RunClient(new FakeIpcServer(), process, cancelled.Token));
            }
            Assert.True(process.Killed);
        }

        [Fact]
        public void Environment_settings_are_saved_found_and_removed_in_the_config_folder()
        {
            using (new TempWorkingFolder())
            {
                var repository = new EndPointConfigContextService().GetObject<IEnvironmentConfigRepository>();
                repository.Save(new OnPremisesEnvironmentSettings("erp", "ERP", "Sql", "<db/>", "books"));
                repository.Save(new OnPremisesEnvironmentSettings("crm", "CRM", "Rest", "<api/>", "clients"));
                // Saving erp a second time replaces the first entry rather than adding one.
                repository.Save(new OnPremisesEnvironmentSettings("erp", "ERP 2", "Sql", "<db2/>", "books"));

                var erp = repository.Find("erp");
                Assert.Equal(new[] { "ERP 2", "Sql", "<db2/>", "books" }, new[] { erp.DisplayName, erp.EnvironmentType, erp.Settings, erp.Description });
                // The test sorts the ids, so it does not depend on the order All returns.
                Assert.Equal(new[] { "crm", "erp" }, repository.All().Select(e => e.SettingsId).OrderBy(id => id));

                repository.Remove("crm");
                // After Remove, Find returns null for that id.
                Assert.Null(repository.Find("crm"));
                Assert.Equal("erp", repository.All().Single().SettingsId);
            }
        }
    }
}

// Stand-in for the maker's task engine (GaltaNor): imports a signed task run template, binds its
// on-premises environment and runs its steps there. A plain replacement, not the real engine.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using CloudStairsFramework.Domain;
using CloudStairsFramework.Domain.Runtime;
using GaltaNorEndPointCore.Domain.BusinessTasks.Runtime;
using GaltaNorEndPointCore.Domain.BusinessTasks.Runtime.Templates;
using GaltaNorEndPointCore.Domain.BusinessTasks.Settings;
using GaltaNorEndPointCore.Domain.BusinessTasks.Template;
using GaltaNorEndPointCore.Domain.Repositories.Environments;
using GaltaNorRuntime.Infrastructure;
using GaltaNorRuntime.InfrastructureServices;
using GaltaNorRuntimeCore.Domain.Services;

namespace CloudStairsFramework.Domain.Runtime
{
    public class BusinessEvent
    {
        public BusinessEvent(string eventName, string[] eventData)
        {
            EventName = eventName;
            EventData = eventData;
        }

        public string EventName { get; }
        public string[] EventData { get; }
    }
}

namespace CloudStairsFramework.Domain
{
    /// <summary>What a running task reports, as it happens.</summary>
    public class TaskRuntimeCallbacks
    {
        public TaskRuntimeCallbacks(Action<string> onDebugOutput, Action<BusinessEvent> onEvent)
        {
            OnDebugOutput = onDebugOutput;
            OnEvent = onEvent;
        }

        public Action<string> OnDebugOutput { get; }
        public Action<BusinessEvent> OnEvent { get; }
    }
}

namespace GaltaNorRuntime.Domain
{
    /// <summary>The caller's handlers for what a queued task reports.</summary>
    public class TaskRunCallbacks
    {
        public Action<string> OnDebugOutputCallback { get; set; }
        public Action<BusinessEvent> OnEventCallback { get; set; }
    }
}

namespace GaltaNorEndPointCore.Infrastructure
{
    using GaltaNorRuntime.Domain;

    public interface IBusinessTaskRunService
    {
        Task<string> Queue(string taskRunTemplateXml, TaskRunCallbacks runCallbacks);
    }
}

namespace GaltaNorRuntimeCore.Domain.Services
{
    /// <summary>Checks enveloped XML signatures against the trusted author's RSA key (XML form).</summary>
    public class TrustedXmlSigningService
    {
        private readonly string _trustedAuthorPrivateKey;

        public TrustedXmlSigningService(string trustedAuthorPrivateKey)
        {
            _trustedAuthorPrivateKey = trustedAuthorPrivateKey;
        }

        public void CheckSignature(string xml)
        {
            if (string.IsNullOrWhiteSpace(_trustedAuthorPrivateKey))
                throw new CryptographicException("No trusted author key is set (EndPointKey)");

            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            var signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
                throw new CryptographicException("The document is not signed");

            var signedXml = new SignedXml(document);
            signedXml.LoadXml((XmlElement)signatures[0]);
            using (var key = new RSACryptoServiceProvider())
            {
                key.FromXmlString(_trustedAuthorPrivateKey);
                if (!signedXml.CheckSignature(key))
                    throw new CryptographicException("The document's signature does not match the trusted author's key");
            }
        }
    }

    public class XmlExportImportService
    {
        private readonly XmlSerializerService _serializer;

        public XmlExportImportService(XmlSerializerService serializer)
        {
            _serializer = serializer;
        }

        /// <summary>Refuses a document whose signature is missing or wrong, then deserializes it.</summary>
        public T ImportFromXml<T>(string xml, TrustedXmlSigningService signingService)
        {
            signingService.CheckSignature(xml);
            return (T)_serializer.Deserialize(xml, typeof(T));
        }
    }
}

namespace GaltaNorEndPointCore.Domain.BusinessTasks.Template
{
    /// <summary>A task, the one environment it runs in, and its steps.</summary>
    public class TaskRunTemplate
    {
        public string TaskName { get; set; }
        public string EnvironmentId { get; set; }

        [XmlArrayItem("Step")]
        public List<string> Steps { get; set; } = new List<string>();

        public void Initialize(TrustedXmlSigningService signingService, XmlExportImportService exportImportService)
        {
            if (string.IsNullOrWhiteSpace(TaskName) || string.IsNullOrWhiteSpace(EnvironmentId))
                throw new InvalidOperationException("The task run template must name its task and its environment");
        }
    }
}

namespace GaltaNorEndPointCore.Domain.BusinessTasks.Runtime.Templates
{
    /// <summary>A template with its on-premises environment found.</summary>
    public class TaskRunTemplateBoundedOnPremisesConfigs
    {
        public TaskRunTemplateBoundedOnPremisesConfigs(TaskRunTemplate template, IEnvironmentConfigRepository repository)
        {
            Template = template;
            Environment = repository.Find(template.EnvironmentId)
                ?? throw new InvalidOperationException("Unknown environment '" + template.EnvironmentId + "'");
        }

        public TaskRunTemplate Template { get; }
        public OnPremisesEnvironmentSettings Environment { get; }
    }
}

namespace GaltaNorRuntime.Infrastructure
{
    /// <summary>An environment made ready to run steps in.</summary>
    public interface IEnvironmentRuntime : IDisposable
    {
        XElement RunStep(string step);
    }

    public interface IEnvironmentRuntimeFactory
    {
        IEnvironmentRuntime Create(OnPremisesEnvironmentSettings environment);
    }

    public class EnvironmentRuntimeFactory : IEnvironmentRuntimeFactory
    {
        public IEnvironmentRuntime Create(OnPremisesEnvironmentSettings environment)
        {
            return new EnvironmentRuntime(environment);
        }

        private class EnvironmentRuntime : IEnvironmentRuntime
        {
            private readonly OnPremisesEnvironmentSettings _environment;

            public EnvironmentRuntime(OnPremisesEnvironmentSettings environment)
            {
                _environment = environment;
            }

            public XElement RunStep(string step)
            {
                return new XElement("Step", new XAttribute("Name", step),
                    new XAttribute("Environment", _environment.SettingsId), new XAttribute("Handler", _environment.EnvironmentType ?? ""));
            }

            public void Dispose()
            {
            }
        }
    }
}

namespace GaltaNorEndPointCore.Domain.BusinessTasks.Runtime
{
    public class TaskRuntime
    {
        public TaskRuntime(TaskRunTemplate template, IEnvironmentRuntime environment)
        {
            Template = template;
            Environment = environment;
        }

        public TaskRunTemplate Template { get; }
        public IEnvironmentRuntime Environment { get; }
    }

    public class TaskRuntimeModel
    {
        private readonly TaskRunTemplateBoundedOnPremisesConfigs _settings;
        private readonly IEnvironmentRuntimeFactory _environmentRuntimeFactory;

        public TaskRuntimeModel(TaskRunTemplateBoundedOnPremisesConfigs settings, IEnvironmentRuntimeFactory environmentRuntimeFactory)
        {
            _settings = settings;
            _environmentRuntimeFactory = environmentRuntimeFactory;
        }

        public TaskRuntime ToTaskRuntime(TaskRuntimeCallbacks callbacks)
        {
            return new TaskRuntime(_settings.Template, _environmentRuntimeFactory.Create(_settings.Environment));
        }
    }
}

namespace GaltaNorEndPointCore.Domain.BusinessTasks
{
    /// <summary>One run: each step in the environment, reported as debug output and as a business event.</summary>
    public class TaskInstance : IDisposable
    {
        private readonly TaskRuntime _runtime;
        private readonly TaskRuntimeCallbacks _callbacks;

        public TaskInstance(TaskRuntime runtime, TaskRuntimeCallbacks callbacks)
        {
            _runtime = runtime;
            _callbacks = callbacks;
        }

        public string Run()
        {
            var template = _runtime.Template;
            var result = new XElement("TaskResult", new XAttribute("Task", template.TaskName), new XAttribute("Environment", template.EnvironmentId));
            foreach (var step in template.Steps)
            {
                result.Add(_runtime.Environment.RunStep(step));
                _callbacks.OnDebugOutput?.Invoke("Step '" + step + "' done in environment '" + template.EnvironmentId + "'");
                _callbacks.OnEvent?.Invoke(new BusinessEvent("StepCompleted", new[] { template.TaskName, step }));
            }
            return result.ToString();
        }

        public void Dispose()
        {
            _runtime.Environment.Dispose();
        }
    }
}

// Stand-in for the maker's framework (GaltaNor): endpoint settings, shared settings and runtime state.
using System;
using System.Security.Cryptography;

namespace GaltaNorEndPointCore.Repositories
{
    /// <summary>Values of the endpoint data file, by key; null for a missing key.</summary>
    public interface IGeneratedSettingsRepository
    {
        string GetValue(string key);
    }
}

namespace GaltaNorEndPointCore.Domain
{
    using GaltaNorEndPointCore.Repositories;

    /// <summary>The endpoint's own settings, each read by key from the endpoint data file.</summary>
    public class EndPointRuntimeSettings
    {
        private readonly IGeneratedSettingsRepository _repository;

        public EndPointRuntimeSettings(IGeneratedSettingsRepository repository)
        {
            _repository = repository;
        }

        public string EndPointIdentifier => _repository.GetValue("EndPointId");
        public string EndPointCertificate => _repository.GetValue("EndPointPrivateCertificate");
        public string EndPointKey => _repository.GetValue("EndPointKey");
        public string MessagingEndPointHost => _repository.GetValue("MessagingEndPointHost");
        public string MessagingEndPointPort => _repository.GetValue("MessagingEndPointPort");
        public string MessagingEndPointUserName => _repository.GetValue("MessagingEndPointUserName");
        public string MessagingEndPointUserPassword => _repository.GetValue("MessagingEndPointUserPassword");
    }
}

namespace GaltaNorRuntime.InfrastructureServices.Settings
{
    public class SharedSettings
    {
        /// <summary>The address on which the endpoint listens for run-task requests.</summary>
        public string GetInvokeRunTaskPath(string endPointIdentifier)
        {
            return "endpoint." + endPointIdentifier + ".invoke_run_task";
        }
    }
}

namespace GaltaNorRuntime.Domain
{
    /// <summary>Process-wide hooks; ExitForRestart is set by the engine and called by whoever asks for a restart.</summary>
    public class RuntimeState
    {
        public Action ExitForRestart { get; set; }
    }
}

namespace GaltaNorRuntime.Properties
{
    public static class Resources
    {
        private static string _untrustedInvokerPrivateKey;

        /// <summary>No key ships with the stand-in: one is made the first time it is read.</summary>
        public static string UntrustedInvokerPrivateKey
        {
            get
            {
                if (_untrustedInvokerPrivateKey == null)
                    using (var rsa = new RSACryptoServiceProvider(2048))
                        _untrustedInvokerPrivateKey = rsa.ToXmlString(true);
                return _untrustedInvokerPrivateKey;
            }
        }
    }
}

// Stand-in for the maker's framework (GaltaNor): types that the endpoint only registers and never
// resolves (messaging, trust store, certificates, step templates), as bare types.
using System.Security.Cryptography.X509Certificates;

namespace GaltaNorMessaging.InfrastructureServices
{
    public class MessagingConnectionInfo { }
}

namespace GaltaNorMessaging.InfrastructureServices.Messaging
{
    public class MessagingTransportService { }
}

namespace GaltaNorMessaging.InfrastructureServices.Security
{
    public class EncryptDescryptService { }

    public static class TrustedCertificates
    {
        /// <summary>The stand-in trusts no messaging certificate.</summary>
        public static readonly X509Certificate2Collection Certificates = new X509Certificate2Collection();
    }
}

namespace GaltaNorRuntime.InfrastructureServices.MessageServices
{
    public class RemoteHubMessageService { }

    public class TaskRunMessageService { }
}

namespace GaltaNorEndPointCore.Domain.Messeging
{
    public class MessageRouter { }
}

namespace GaltaNorEndPointCore.Domain.Services
{
    public class CertificateGenerationService { }
}

namespace GaltaNorRuntime.Domain.TaskRuntime
{
    public class TaskCallbacksFactory { }
}

namespace GaltaNorEndPointTrustedStore.Repositories
{
    public class AssemblyStoreTrustedAuthorsRepository { }

    public class FileSystemTrustedAuthorsRepository { }
}

namespace GaltaNorRuntime.Repositories.SigningConfig
{
    public class CustomTrustedAuthor
    {
        public string Certificate { get; set; }
    }
}

namespace GaltaNorEndPointCore.Domain.BusinessTasks.PersistenceModel.TaskParameters
{
    public class StepsParametersTemplate { }

    public class StepParametersTemplate { }

    public class StepInputVariableTemplate { }
}

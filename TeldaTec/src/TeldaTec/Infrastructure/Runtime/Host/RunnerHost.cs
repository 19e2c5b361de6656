/*
 * Publishes a StandaloneRunner as a WCF service on a named pipe whose base address is derived from
 * the working directory; GetHost returns the opened host so its owner can close it.
 */
using System;
using System.IO;
using System.ServiceModel;
using TeldaTec.ApplicationServices;

namespace TeldaTec.Infrastructure.Runtime.Host
{
    internal class RunnerHost
    {
        readonly string pipeAddress = "net.pipe://localhost/";

        private ServiceHost host;

        public void StartHost(StandaloneRunner runner)
        {
            var md5Hashed = MD5HashCreator.CalculateHash(Directory.GetCurrentDirectory()); 
            // Hashing the current directory gives copies started from different folders different
            // pipe addresses.
            host = new ServiceHost(runner, new Uri(pipeAddress + md5Hashed + "/"));
            host.AddServiceEndpoint(typeof(IStandaloneRunnerService), new NetNamedPipeBinding(), "ZalraVoHost");
            host.Open();
        }

        public ServiceHost GetHost()
        {
            return host;
        }
    }
}

/*
 * Combines boot, generated endpoint and shared settings into the values the runtime reads: a temp
 * folder, the endpoint identifier as master client id, an RSA key and the run-task listen address
 * derived from that identifier.
 */
using System;
using System.Xml.Serialization;
using GaltaNorEndPointCore.Domain;
using GaltaNorRuntime.InfrastructureServices.Settings;

namespace TeldaTec.InfrastructureServices.Settings
{
    // Holds all settings for runtime
    class RuntimeSettings 
    {
        private BootSettings _bootSettings;
        private EndPointRuntimeSettings _generatedSettings;
        private SharedSettings _sharedSettings;

        public RuntimeSettings(BootSettings bootSettings,EndPointRuntimeSettings generatedSettings, SharedSettings sharedSettings)
        {
            _bootSettings = bootSettings;
            _generatedSettings = generatedSettings;
            _sharedSettings = sharedSettings;
        }

        /// <summary>
        /// Relative to the working directory, so under the service runner it resolves inside the
        /// executable's folder.
        /// </summary>
        public string TempPath { get {return System.IO.Path.Combine(Environment.CurrentDirectory, "temp");} }
        public string MasterClientId { get { return _generatedSettings.EndPointIdentifier; } }

        public System.Security.Cryptography.RSA TrustedSelfKey
        {
            get
            {
                // Each read builds a new RSA provider from the key stored in resources; the caller
                // owns the returned object.
                var trustedkey = new System.Security.Cryptography.RSACryptoServiceProvider();
                trustedkey.FromXmlString(GaltaNorRuntime.Properties.Resources.UntrustedInvokerPrivateKey);
                return trustedkey;
            }
        }

        public string RunTaskListenAddress
        {
            // Depends on the generated endpoint identifier, so it changes when that identifier
            // does.
            get { return _sharedSettings.GetInvokeRunTaskPath(_generatedSettings.EndPointIdentifier); }
            
        }


       

       
    }
}

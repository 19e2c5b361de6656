/*
 * Stores all environment configs as one serialized XML list in the file "environments.xml" through
 * IPersistedConfigStorage. Each operation reads and deserializes the whole file. Save and Remove
 * write the whole list back, and an empty or whitespace-only file counts as no configs.
 * EnvironmentConfigTransformer maps between the stored DTOs and the domain settings.
 */
using GaltaNorRuntime.InfrastructureServices;
using System.Collections.Generic;
using System.Linq;
using TeldaTec.Repositories.Files;
using GaltaNorEndPointCore.Domain.Repositories.Environments;
using GaltaNorEndPointCore.Domain.BusinessTasks.Settings;
using GaltaNorEndPointCore.Infrastructure.Storage;
using System;


namespace TeldaTec.Repositories.EnvironmentConfig
{
    class EnvironmentConfigTransformer
    {
        private OnPremisesEnvironmentSettings.Factory _domainConfigFactory;
        private Func<EnvironmentConfigDTO> _dtoConfigFactory;
        public EnvironmentConfigTransformer(OnPremisesEnvironmentSettings.Factory domainConfigFactory, Func<EnvironmentConfigDTO> dtoConfigFactory)
        {
            _domainConfigFactory = domainConfigFactory;
            _dtoConfigFactory = dtoConfigFactory;
        }

        public OnPremisesEnvironmentSettings ConvertToDomainConfig(EnvironmentConfigDTO configDTO)
        {
            // Handler feeds the domain's environment type and RuntimeSettingsXml its settings, the
            // reverse of ConvertToDTOConfig.
            return _domainConfigFactory(configDTO.Id, configDTO.DisplayName, configDTO.Handler, configDTO.RuntimeSettingsXml, configDTO.Description);
        }

        public EnvironmentConfigDTO ConvertToDTOConfig(OnPremisesEnvironmentSettings config)
        {
            var dtoConfig = _dtoConfigFactory();
            dtoConfig.RuntimeSettingsXml = config.Settings;
            dtoConfig.Id = config.SettingsId;
            dtoConfig.DisplayName = config.DisplayName;
            dtoConfig.Description = config.Description;
            dtoConfig.Handler = config.EnvironmentType;

            return dtoConfig;
        }
    }

    class XmlEnvironmentSettingsRepository : IEnvironmentConfigRepository
    {
        const string CONFIG_FILE = @"environments.xml";

        private EnvironmentConfigTransformer _configTransformer;
        private IPersistedConfigStorage _configStorage;
        private XmlSerializerService _xmlSerializer;

        public XmlEnvironmentSettingsRepository(IPersistedConfigStorage configStorage, XmlSerializerService xmlSerializer, EnvironmentConfigTransformer transformer)
        {
            _configStorage = configStorage;
            _configTransformer = transformer;
            _xmlSerializer = xmlSerializer;
        }
        

        /// <summary>
        /// Lazy iterator: the file is read only when enumeration starts, and each new enumeration
        /// reads it again.
        /// </summary>
        public virtual IEnumerable<OnPremisesEnvironmentSettings> All()
        {
            foreach (var config in GetAllConfigs())
            {
                var domainConfig = _configTransformer.ConvertToDomainConfig(config);
                yield return domainConfig;
            }
        }


        public void Save(OnPremisesEnvironmentSettings data)
        {
            var configDTO = _configTransformer.ConvertToDTOConfig(data);
            // Replaces any entry with the same Id. The DTO does not override equality, so Union
            // simply appends it: saving an edited config moves it to the end of the list.
            var configs = GetAllConfigs().Where(p => p.Id != configDTO.Id).Union(new[] { configDTO }).ToList();

            SetAllConfigs(configs);
        }

        public void Remove(string configId)
        {
            // Removing an Id that is not present rewrites the file with the same list.
            var configs = GetAllConfigs().Where(c => c.Id != configId).ToList();
            SetAllConfigs(configs);
        }

        public OnPremisesEnvironmentSettings Find(string configId)
        {
            // Ids are compared with ordinal string equality, and the first match wins if
            // duplicates exist.
            var config = GetAllConfigs().Where(c => c.Id == configId).FirstOrDefault();
            if (config == null)
                return null;

            return _configTransformer.ConvertToDomainConfig(config);
        }

        private List<EnvironmentConfigDTO> GetAllConfigs()
        {
            var configs = new List<EnvironmentConfigDTO>();
            var xmlConfigs = _configStorage.ReadAll(CONFIG_FILE);

            if (string.IsNullOrWhiteSpace(xmlConfigs))
                return configs;

            configs.Sort((a, b) => a.DisplayName.CompareTo(b.DisplayName));


            // The returned list keeps the order in which the entries appear in the file.
            configs = (List<EnvironmentConfigDTO>)_xmlSerializer.Deserialize(xmlConfigs, configs.GetType());

            return configs;
        }

        private void SetAllConfigs(List<EnvironmentConfigDTO> configs)
        {
            var xmlConfigs = _xmlSerializer.Serialize(configs);
            _configStorage.WriteAll(CONFIG_FILE, xmlConfigs);
        }
    }
}

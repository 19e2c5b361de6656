// Stand-in for the maker's framework (GaltaNor): on-premises environment settings and their repository.
using System.Collections.Generic;

namespace GaltaNorEndPointCore.Domain.BusinessTasks.Settings
{
    /// <summary>One on-premises environment that task templates run in, named by SettingsId.</summary>
    public class OnPremisesEnvironmentSettings
    {
        public delegate OnPremisesEnvironmentSettings Factory(string settingsId, string displayName, string environmentType, string settings, string description);

        public OnPremisesEnvironmentSettings(string settingsId, string displayName, string environmentType, string settings, string description)
        {
            SettingsId = settingsId;
            DisplayName = displayName;
            EnvironmentType = environmentType;
            Settings = settings;
            Description = description;
        }

        public string SettingsId { get; }
        public string DisplayName { get; }
        public string EnvironmentType { get; }
        public string Settings { get; }
        public string Description { get; }
    }
}

namespace GaltaNorEndPointCore.Domain.Repositories.Environments
{
    using GaltaNorEndPointCore.Domain.BusinessTasks.Settings;

    public interface IEnvironmentConfigRepository
    {
        IEnumerable<OnPremisesEnvironmentSettings> All();
        OnPremisesEnvironmentSettings Find(string configId);
        void Save(OnPremisesEnvironmentSettings data);
        void Remove(string configId);
    }
}

namespace GaltaNorRuntime.InfrastructureServices
{
    /// <summary>Live environment instances of the endpoint; the task service takes one.</summary>
    public interface IEnvironmentInstanceService
    {
    }

    public class EnvironmentInstanceService : IEnvironmentInstanceService
    {
    }
}

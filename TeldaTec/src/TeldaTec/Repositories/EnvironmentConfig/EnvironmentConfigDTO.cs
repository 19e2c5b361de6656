/*
 * Plain record of one environment config, in the shape that is serialized to XML and mapped to and
 * from OnPremisesEnvironmentSettings.
 */
namespace TeldaTec.Repositories.EnvironmentConfig
{
    public class EnvironmentConfigDTO
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public string Handler { get; set; }

        public string RuntimeSettingsXml { get; set; }
    }
}

using System.Xml.Linq;
using GaltaNorEndPointCore.Infrastructure.Storage;
using GaltaNorEndPointCore.Repositories;
using JalriTra;

namespace TeldaTec.Repositories.GeneratedSettings
{
    /// <summary>
    /// Values of the endpoint data file by key, decoded as JalriTra's EndPointDataFile decodes them.
    /// A missing file or key gives null.
    /// </summary>
    class GeneratedSettingsRepository : IGeneratedSettingsRepository
    {
        private readonly IPersistedLocalAppDataStorage _storage;
        private readonly string _fileName;

        public GeneratedSettingsRepository(IPersistedLocalAppDataStorage storage, string fileName)
        {
            _storage = storage;
            _fileName = fileName;
        }

        public string GetValue(string key)
        {
            var content = _storage.ReadAll(_fileName);
            return content == null ? null : EndPointDataFile.ExtractValueFromKey(key, XDocument.Parse(content));
        }
    }
}

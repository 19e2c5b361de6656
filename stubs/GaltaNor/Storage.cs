// Stand-in for the maker's framework (GaltaNor): file storage and XML serialization.
using System;
using System.IO;
using System.Xml.Serialization;

namespace GaltaNorEndPointCore.Infrastructure.Storage
{
    public interface IPersistedConfigStorage
    {
        string ReadAll(string fileName);
        void WriteAll(string fileName, string content);
    }

    public interface IPersistedLocalAppDataStorage
    {
        string ReadAll(string fileName);
    }

    /// <summary>Files under rootPath; a missing file reads as null.</summary>
    public class FileSystemPersistedStorage : IPersistedConfigStorage, IPersistedLocalAppDataStorage
    {
        private readonly string _rootPath;

        public FileSystemPersistedStorage(string rootPath)
        {
            _rootPath = rootPath;
        }

        public string ReadAll(string fileName)
        {
            var path = Path.Combine(_rootPath, fileName);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public void WriteAll(string fileName, string content)
        {
            Directory.CreateDirectory(_rootPath);
            File.WriteAllText(Path.Combine(_rootPath, fileName), content);
        }
    }
}

namespace GaltaNorRuntime.InfrastructureServices
{
    public class XmlSerializerService
    {
        public string Serialize(object data)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(data.GetType()).Serialize(writer, data);
                return writer.ToString();
            }
        }

        public object Deserialize(string xml, Type type)
        {
            using (var reader = new StringReader(xml))
                return new XmlSerializer(type).Deserialize(reader);
        }
    }
}

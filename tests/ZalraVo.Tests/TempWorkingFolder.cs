using System;
using System.IO;
using Xunit;

// Tests switch the process's working folder, so none of them may run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalraVo.Tests
{
    /// <summary>A fresh temporary working folder with a config/ folder, left again on Dispose.</summary>
    sealed class TempWorkingFolder : IDisposable
    {
        private readonly string _previous = Environment.CurrentDirectory;

        public TempWorkingFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zalravo-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(System.IO.Path.Combine(Path, "config"));
            Environment.CurrentDirectory = Path;
        }

        public string Path { get; }

        public void WriteConfig(string fileName, string content)
        {
            File.WriteAllText(System.IO.Path.Combine(Path, "config", fileName), content);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _previous;
            Directory.Delete(Path, true);
        }
    }
}

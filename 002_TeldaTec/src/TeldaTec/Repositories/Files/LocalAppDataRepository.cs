using System.IO;
using System.Text;


namespace TeldaTec.Repositories.Files
{
    class LocalAppDataRepository
    {

        public void WriteFile(string fileName, string content)
        {
            // Files are written and read as UTF-16. Both sides must agree on the encoding.
            File.WriteAllText(TargetPath(fileName), content, Encoding.GetEncoding("UTF-16"));
        }

        public string ReadFile(string fileName)
        {
            return File.ReadAllText(TargetPath(fileName), Encoding.GetEncoding("UTF-16"));
        }

        private string TargetPath(string fileName)
        {

            // Combining with an empty string leaves fileName unchanged, so the path resolves
            // against the current directory.
            return Path.Combine("", fileName);
        }
    }
}

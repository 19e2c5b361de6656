/*
 * Reads and writes whole text files in the current user's local application data folder, using
 * UTF-16 for both directions so that what is written reads back the same.
 */
using System;
using System.IO;
using System.Text;


namespace TeldaTec.Repositories.Files
{
    class LocalAppDataRepository
    {

        public void WriteFile(string fileName, string content)
        {
            File.WriteAllText(TargetPath(fileName), content, Encoding.GetEncoding("UTF-16"));
        }

        public string ReadFile(string fileName)
        {
            return File.ReadAllText(TargetPath(fileName), Encoding.GetEncoding("UTF-16"));
        }

        private string TargetPath(string fileName)
        {

            // If fileName is already an absolute path, Path.Combine returns it unchanged and the
            // folder is ignored.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fileName);
        }
    }
}

/*
 * Contract for reading a file's whole text with a given encoding.
 */
using System.Text;

namespace JalriTra
{
	public interface IFileSystem
	{
		string ReadAllText(string path, Encoding encoding);
	}
}

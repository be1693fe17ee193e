// Missing from the first commit: the base of every storage's properties provider (local disk, Amazon, Azure, FTP, Google),
// written from what they call on it: the type title of a node shown above its properties.
using System.IO;

namespace JalvaDor.Windows.Contracts.Files.Properties
{
    public abstract class FileSystemPropertiesServiceProviderBase
    {
        /// <summary>"File folder" for a folder, else "&lt;EXTENSION&gt; File" ("File" without one), as Windows Explorer names types.</summary>
        protected string GetTypeTitle(string path)
        {
            if (Directory.Exists(path))
            {
                return "File folder";
            }
            string extension = Path.GetExtension(path).TrimStart('.');
            return extension.Length == 0 ? "File" : extension.ToUpperInvariant() + " File";
        }
    }
}

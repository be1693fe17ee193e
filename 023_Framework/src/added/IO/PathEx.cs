// Missing from the first commit: written from its callers (the storage providers' file images).
namespace JalvaDor.Framework.IO
{
    /// <summary>Path helpers that accept any storage's paths (no check for characters the local disk forbids).</summary>
    public static class PathEx
    {
        /// <summary>Gets the extension of the path's last segment, with its dot, or an empty string.</summary>
        public static string GetExtensionNoChecks(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            var dot = path.LastIndexOf('.');
            if (dot == -1 || dot < path.LastIndexOfAny(new[] { '/', '\\' }))
                return string.Empty;

            return path.Substring(dot);
        }
    }
}

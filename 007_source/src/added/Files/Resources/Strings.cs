// Missing from the first commit: the text of JalvaDor.Contracts the CORS property editors (006) show as their value.
namespace JalvaDor.Contracts.Files.Resources
{
    public static class Strings
    {
        public const string CorsFileSystemPropertyName = "CORS rules";
    }
}

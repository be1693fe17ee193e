// Added: JalvaDor.Core.Windows' exception texts (its .resx is not in the first commit), inferred from the call sites.
namespace JalvaDor.Core.Windows.Resources
{
    internal static class ExceptionStrings
    {
        public const string ModificationOfReservedSettingIsNotAllowed = "Modification of the reserved setting '{0}' is not allowed.";
        public const string FailedToSetPosition = "Failed to set the stream position: the stream does not support seeking and cannot be reopened.";
    }
}

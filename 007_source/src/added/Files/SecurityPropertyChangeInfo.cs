// Missing from the first commit: the kinds of property change (FilePropertyChangeInfo.ChangeType) that the Google
// saving provider (013 FilePropertySavingProvider) reads under these names, each inferred from what it does there:
// the content type (the same kind other panels send, FilePropertyChangeTypes.ContentType), the ACL of a node, and
// the default object ACL of a bucket (both with a GoogleAcl as the new value).
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;

namespace JalvaDor.Contracts.Files.FileSystem.Security
{
    public static class SecurityPropertyChangeInfo
    {
        public const string SECURITY_CHANGE_NAME = FilePropertyChangeTypes.ContentType;
        public const string SECURITY_CHANGE_RECURSIVE_ACL_ADD = "Acl";
        public const string SECURITY_CHANGE_RECURSIVE_ACL_REPLACE = "DefaultObjectAcl";
    }
}

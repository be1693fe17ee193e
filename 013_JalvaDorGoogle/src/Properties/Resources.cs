// The messages of JalvaDor.Google (its Resources.resx was lost with the first commit): each text inferred from the
// place that shows it.
namespace JalvaDor.Google.Properties
{
    internal static class Resources
    {
        internal static string ConnectionStringFormatIsInvalid => "The connection string format is invalid.";
        internal static string ConnectionStringFormatIsInvalidKeyRepeatedFormat => "The connection string format is invalid: the key '{0}' is repeated.";
        internal static string WebSiteAppServiceName => "Cloud Storage";
        internal static string GoogleAclScopeIdCannotBeNull => "The ID of the grantee cannot be empty.";
        internal static string InvalidDomainScopeId => "The domain name is not valid.";
        internal static string GoogleOAuth_ProcessUserAuthorization_CannotReetrieveCode => "The authorization code could not be retrieved from the sign-in page.";
        internal static string GoogleOAuth_CheckDialogError_PermissionIsNotGranted => "The permission to access Google Cloud Storage was not granted.";
        internal static string GoogleOAuth_CheckDialogError_RequestIsInvalid => "The sign-in request is not valid.";
        internal static string InvalidUserScopeId => "A user or group ID has 64 hexadecimal digits.";
    }
}

// Missing from the first commit: the texts of the public link window (App.PublicLinks.PublicLinkWindow), each inferred
// from its call site, and the keys under which the Google properties provider (PropertyLoader) annotates the properties
// it loads and the public link window reads them back to reload them after it changed the ACL.
namespace JalvaDor.Google.UI.Windows
{
    internal static class Constants
    {
        public const string UiTextFile = "file";
        public const string UiTextBucket = "bucket";
        public const string UiTextDirectory = "folder";
        public const string RetrievingPublicUrl = "Retrieving public link...";
        public const string CloudNodeMustBeFileInContextOfRetrievingPublicUrl = "A public link can be retrieved only for a file";
    }

    internal static class PropertiesEditorServiceAnnotationProperties
    {
        /// <summary>The project of the nodes whose properties are shown (IProject).</summary>
        public const string PropertiesUserInterfaceProjectName = "PropertiesUserInterface.Project";

        /// <summary>The IDs of the nodes whose properties are shown (string[]).</summary>
        public const string PropertiesUserInterfacePropertiesSourceNames = "PropertiesUserInterface.PropertiesSourceNames";

        /// <summary>The source ID the properties were loaded for (string).</summary>
        public const string PropertiesUserInterfaceProfileName = "PropertiesUserInterface.ProfileName";
    }
}

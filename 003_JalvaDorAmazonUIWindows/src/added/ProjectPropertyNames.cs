// Missing from the first commit: the project property that marks a connection still being created
// (CloudConnectionUIProvider sets it on the project it creates before the dialog is confirmed).
namespace JalvaDor.UI.Windows.Presentation.Projects
{
    internal static class ProjectPropertyNames
    {
        public const string TemporaryProject = "JalvaDor.TemporaryProject";
    }

    internal static class ProjectPropertyValues
    {
        public const string TemporaryProjectBoolean = "true";
    }
}

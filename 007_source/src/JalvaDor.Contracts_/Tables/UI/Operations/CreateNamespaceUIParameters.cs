using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Tables.UI.Operations
{
    /// <summary>
    /// Dialog parameters for the ShowCreateNamespaceUI method.
    /// </summary>
    public class CreateNamespaceUIParameters
    {
        /// <summary>
        /// Gets or sets the project for which a namespace should be created.
        /// </summary>
        public IProject Project { get; set; }

        /// <summary>
        /// Gets or sets the new namespace name.
        /// </summary>
        public string NewNamespaceName { get; set; }
    }
}

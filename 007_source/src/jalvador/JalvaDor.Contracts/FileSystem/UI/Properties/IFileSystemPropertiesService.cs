using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.FileSystem.UI.Properties
{
    /// <summary>
    /// The file system properties service interface.
    /// </summary>
    public interface IFileSystemPropertiesService
    {
        /// <summary>
        /// Loads the properties for a set of nodes on a project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="fileSystemNodeIDs">The file system node ids.</param>
        /// <param name="sourceID">The source id to associate with properties being loaded.</param>
        void EditProperties(IProject project, string[] fileSystemNodeIDs, string sourceID = null);

        /// <summary>
        /// Clears the properties. 
        /// </summary>
        /// <param name="sourceID">The optional source id; if specified, the method clears all properties that are loaded through the service and associated with the id.</param>
        /// <param name="delay">Indicates if the service should wait a little before clearing the properties (e.g. waiting for focus to move away from the properties panel).</param>
        /// <param name="millisecondsDelay">The milliseconds that the service should wait before clearing properties if delay is specified.</param>
        void Clear(string sourceID = null, bool delay = false, int millisecondsDelay = 500);
    }
}

using System;
using JalvaDor.Contracts.Projects;
using Microsoft.WindowsAzure.Storage.Blob;

namespace JalvaDor.Azure.Contracts
{
    /// <summary>
    /// Defines project extensions for the sake of using Azure-related project properties.
    /// </summary>
    public static class IProjectExtensions
    {
        /// <summary>
        /// Gets the new container access type of a project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The new container access type.</returns>
        public static BlobContainerPublicAccessType? GetNewContainerAccessType(this IProject project)
        {
            string accessType = project.GetProperty("NewContainerAccessType");
            switch (accessType)
            {
                case "Public":
                    return BlobContainerPublicAccessType.Container;
                case "PublicBlobOnly":
                    return BlobContainerPublicAccessType.Blob;
                case "Private":
                    return BlobContainerPublicAccessType.Off;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets the new container access type of a project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="accessType">The new container access type.</param>
        public static void SetNewContainerAccessType(this IProject project, BlobContainerPublicAccessType accessType)
        {
            string accessTypeString = "Private";
            switch (accessType)
            {
                case BlobContainerPublicAccessType.Container:
                    accessTypeString = "Public";
                    break;
                case BlobContainerPublicAccessType.Blob:
                    accessTypeString = "PublicBlobOnly";
                    break;
            }
            project.SetProperty("NewContainerAccessType", accessTypeString);
        }

        /// <summary>
        /// Gets the cdn endpoint of a project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The cdn endpoint.</returns>
        public static string GetCdnEndpoint(this IProject project)
        {
            string cdnEndpoint = project.GetProperty("CdnEndpoint");
            if (string.IsNullOrEmpty(cdnEndpoint))
            {
                cdnEndpoint = null;
            }
            return cdnEndpoint;
        }

        /// <summary>
        /// Sets the cdn endpoint of a project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="cdnEndpoint">The cdn endpoint.</param>
        public static void SetCdnEndpoint(this IProject project, string cdnEndpoint)
        {
            if (string.IsNullOrEmpty(cdnEndpoint))
            {
                cdnEndpoint = null;
            }
            project.SetProperty("CdnEndpoint", cdnEndpoint);
        }

        /// <summary>
        /// Gets a value indicating whether the connection of a project is a custom blob storage endpoint.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The value.</returns>
        public static bool? GetIsBlobStorage(this IProject project)
        {
            string isCustomBlobEndpoint = project.GetProperty("IsBlobStorage");
            if (isCustomBlobEndpoint == null)
            {
                return null;
            }
            return isCustomBlobEndpoint.ToLower() == "true";
        }

        /// <summary>
        /// Sets a value indicating whether the connection of a project is a custom blob storage endpoint.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="isBlobStorage">The value.</param>
        public static void SetIsBlobStorage(this IProject project, bool? isBlobStorage)
        {
            project.SetProperty("IsBlobStorage", isBlobStorage.HasValue ? isBlobStorage.Value.ToString() : null);
        }
    }
}

// Missing from the first commit: the code-behind of the versions window that AmazonFileVersioningUIService opens
// (View versions): it lists the object's versions from the provider (GetFileVersions).
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.Versioning.UI;

namespace DirectoryCreation
{
    internal sealed partial class FileVersionsView : Window
    {
        [Import]
        private IAmazonFileSystemService _fileSystemService = null;

        public FileVersionsView()
        {
            InitializeComponent();
        }

        public async void SetConfiguration(AmazonFileVersioningUIConfiguration configuration)
        {
            var provider = _fileSystemService.GetProvider(configuration.Project);
            try
            {
                var versions = await Task.Run(() => provider.GetFileVersions(configuration.FileSystemNodeID).Select(node =>
                {
                    var name = provider.GetObjectName(node.ID);
                    return new
                    {
                        name.VersionID,
                        LastModified = node.LastModificationTimeUtc?.ToLocalTime(),
                        node.Size,
                        node.StorageClass,
                        State = name.IsDeleteMarker ? "Deleted" : name.IsLatestVersion ? "Latest" : string.Empty
                    };
                }).ToList());

                PathTextBlock.Text = provider.GetNodeByID(configuration.FileSystemNodeID, JalvaDor.Contracts.Files.FileSystem.Provider.FileSystemNodeProperties.Path).Path;
                VersionsListView.ItemsSource = versions;
            }
            catch (Exception ex)
            {
                PathTextBlock.Text = ex.Message;
            }
        }
    }
}

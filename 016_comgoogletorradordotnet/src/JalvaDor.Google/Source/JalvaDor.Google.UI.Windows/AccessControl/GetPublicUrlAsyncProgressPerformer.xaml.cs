/*
 * Finds and displays the public link of a Google cloud file system node, and can make the node
 * publicly readable first. Setting a retrieval configuration starts the flow: Initialize looks up
 * the node's provider, then either fetches the link at once when signed URLs are offered or checks
 * the node's ACL on a background thread. A publicly readable node goes straight to link retrieval;
 * otherwise a publish panel is shown and the fetched ACL waits in makePublicButton's Tag until the
 * user confirms. Link retrieval runs on its own background thread, writes any new ACL, refreshes
 * an open properties editor for the node, and sends the URL back to the UI through the Dispatcher.
 * Any failure is reported in a message box and closes the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using JalvaDor.Contracts;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell;
using JalvaDor.Framework.Threading;

using JalvaDor.Google.Contracts;
using JalvaDor.Google.Contracts.AccessControl;
using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Google.Contracts.PublicLink;
using JalvaDor.Google.UI.Windows;

using JalvaDor.Contracts.Shell.MessageBox;

namespace JalvaDor.Google.UI.Windows
{
    /// <summary>
    /// Values carry no explicit numbers, so they run from Read = 0 to None = 4 in declaration
    /// order.
    /// </summary>
    internal enum GoogleAclPermissionModel
    {
        Read,
        Write,
        FullControl,
        Owner,
        None,
    }
}

namespace App.PublicLinks
{
    /// <summary>
    /// Retrieves and shows the public link of a file system node.
    /// </summary>
    internal sealed partial class PublicLinkWindow : Window
    {
        /// <summary>
        /// Used by HandleError; like the other Import fields it stays null until MEF composes this
        /// window, which must happen before SetRetrievalConfiguration.
        /// </summary>
        [Import]
        private IMessageBoxService MessageBoxService;

        /// <summary>
        /// Lazy imports resolve on first use: the property editor and properties service only in
        /// SetAcl after an ACL is written, the shell service only when Open is clicked.
        /// </summary>
        [Import]
        private Lazy<IPropertyEditorService> PropertiesEditor;

        [Import]
        private Lazy<IFileSystemPropertiesService> FileSystemProperties;

        [Import]
        private IGoogleAclService AclService;

        /// <summary>
        /// Foreground saved by RetrieveLink before the text box is dimmed to gray, and put back
        /// once the URL arrives.
        /// </summary>
        private Brush previousPublicLinkTextBoxForeground;
        /// <summary>
        /// Becomes true in SetAcl once a URL is shown; SetRetrievingStateUI copies it into the
        /// enabled state of Copy and Open, so both stay disabled until then.
        /// </summary>
        private volatile bool interaction = false;

        /// <summary>
        /// Provider for the configured project, set in Initialize; the ID checks and node lookups
        /// on the worker threads rely on it being set first.
        /// </summary>
        private IGoogleFileSystemProvider provider;

        private GooglePublicLinkRetrievalConfiguration configuration;

        [Import]
        private IGoogleFileSystemService GoogleFileSystem;
        
        [Import]
        private IGooglePublicLinkService PublicLinkService;

        [Import]
        private Lazy<IShellService> ShellService;

        public GooglePublicLinkRetrievalConfiguration GetRetrievalConfiguration()
        {
            return
                configuration;
        }

        public void SetRetrievalConfiguration(GooglePublicLinkRetrievalConfiguration value)
        {
            // Assigning the same configuration again returns early, so no second retrieval or
            // worker thread is started.
            if (configuration == value)
            {
                return;
            }

            configuration = value;
            
            // Initialize changes controls and starts worker threads, so this must run on the UI
            // thread after the constructor has built the controls.
            Initialize();
        }

        public PublicLinkWindow()
        {
            this.InitializeComponent();

            // Loaded is hooked here so focus moves into the window once it is shown.
            this.Loaded += this.OnLoaded;
        }

        #region Processing

        /// <summary>
        /// Runs on RetrieveLink's worker thread: writes the ACL if one is given, then fetches the
        /// URL and shows it on the UI thread. A null ACL skips the write and the properties refresh
        /// and only fetches the link.
        /// </summary>
        private void SetAcl(GoogleAcl acl)
        {
            try
            {
                if (acl != null)
                {
                    // AsyncBridge.RunSync blocks this worker thread until the async call finishes,
                    // which leaves the UI thread free.
                    AsyncBridge.RunSync(() => this.AclService.SetAclAsync(
                        this.GetRetrievalConfiguration().Project,
                        this.GetRetrievalConfiguration().FileSystemNodeID,
                        acl,
                        false));

                    IProject project = null;
                    string[] propertySourceNames = null;
                    string activeProfileName = null;
                    Annotations annotations = this.PropertiesEditor.Value.Annotations;

                    // With no annotations propertySourceNames stays null, so the refresh below is
                    // skipped.
                    if (annotations != null)
                    {
                        project = annotations.GetValueOrDefault<IProject>(
                            PropertiesEditorServiceAnnotationProperties.PropertiesUserInterfaceProjectName);

                        propertySourceNames = annotations.GetValueOrDefault<string[]>(
                            PropertiesEditorServiceAnnotationProperties.PropertiesUserInterfacePropertiesSourceNames);

                        activeProfileName = annotations.GetValueOrDefault<string>(
                            PropertiesEditorServiceAnnotationProperties.PropertiesUserInterfaceProfileName);
                    }

                    // The editor is re-opened only when it shows the same project and one of its
                    // sources equals this node's ID; for example sources {"a", nodeId} match,
                    // while {"a"} do not.
                    if (project == this.GetRetrievalConfiguration().Project &&
                        propertySourceNames != null &&
                        propertySourceNames.Any(this.MatchesNodeId))
                    {
                        this.FileSystemProperties.Value.EditProperties(project, this.provider.ServiceName, propertySourceNames, activeProfileName);
                    }
                }

                var url=
                    AsyncBridge.RunSync(() => this.PublicLinkService.GetPublicLinkAsync(
                            this.GetRetrievalConfiguration()));

                // Dispatcher.Invoke is synchronous: this worker waits until the controls are
                // updated on the UI thread.
                this.Dispatcher.Invoke(
                    delegate
                    {
                        this.linkTextBox.Visibility = Visibility.Visible;
                        this.linkPanel.Visibility = Visibility.Visible;
                        this.primaryText.Visibility = Visibility.Collapsed;
                        this.loadingPanel.Visibility = Visibility.Collapsed;
                        this.linkTextBox.Foreground =
                            this.previousPublicLinkTextBoxForeground;
                        this.linkTextBox.Text = url;

                        // Set before SetRetrievingStateUI so that call enables Copy and Open
                        // instead of disabling them.
                        this.interaction = true;

                        this.SetRetrievingStateUI();
                    });
            }
            catch (Exception ex)
            {
                this.HandleError(ex);
            }
        }

        /// <summary>
        /// Worker-thread path taken when signed URLs are not offered: reads the node's ACL and
        /// either goes on to fetch the link or asks the user to publish.
        /// </summary>
        private void RetrieveImplementation()
        {
            try
            {
                var acl =
                    AsyncBridge.RunSync(() => this.AclService.GetAclAsync(
                        this.GetRetrievalConfiguration().Project,
                        this.GetRetrievalConfiguration().FileSystemNodeID,
                        false));

                // A publicly readable node needs no ACL change, so ShowLink starts retrieval with
                // a null ACL.
                if (AclService.IsPubliclyReadable(acl))
                {
                    this.Dispatcher.Invoke(
                        new Action(this.ShowLink));
                }
                else
                {
                    var nodeTypeText = Constants.UiTextFile;

                    if (this.provider.IsBucketID(this.GetRetrievalConfiguration().FileSystemNodeID))
                    {
                        nodeTypeText =
                            Constants.UiTextBucket;
                    }
                    else if (this.provider.IsDirectoryID(this.GetRetrievalConfiguration().FileSystemNodeID))
                    {
                        nodeTypeText =
                            Constants.UiTextDirectory;
                    }

                    var node =
                        this.provider.GetNodeByID(
                            this.GetRetrievalConfiguration().FileSystemNodeID,
                            FileSystemNodeProperties.None);

                    this.Dispatcher.Invoke(delegate
                    {
                        this.linkTextBox.Visibility = Visibility.Collapsed;
                        this.linkPanel.Visibility = Visibility.Collapsed;
                        this.secondaryText.Visibility = Visibility.Visible;
                        this.loadingPanel.Visibility = Visibility.Collapsed;
                        this.publishPanel.Visibility = Visibility.Visible;

                        // The ACL is made publicly readable only once the user confirms.
                        this.makePublicButton.Tag = acl;
                    });
                }
            }
            catch (Exception ex)
            {
                this.HandleError(ex);
            }
        }

        /// <summary>
        /// Called from worker-thread catch blocks; moves to the UI thread, shows "TypeName:
        /// message" (an InvalidOperationException with message "x" gives
        /// "InvalidOperationException: x") and closes the window, ending the flow.
        /// </summary>
        private void HandleError(Exception ex)
        {
            this.Dispatcher.Invoke(delegate
            {
                MessageBoxService.Show(string.Format("{0}: {1}", ex.GetType().Name, ex.Message));
                Close();
            });
        }        

        #endregion

        #region Data/Event Binding and Processing

        private void Initialize()
        {
            // The provider is fetched first because both paths below use it on worker threads.
            this.provider =
                this.GoogleFileSystem.GetProvider(
                    this.GetRetrievalConfiguration().Project);

            // When the service lists SignedUrl among the modes for this configuration, the ACL
            // check is skipped and the link is fetched directly with no ACL change.
            if (this.PublicLinkService.GetAvailableRetrievalModes(
                    this.GetRetrievalConfiguration()).Any(
                        delegate(GooglePublicLinkRetrievalMode value)
                        {
                            return
                                (value == GooglePublicLinkRetrievalMode.SignedUrl);
                        }))
            {
                this.RetrieveLink(null);
            }
            else
            {
                // Hidden keeps the link controls' layout space while the loading text and panel
                // are shown.
                this.linkTextBox.Visibility = Visibility.Hidden;
                this.linkPanel.Visibility = Visibility.Hidden;
                this.primaryText.Visibility = Visibility.Visible;
                this.loadingPanel.Visibility = Visibility.Visible;

                // Gathering up node information with the API may be slow. Do so
                // on a new thread to avoid blocking on the UI thread.

                var thread =
                    new Thread(
                        new ThreadStart(
                            this.RetrieveImplementation));

                // A background thread does not keep the process alive, so closing the application
                // does not wait for a slow API call.
                thread.IsBackground = true;

                thread.Start();
            }            
        }

        /// <summary>
        /// Must be called on the UI thread, since it changes the text box before starting the
        /// worker; acl is null when no change is needed, or the ACL built by the share button.
        /// </summary>
        private void RetrieveLink(GoogleAcl acl)
        {
            // With interaction still false this disables Copy and Open, so the placeholder text
            // cannot be copied or opened.
            this.SetRetrievingStateUI();

            this.previousPublicLinkTextBoxForeground =
                this.linkTextBox.Foreground;

            this.linkTextBox.Foreground =
                Brushes.DimGray;

            // Alpha 0 makes the caret fully transparent, hiding it while the placeholder is shown.
            this.linkTextBox.CaretBrush =
                new SolidColorBrush(
                    Color.FromArgb(0, 0, 0, 0));

            this.linkTextBox.Text =
                Constants.RetrievingPublicUrl;
            
            // Retrieving the server's public link can be slow, so the work
            // goes on in a new thread.

            var thread = new Thread(new ThreadStart(
                delegate
                {
                    try
                    {
                        // For object IDs the node must be a file; any other type throws, which
                        // HandleError turns into a message and a closed window. IDs that are not
                        // object IDs skip this check.
                        if (this.provider.IsObjectID(
                            this.GetRetrievalConfiguration().FileSystemNodeID))
                        {
                            var node =
                                this.provider.GetNodeByID(
                                    this.GetRetrievalConfiguration().FileSystemNodeID,
                                    FileSystemNodeProperties.None);

                            if (node.NodeType != FileSystemNodeType.File)
                            {
                                throw new InvalidOperationException(
                                    string.Format(
                                        "{0}.",
                                        Constants.CloudNodeMustBeFileInContextOfRetrievingPublicUrl));
                            }
                        }

                        this.SetAcl(acl);
                    }
                    catch (Exception ex)
                    {
                        // Covers failures of the ID check and node lookup; SetAcl catches its own
                        // errors.
                        HandleError(ex);                        
                    }
                }));

            thread.IsBackground = true;

            thread.Start();
        }

        /// <summary>
        /// Copy and Open always share one enabled state, taken from interaction.
        /// </summary>
        private void SetRetrievingStateUI()
        {
            // Prevent users from hitting Copy or Open while an operation is in process.

            this.copyButton.IsEnabled =
                (this.openButton.IsEnabled =
                    this.interaction);                    
        }

        private void CopyLinkButton_Click(object sender, RoutedEventArgs e)
        {
            // Copies the text box contents as Unicode text.
            Clipboard.SetText(this.linkTextBox.Text, TextDataFormat.UnicodeText);
        }

        private void OpenLinkButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes the text box contents to the shell service's OpenUri.
            this.ShellService.Value.OpenUri(this.linkTextBox.Text);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus to the next focusable element, so the window opens with focus
            // on a control.
            MoveFocus(
                new TraversalRequest(
                    FocusNavigationDirection.Next));
        }

        private void CancelCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and is valid only for
            // such windows.
            this.DialogResult = false;
        }

        #endregion        

        /// <summary>
        /// String == compares ordinally and case-sensitively, so IDs that differ only in case do
        /// not match.
        /// </summary>
        private bool MatchesNodeId(string value)
        {
            return
                (value == this.GetRetrievalConfiguration().FileSystemNodeID);
        }

        /// <summary>
        /// Scrolls the text box back to its start, bringing the beginning of a long URL into view.
        /// </summary>
        private void PublicLinkTextBoxScrollToHome()
        {
            this.linkTextBox.ScrollToHome();
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke from RetrieveImplementation; swaps the
        /// loading view for the link view, then retrieves with a null ACL since the node is already
        /// public.
        /// </summary>
        private void ShowLink()
        {
            this.primaryText.Visibility =
                Visibility.Hidden;

            this.loadingPanel.Visibility =
                Visibility.Hidden;

            this.linkTextBox.Visibility =
                  Visibility.Visible;

            this.linkPanel.Visibility =
                Visibility.Visible;

            this.RetrieveLink(null);
        }

        /// <summary>
        /// Publish confirmation: takes the ACL stored in makePublicButton.Tag, gets a publicly
        /// readable version from the ACL service, and passes it to RetrieveLink, whose worker
        /// writes it before fetching the URL.
        /// </summary>
        private void ShareRequiredShareButton_Click(object sender, RoutedEventArgs e)
        {
            this.publishPanel.Visibility =
                Visibility.Hidden;

            this.secondaryText.Visibility =
                Visibility.Hidden;

            this.linkTextBox.Visibility =
                  Visibility.Visible;

            this.linkPanel.Visibility =
                Visibility.Visible;

            var aclValue =
                this.AclService.MakePubliclyReadable(
                    this.makePublicButton.Tag as GoogleAcl, true);

            this.RetrieveLink(aclValue);
        }
    }
}

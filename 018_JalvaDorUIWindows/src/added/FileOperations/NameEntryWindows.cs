// Missing from the first commit: the windows BulkOperationsUIService (Files/UIServiceProvider.cs) opens before a bulk
// operation, written from it and from their callers (RenameCommand, CreateDirectoryUIDialog, FileManagementControl,
// CopyOrMoveUIDialog), which show them modal and go on when they close with true: the new name of a renamed item
// (RenameFileListUI), the name of a new folder (DirectoryCreationUI), the target folder of a copy or move
// (BulkCopyOrMoveWindow). Each writes its answer into the operation's parameters, as a node ID of the provider.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.UI.Windows.Presentation.Validation;

namespace Dialogs
{
    /// <summary>A line of text to enter under a prompt, with OK and Cancel; OK closes with true once the text is valid.</summary>
    internal abstract class NameEntryWindow : Window
    {
        protected readonly TextBlock PromptText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };
        protected readonly TextBox NameBox = new TextBox { Margin = new Thickness(0, 0, 0, 12) };

        [Import]
        protected IFileSystemProviderService ProviderService;

        [Import]
        protected IFileSystemContextInfoProviderService ContextInfoProviderService;

        protected NameEntryWindow()
        {
            Width = 400;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var okButton = new Button { Content = "OK", MinWidth = 75, Margin = new Thickness(4, 0, 0, 0), IsDefault = true };
            okButton.Click += (sender, e) => Accept();
            var cancelButton = new Button { Content = "Cancel", MinWidth = 75, Margin = new Thickness(4, 0, 0, 0), IsCancel = true };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);

            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(PromptText);
            panel.Children.Add(NameBox);
            panel.Children.Add(buttons);
            Content = panel;

            Loaded += (sender, e) =>
            {
                NameBox.Focus();
                NameBox.SelectAll();
            };
        }

        private void Accept()
        {
            string text = NameBox.Text.Trim();
            string error = text.Length == 0 ? "Enter a name." : Validate(text);
            if (error != null)
            {
                ManualValidation.MarkInvalid(NameBox, error);
                NameBox.Focus();
                return;
            }

            ManualValidation.ClearValidation(NameBox);
            Apply(text);
            DialogResult = true;
        }

        /// <summary>The reason the text cannot be taken, or null.</summary>
        protected abstract string Validate(string text);

        /// <summary>Writes the accepted text into the operation's parameters.</summary>
        protected abstract void Apply(string text);
    }

    /// <summary>Asks the new name of a file or folder to rename.</summary>
    internal sealed class RenameFileListUI : NameEntryWindow
    {
        private RenameFileListBuilderParameters parameters;
        private IFileSystemNode node;
        private string parentPath;

        public void StartOperation(RenameFileListBuilderParameters p)
        {
            parameters = p;
            var provider = ProviderService.GetProvider(p.Project, p.ServiceName);
            node = provider.GetNodeByID(p.SourceFileNodeID, FileSystemNodeProperties.Name | FileSystemNodeProperties.Path | FileSystemNodeProperties.Type);
            parentPath = provider.GetNodeByID(provider.GetParentNodeID(p.SourceFileNodeID), FileSystemNodeProperties.Path).Path;

            Title = "Rename";
            PromptText.Text = string.Format("Enter a new name for \"{0}\":", node.Name);
            NameBox.Text = node.Name;
        }

        protected override string Validate(string text)
        {
            return ContextInfoProviderService.GetProvider(parameters.Project, parameters.ServiceName).ValidateFileSystemNodeName(new FileSystemNodeNameValidationParameters
            {
                NodeName = text,
                NodeType = node.NodeType,
                ParentID = ProviderService.GetProvider(parameters.Project, parameters.ServiceName).GetParentNodeID(parameters.SourceFileNodeID)
            });
        }

        protected override void Apply(string text)
        {
            var provider = ProviderService.GetProvider(parameters.Project, parameters.ServiceName);
            parameters.TargetFileNodeID = string.Equals(text, node.Name, StringComparison.Ordinal)
                ? parameters.SourceFileNodeID
                : provider.GetNodeIDFromPath(provider.GetAbsolutePathFromRelativePath(parentPath, text), node.NodeType);
        }
    }

    /// <summary>Asks the name of a new folder.</summary>
    internal sealed class DirectoryCreationUI : NameEntryWindow
    {
        private DirectoryCreationParameters parameters;

        public void StartOperation(DirectoryCreationParameters p)
        {
            parameters = p;
            Title = "New Folder";
            PromptText.Text = "Enter a name for the new folder:";
            NameBox.Text = p.Annotations.GetValueOrDefault<string>(ResourceStrings.GetString(1711086295)) ?? string.Empty;
        }

        protected override string Validate(string text)
        {
            return ContextInfoProviderService.GetProvider(parameters.Project, parameters.ServiceName).ValidateFileSystemNodeName(new FileSystemNodeNameValidationParameters
            {
                NodeName = text,
                NodeType = FileSystemNodeType.Container,
                ParentID = parameters.ParentFileNodeID
            });
        }

        protected override void Apply(string text)
        {
            var provider = ProviderService.GetProvider(parameters.Project, parameters.ServiceName);
            string parentPath = provider.GetNodeByID(parameters.ParentFileNodeID, FileSystemNodeProperties.Path).Path;
            parameters.DirectoryFileNodeID = provider.GetNodeIDFromPath(provider.GetAbsolutePathFromRelativePath(parentPath, text), FileSystemNodeType.Container);
        }
    }

    /// <summary>Asks the folder to copy or move the items into, the target pane's folder proposed.</summary>
    internal sealed class BulkCopyOrMoveWindow : NameEntryWindow
    {
        private UniformBulkCopyOrMoveParameters parameters;

        public void SetParameters(UniformBulkCopyOrMoveParameters p)
        {
            parameters = p;
            int count = p.SourceFilesNodeIDsHint != null ? p.SourceFilesNodeIDsHint.Length : 0;
            bool move = p.OperationType == UniformBulkOperationType.Move;
            Title = move ? "Move" : "Copy";
            PromptText.Text = string.Format(move ? "Move {0} item(s) to:" : "Copy {0} item(s) to:", count);
            var target = p.TargetBaseContainerNodeID != null ? TargetProvider().GetNodeByID(p.TargetBaseContainerNodeID, FileSystemNodeProperties.Path) : null;
            NameBox.Text = target != null ? target.Path : string.Empty;
        }

        private IFileSystemProvider TargetProvider()
        {
            return ProviderService.GetProvider(parameters.TargetProject, parameters.TargetServiceName);
        }

        protected override string Validate(string text)
        {
            return ContextInfoProviderService.GetProvider(parameters.TargetProject, parameters.TargetServiceName).ValidatePath(text);
        }

        protected override void Apply(string text)
        {
            parameters.TargetBaseContainerNodeID = TargetProvider().GetNodeIDFromPath(text, FileSystemNodeType.Container);
        }
    }
}

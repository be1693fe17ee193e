using System;
using System.Windows;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Windows.Contracts.UI.Files.FileOperations {
    public class CreateDirectoryUIParameters {
        public IProject Project { get; set; }

        public string ServiceName { get; set; }

        public string ParentDirectoryID { get; set; }

        public string SuggestedName { get; set; }

        public string NewDirectoryID { get; set; }

        public Window Owner { get; set; }

        public bool StartWithoutDialog { get; set; }

        public Action<CreateDirectoryCompletionArguments> CompletionDelegate { get; set; }
    }
}

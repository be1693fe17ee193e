using System;
using System.Windows;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Windows.Contracts.UI.Files.FileOperations {
    public class DeleteUIParameters {
        private readonly Annotations annotations = new Annotations();

        public DeleteUIParameters() {
            this.UIDelayAllowed = true;
        }

        public IProject Project { get; set; }

        public string ServiceName { get; set; }

        public string[] FileNodeIDs { get; set; }

        public Window Owner { get; set; }

        public bool DeleteToRecycleBin { get; set; }

        public bool DoNotRaiseRefreshContainerEvent { get; set; }

        public string ConfirmationTextOverride { get; set; }

        public Action<DeleteCompletionArguments> CompletionDelegate { get; set; }

        public bool UIDelayAllowed { get; set; }

        public Annotations Annotations {
            get {
                return this.annotations;
            }
        }
    }
}

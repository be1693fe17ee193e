using System;
using System.Windows;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;

namespace JalvaDor.Windows.Contracts.UI.Files.FileOperations {
    public class CopyOrMoveUIParameters {
        public CopyOrMoveUIParameters() {
            this.UIDelayAllowed = true;
        }

        public UniformBulkCopyOrMoveParameters OperationParameters { get; set; }

        public Window Owner { get; set; }

        public bool StartWithoutDialog { get; set; }

        public string UITitleOverride { get; set; }

        public Action<CopyOrMoveCompletionArguments> CompletionDelegate { get; set; }

        public bool UIDelayAllowed { get; set; }
    }
}

/*
 * Carries the settings for a rename shown through the file-operation UI: project and service, the
 * existing and new node ids, an owner window, flags and a completion callback. Every property is a
 * plain get/set over its own backing field with no checks, so null or empty values pass through
 * untouched. The only default set here is UIDelayAllowed, which starts as true; every other field
 * keeps the language default of null or false until a caller assigns it.
 */
using System;
using System.Windows;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Windows.Contracts.UI.Files.FileOperations {
    public class RenameUIParameters {
        private IProject project;
        private string serviceName;
        private string existingFileNodeID;
        private string newFileNodeID;
        private Window owner;
        private bool startWithoutDialog;
        private bool suppressFileSystemEvents;
        /// <summary>
        /// Null unless a caller assigns it; this class never invokes it.
        /// </summary>
        private Action<RenameCompletionArguments> completionDelegate;
        private bool uiDelayAllowed;

        public RenameUIParameters() {
            // Goes through the property setter, so a caller has to set UIDelayAllowed to false
            // explicitly to opt out.
            this.UIDelayAllowed = true;
        }

        public IProject Project {
            get {
                return this.project;
            }

            set {
                this.project = value;
            }
        }

        public string ServiceName {
            get {
                return this.serviceName;
            }

            set {
                this.serviceName = value;
            }
        }

        public string ExistingFileNodeID {
            get {
                return this.existingFileNodeID;
            }

            set {
                this.existingFileNodeID = value;
            }
        }

        public string NewFileNodeID {
            get {
                return this.newFileNodeID;
            }

            set {
                this.newFileNodeID = value;
            }
        }

        public Window Owner {
            get {
                return this.owner;
            }

            set {
                this.owner = value;
            }
        }

        public bool StartWithoutDialog {
            get {
                return this.startWithoutDialog;
            }

            set {
                this.startWithoutDialog = value;
            }
        }

        public bool SuppressFileSystemEvents {
            get {
                return this.suppressFileSystemEvents;
            }

            set {
                this.suppressFileSystemEvents = value;
            }
        }

        public Action<RenameCompletionArguments> CompletionDelegate {
            get {
                return this.completionDelegate;
            }

            set {
                this.completionDelegate = value;
            }
        }

        public bool UIDelayAllowed {
            get {
                return this.uiDelayAllowed;
            }

            set {
                this.uiDelayAllowed = value;
            }
        }
    }
}

/*
 * Carries the inputs for saving a batch of property edits: a project, the array of change entries
 * and a callback that takes progress counts.
 */
using JalvaDor.Contracts.Projects;

using System;

namespace JalvaDor.Ftp.Contracts.PropertiesEditing
{
    public class FtpFilePropertiesSavingChangesParameters
    {
        private IProject project = null;
        public IProject Project
        {
            get { return project; }
            set { project = value; }
        }

        private FtpFilePropertiesChangeInfo[] changeInfos = null;
        public FtpFilePropertiesChangeInfo[] ChangeInfos
        {
            get { return changeInfos; }
            set { changeInfos = value; }
        }

        /// <summary>
        /// This has no initializer, so it stays null until a caller assigns it.
        /// </summary>
        private Action<FtpFilePropertiesSavingChangesProgressInfo> progressDelegate;
        public Action<FtpFilePropertiesSavingChangesProgressInfo> ProgressDelegate
        {
            get { return progressDelegate; }
            set { progressDelegate = value; }
        }
    }
}

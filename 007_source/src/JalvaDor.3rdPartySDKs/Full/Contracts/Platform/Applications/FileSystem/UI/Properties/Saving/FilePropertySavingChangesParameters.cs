/*
 * Bundles a project, a service name, an array of change records and a completion callback that
 * takes a bool and an Exception. Nothing in this class invokes the callback, and every member
 * starts null.
 */
using System;

namespace JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving
{
	public class FilePropertySavingChangesParameters
	{
		private Projects.IProject _project;
		private string _serviceName;
		private FilePropertyChangeInfo[] _changeInfos;
		private Action<bool, Exception> _completedCallback;
		public FilePropertySavingChangesParameters()
		{
		}
		public Projects.IProject Project
		{
			get { return _project; }
			set { _project = value; }
		}
		public string ServiceName
		{
			get { return _serviceName; }
			set { _serviceName = value; }
		}
		public FilePropertyChangeInfo[] ChangeInfos
		{
			get { return _changeInfos; }
			set { _changeInfos = value; }
		}
		public Action<bool, Exception> CompletedCallback
		{
			get { return _completedCallback; }
			set { _completedCallback = value; }
		}
	}
}

/*
 * Keeps the single current solution for the workspace. At startup it loads the solution from a
 * file in the settings directory, saves it locally, pushes it to a synchronization provider, and
 * swaps in a remote copy when the provider reports changes. Every load goes through a password
 * loop that retries after invalid-password encryption errors and lets the user retry, create new
 * or cancel. Saves and uploads are serialized on _saveSyncRoot and tagged with fresh token
 * annotations, so a queued save gives up once a later one has superseded it. A stamp kept in a
 * local property store records which remote version the local copy already matches. Configuration
 * dialogs choose the provider and direction of the first sync, or set the solution password;
 * wherever both locks are taken, _saveSyncRoot comes before _syncRoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Data.Properties;
using JalvaDor.Contracts.Data.Storage.Sliced;
using JalvaDor.Contracts.Data.Storage.Synchronized;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Protection;
using JalvaDor.Contracts.Settings;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.MessageBox;
using JalvaDor.Contracts.Shell.ResourceLocation;
using JalvaDor.Contracts.Workspace;
using JalvaDor.Contracts.Workspace.Encryption;
using JalvaDor.Contracts.Workspace.Sync;
using JalvaDor.Contracts.Workspace.Sync.UI;
using JalvaDor.Contracts.Workspace.UI;
using JalvaDor.Framework.Threading;

namespace Services
{
	[Export]
	[Export(typeof(IWorkspaceManagementService))]
	[Export(typeof(IWorkspaceSyncConfigurationService))]
	[Export(typeof(IWorkspaceEncryptionConfigurationService))]
	internal sealed partial class WorkspaceManager : IWorkspaceManagementService, IWorkspaceSyncConfigurationService, IWorkspaceEncryptionConfigurationService
	{
		/// <summary>
		/// Guards replacing and saving _solution, the _initialized check, and password changes
		/// applied to the current solution.
		/// </summary>
		readonly object _syncRoot = new object();

		[Import]
		IComponentCompositionService _componentCompositionService;

		[Import]
		IShellResourceLocationService _shellResourceLocationService;

		[Import]
		IProjectService _projectService;

		[Import]
		SolutionSyncService _workspaceSyncService;

		[Import]
		Lazy<IOperationService> _operationService;

		[Import]
		Lazy<ISynchronizedStorageService> _synchronizedStorageService;

		[Import]
		Lazy<IWorkspaceUIService> _workspaceUIService;

		[Import]
		Lazy<IWorkspaceSyncUIService> _workspaceSyncUIService;

		[Import]
		Lazy<IPropertyStoreService> _propertyStoreService;

		[Import]
		Lazy<ISlicedDataStorageService> _slicedDataStorageService;

		[Import]
		ISettingsService _settingsService;

		[Import]
		Lazy<IShellService> _shellService;

		[Import]
		Lazy<IPasswordService> _passwordService;

		[Import]
		Lazy<IPasswordManagerService> _passwordManagerService;

		[Import]
		Lazy<IMessageBoxService> _messageBoxService;

		/// <summary>
		/// Volatile so that GetSolution and the sync code see a replacement made by ResetSolution
		/// or ReplaceSolution without taking _syncRoot.
		/// </summary>
		volatile Solution2 _solution;

		/// <summary>
		/// Passwords keyed by solution ID; every access locks the dictionary itself rather than
		/// _syncRoot.
		/// </summary>
		readonly Dictionary<Guid, SecureString> _passwordCache = new Dictionary<Guid, SecureString>();

		/// <summary>
		/// Set once under _syncRoot after the first ResetSolution; synchronization events that
		/// arrive earlier are ignored.
		/// </summary>
		volatile bool _initialized;

		/// <summary>
		/// Set when the startup load asked for the application to exit; Initialize then skips the
		/// background out-of-sync check.
		/// </summary>
		bool _forceNewSolution;

		/// <summary>
		/// True only while SynchronizeDirectory raises its events and replaces the solution; Save
		/// reads it to tell a conflicting save from an ordinary one.
		/// </summary>
		volatile bool _isSynchronizing;
		/// <summary>
		/// Set by Save when a handler resolves a sync conflict during SynchronizeDirectory, which
		/// then skips its own replacement.
		/// </summary>
		volatile bool _solutionChangedInternal;

		readonly object _saveSyncRoot = new object();

		/// <summary>
		/// Slice IDs recorded at the last update; comparing them with the new set shows which
		/// projects' sliced data to delete.
		/// </summary>
		Guid[] _slicedDataStorageSliceIDs;

		readonly object _propertyStorageSyncRoot = new object();
		IPropertyStore _propertyStore;

		/// <summary>
		/// Held by SynchronizeSolution for a whole sync pass; ShowConfigurationUI takes it to
		/// collect a queued request safely.
		/// </summary>
		readonly object _eventBindingSyncRoot = new object();

		/// <summary>
		/// Provider ID recorded when a sync event arrives while ShowConfigurationUI holds
		/// _workspaceSyncSyncRoot, so that dialog can run the sync afterwards.
		/// </summary>
		Guid? _queuedSyncProviderID;
		/// <summary>
		/// Raised by each incoming sync request and cleared before each pass; a pass repeats while
		/// it was raised again meanwhile.
		/// </summary>
		bool _syncRequested;

		readonly object _solutionOperationSyncRoot = new object();
		readonly object _workspaceSyncSyncRoot = new object();

		public WorkspaceManager()
		{
		}

		#region Initialization

		/// <summary>
		/// Loads the solution before restoring the provider, so the synchronized handler never sees
		/// a missing solution. A provider saved in settings that cannot be set is ignored, which
		/// leaves synchronization inactive.
		/// </summary>
		public void Initialize()
		{
			InitializeSolution();

			Guid syncProviderID;

			if (_settingsService.TryGetValue(ResourceStrings.GetResourceText(461343069), out syncProviderID))
			{
				try
				{
					_workspaceSyncService.SetSynchronizationProvider(syncProviderID);
				}
				catch (Exception)
				{
				}
			}

			_workspaceSyncService.RegisterSynchronizedHandler(WorkspaceSyncService_SynchronizedEvent);

			// The background check runs only when the startup load did not end in an exit request
			// and a provider is active.
			if (!_forceNewSolution && _workspaceSyncService.IsActive)
			{
				Task.Factory.StartNew(CheckForSolutionOutOfSyncAfterReset, CancellationToken.None, TaskCreationOptions.None, PriorityScheduler.BelowNormal);
			}
		}

		string GetSolutionPath()
		{
			return Path.Combine(_shellResourceLocationService.SettingsDirectoryPath, ResourceStrings.GetResourceText(461343103));
		}

		#endregion

		public Solution2 GetSolution()
		{
			return _solution;
		}

		ISolution IWorkspaceManagementService.Solution
		{
			get { return GetSolution(); }
		}

		public event EventHandler SolutionChanging;

		/// <summary>
		/// Copying the delegate first means a handler removed on another thread cannot turn the
		/// null check into a null call.
		/// </summary>
		void OnSolutionChanging()
		{
			var handlers = SolutionChanging;

			if (handlers != null)
				handlers(this, EventArgs.Empty);
		}

		public event EventHandler SolutionChanged;

		void OnSolutionChanged()
		{
			var handlers = SolutionChanged;

			if (handlers != null)
				handlers(this, EventArgs.Empty);
		}

		void InitializeSolution()
		{
			lock (_syncRoot)
			{
				// A second call returns here, so the solution file is read only once per instance.
				if (_initialized)
					return;

				ResetSolution();

				_initialized = true;
			}
		}

		/// <summary>
		/// With no file at the path, a new one is first written by saving a CloudConnectionStore,
		/// then loaded in the Startup context. A read error is shown on the shell thread and
		/// rethrown, and the outer catch swallows it, leaving _solution null. A new empty solution
		/// bound to the same path is then created in its place. Slice IDs are recorded at the end
		/// so the next save can find removed projects.
		/// </summary>
		void ResetSolution()
		{
			var failureContext = new LoadFailureContext();
			failureContext.Manager = this;

			_solution = null;
			_forceNewSolution = false;

			var solutionPath = GetSolutionPath();

			try
			{
				if (!File.Exists(solutionPath))
				{
					CloudConnectionStore connectionStore = new CloudConnectionStore(solutionPath);
					_componentCompositionService.SatisfyImportsOnce(connectionStore);
					connectionStore.Save();
				}

				if (File.Exists(solutionPath))
				{
					SolutionLoadResult context = null;

					try
					{
						context = LoadSolutionFromPath(solutionPath, new LoadOptions { Context = WorkspaceLoadingContext.Startup });

						// LoadSolution sets this flag when the user cancels the password prompt at
						// startup, after it has already asked the shell to shut down.
						if ((context.Flags & LoadResultFlags.ExitApplication) == LoadResultFlags.ExitApplication)
						{
							_forceNewSolution = true;
						}
					}
					catch (Exception exception)
					{
						failureContext.Failure = exception;
						_shellService.Value.Invoke(failureContext.ShowReadError);

						throw failureContext.Failure;
					}

					// A result without a solution, such as after choosing to create new, leaves
					// _solution null, so the fallback below creates one.
					_solution = context.Solution;

					if (_solution != null)
					{
						// Copies the last synced stamp from the property store onto the solution,
						// so HasSameStamp can compare it with remote copies.
						string solutionStamp = ((IPropertyStoreDictionary)GetPropertyStore()).GetString(ResourceStrings.GetResourceText(461344392));
						_solution.Annotations.SetAnnotation(ResourceStrings.GetResourceText(461344616), solutionStamp);
					}
				}
			}
			catch {}

			if (_solution == null)
			{
				_solution = (Solution2)_projectService.CreateSolution();
				_solution.FilePath = solutionPath;
			}

			UpdateSlicedDataStorageSliceIDs();
		}

		/// <summary>
		/// Wraps the path in a context whose Load method becomes the loader handed to the shared
		/// password loop; LoadSolutionFromStream does the same for a stream.
		/// </summary>
		internal SolutionLoadResult LoadSolutionFromPath(string filePath, LoadOptions parameters)
		{
			var pathContext = new SolutionPathContext();
			pathContext.Manager = this;
			pathContext.Path = filePath;

			return LoadSolution(pathContext.Load, parameters);
		}

		internal SolutionLoadResult LoadSolutionFromStream(Stream stream, LoadOptions parameters)
		{
			var streamContext = new StreamLoadContext();
			streamContext.Manager = this;
			streamContext.Stream = stream;

			return LoadSolution(streamContext.Load, parameters);
		}

		/// <summary>
		/// Calls the loader once per attempt, passing the attempt's password callback, and returns
		/// on the first load that does not throw. The loop flags all start false and are read after
		/// each attempt. An invalid-password encryption error leads to another attempt or to the
		/// cancelled dialog; any other exception propagates to the caller. The result can come back
		/// without a solution when the user creates new or cancels.
		/// </summary>
		SolutionLoadResult LoadSolution(Func<SolutionPasswordProvider, Solution2> loader, LoadOptions parameters)
		{
			var loop = new PasswordLoopContext();
			loop.Manager = this;
			loop.LoadOptions = parameters;

			var context = new SolutionLoadResult();

			loop.Attempts = 0;
			loop.RememberPassword = false;
			loop.Cancelled = false;
			loop.PersistPassword = false;
			loop.ApplyToCurrentSolution = false;
			// Captured before loading so the password of the solution being replaced can be
			// carried over to the newly loaded one.
			loop.PreviousSolution = _solution;

			while (!loop.Cancelled)
			{
				var attempt = new PasswordAttemptContext();
				attempt.Loop = loop;
				attempt.Password = null;

				try
				{
					context.Solution = loader(attempt.ProvidePassword);

					// A null password means this attempt took no password, so none of the apply or
					// remember steps run.
					if (attempt.Password != null)
					{
						if (loop.ApplyToCurrentSolution)
						{
							lock (_syncRoot)
							{
								if (_solution != null)
								{
									// If the new password is not to be persisted, the stored entry
									// for the current solution is cleared so the password manager
									// does not keep a stale one.
									if (!loop.PersistPassword)
									{
										_passwordManagerService.Value.SetPassword(GetPasswordCacheKey(_solution.ID), null);
									}

									_solution.SetPassword(attempt.Password);
									SaveLocalSolution();
								}
							}
						}

						if (loop.RememberPassword && context.Solution != null)
						{
							if (loop.PersistPassword)
							{
								_passwordManagerService.Value.SetPassword(GetPasswordCacheKey(context.Solution.ID), attempt.Password);
							}

							lock (_passwordCache)
							{
								_passwordCache[context.Solution.ID] = attempt.Password;
							}
						}
					}

					// Outside Import, the loaded solution takes the previous solution's password
					// unless the new password was already applied to the current one. This keeps
					// the workspace encrypted the same way across a reload; an import keeps its
					// own password.
					if (loop.LoadOptions.Context != WorkspaceLoadingContext.Import)
					{
						if (attempt.Password == null || !loop.ApplyToCurrentSolution)
						{
							if (context.Solution != null && loop.PreviousSolution != null)
							{
								context.Solution.SetPassword(loop.PreviousSolution.GetPassword());
							}
						}
					}

					return context;
				}
				catch (Exception exception)
				{
					// Only an invalid-password error wrapped as the inner exception is retried; a
					// ProjectEncryptionException thrown directly is not unwrapped and propagates.
					var encryptionException = exception.InnerException as ProjectEncryptionException;

					if (encryptionException == null)
						throw;

					if (encryptionException.EncryptionErrorCode != ProjectEncryptionErrorCode.InvalidPassword)
						throw;
				}

				bool isRetrying = false;

				if (loop.Cancelled)
				{
					var uiParameters = new WorkspacePasswordProvidingCancelledUIParameters
					{
						DialogOwner = _shellService.Value.DialogOwner,
						Context = loop.LoadOptions.Context
					};

					_workspaceUIService.Value.ShowWorkspacePasswordProvidingCancelledUI(uiParameters);

					// Retry clears Cancelled and loops again. CreateNew returns with no solution,
					// and adds the CreateNew flag only for Import or DiffMerge. Cancel shuts down
					// the shell at Startup and marks Import results as cancelled. Any other
					// resolution leaves Cancelled set, so the while loop ends and returns the
					// empty result.
					switch (uiParameters.Resolution)
					{
						case WorkspacePasswordProvidingCancelledResolution.Retry:
							isRetrying = true;
							loop.Cancelled = false;
							break;

						case WorkspacePasswordProvidingCancelledResolution.CreateNew:
							if (loop.LoadOptions.Context == WorkspaceLoadingContext.Import || loop.LoadOptions.Context == WorkspaceLoadingContext.DiffMerge)
							{
								context.Flags |= LoadResultFlags.CreateNew;
							}

							return context;

						case WorkspacePasswordProvidingCancelledResolution.Cancel:
							if (loop.LoadOptions.Context == WorkspaceLoadingContext.Startup)
							{
								_shellService.Value.Shutdown();
								context.Flags |= LoadResultFlags.ExitApplication;
							}
							else if (loop.LoadOptions.Context == WorkspaceLoadingContext.Import)
							{
								context.Flags |= LoadResultFlags.Cancelled;
							}

							return context;
					}
				}

				// After a failed attempt that is not being retried, the failure message is shown
				// on the shell thread, but only when RememberPassword was set.
				if (!isRetrying && loop.RememberPassword)
				{
					_shellService.Value.Invoke(loop.ShowLoadFailure);
				}
			}

			return context;
		}

		string GetPasswordCacheKey(Guid solutionID)
		{
			// The key is a fixed prefix followed by the project service's string form of the ID,
			// so each solution has its own password-manager entry.
			return ResourceStrings.GetResourceText(461342993) + _projectService.ConvertGuidToString(solutionID);
		}

		/// <summary>
		/// Returns true only when it raised the changing and changed events for a remote copy that
		/// differs from the local one. It returns false when sync is inactive, when fetching
		/// throws, when there is no remote solution, or when the stamps match. When the remote side
		/// asks to create new, the local solution is uploaded synchronously under both locks and
		/// the result is still false.
		/// </summary>
		bool SynchronizeDirectory()
		{
			SolutionLoadResult result;

			try
			{
				if (!_workspaceSyncService.IsActive)
					return false;

				result = _workspaceSyncService.GetSynchronizingSolution();
			}
			catch (Exception)
			{
				return false;
			}

			if (result == null)
				return false;

			if ((result.Flags & LoadResultFlags.CreateNew) == LoadResultFlags.CreateNew)
			{
				lock (_saveSyncRoot)
				lock (_syncRoot)
				{
					UploadSolution(_solution, false);
				}

				return false;
			}

			if (result.Solution == null)
				return false;

			Solution2 localSolution = _solution;

			if (localSolution != null && HasSameStamp(localSolution, result.Solution))
				return false;

			// Cleared before the events are raised, so only a Save call made by a handler during
			// this pass can set it.
			_solutionChangedInternal = false;
			_isSynchronizing = true;

			try
			{
				OnSolutionChanging();

				// A handler that called Save with a conflict resolution has already decided what
				// to keep, so the remote copy is not swapped in over that decision.
				if (!_solutionChangedInternal)
				{
					lock (_syncRoot)
					{
						ReplaceSolution(result.Solution, true);
					}
				}

				OnSolutionChanged();
			}
			finally
			{
				_isSynchronizing = false;
			}

			return true;
		}

		/// <summary>
		/// An ordinal comparison in which two missing stamps compare equal, because
		/// CompareOrdinal(null, null) returns 0. A solution never stamped therefore matches another
		/// unstamped one, while a null stamp never matches a present one.
		/// </summary>
		static bool HasSameStamp(ISolution first, ISolution second)
		{
			string firstStamp = null;

			lock (first.Annotations.SyncRoot)
			{
				firstStamp = first.Annotations.GetValueOrDefault<string>(ResourceStrings.GetResourceText(461344616));
			}

			string secondStamp = null;

			lock (second.Annotations.SyncRoot)
			{
				secondStamp = second.Annotations.GetValueOrDefault<string>(ResourceStrings.GetResourceText(461344616));
			}

			return string.CompareOrdinal(firstStamp, secondStamp) == 0;
		}

		/// <summary>
		/// Writes a new token to the solution's upload annotation before uploading. The token
		/// overload uploads only if that annotation still holds its own token, so an upload that is
		/// overtaken by a newer call on the same solution does nothing.
		/// </summary>
		void UploadSolution(Solution2 solution, bool runInBackground)
		{
			var saveContext = new AnnotationSaveContext();
			saveContext.Manager = this;
			saveContext.Solution = solution;
			saveContext.Token = Guid.NewGuid().ToString(ResourceStrings.GetResourceText(461343935));

			lock (saveContext.Solution.Annotations.SyncRoot)
			{
				saveContext.Solution.Annotations.SetAnnotation(ResourceStrings.GetResourceText(461343006), saveContext.Token);
			}

			if (runInBackground)
			{
				Task.Run(saveContext.Upload);
				return;
			}

			UploadSolution(saveContext.Solution, saveContext.Token);
		}

		/// <summary>
		/// Runs under _saveSyncRoot, which is re-entrant for callers already holding it. After the
		/// store finishes, the solution's stamp is recorded in the property store as the last
		/// synced one. Any failure, including an inactive provider, leaves the recorded stamp
		/// unchanged and is swallowed.
		/// </summary>
		void UploadSolution(Solution2 solution, string token)
		{
			lock (_saveSyncRoot)
			{
				string currentToken = null;

				lock (solution.Annotations.SyncRoot)
				{
					currentToken = solution.Annotations.GetValueOrDefault<string>(ResourceStrings.GetResourceText(461343006));
				}

				if (string.CompareOrdinal(token, currentToken) != 0)
					return;

				try
				{
					if (!_workspaceSyncService.IsActive)
						return;

					_workspaceSyncService.StoreSolutionAsync(solution, true).Wait();

					string solutionStamp = null;

					lock (solution.Annotations.SyncRoot)
					{
						solutionStamp = solution.Annotations.GetValueOrDefault<string>(ResourceStrings.GetResourceText(461344616));
					}

					lock (((ICollection)GetPropertyStore()).SyncRoot)
					{
						((IDictionary<string, object>)GetPropertyStore())[ResourceStrings.GetResourceText(461344392)] = solutionStamp;
						GetPropertyStore().Save();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Swaps _solution at once and points the new solution at the local path. It then tags the
		/// solution with a replace token kept apart from the upload token, so the two kinds of save
		/// cannot cancel each other. The local save happens now or on a background task.
		/// </summary>
		void ReplaceSolution(Solution2 solution, bool runInBackground)
		{
			_solution = solution;
			solution.FilePath = GetSolutionPath();

			string token = Guid.NewGuid().ToString(ResourceStrings.GetResourceText(461343935));

			lock (solution.Annotations.SyncRoot)
			{
				solution.Annotations.SetAnnotation(ResourceStrings.GetResourceText(461343032), token);
			}

			if (runInBackground)
			{
				Task.Run(() => SaveReplacedSolution(solution, token));
				return;
			}

			SaveReplacedSolution(solution, token);
		}

		/// <summary>
		/// Gives up if a newer replacement retagged the solution, or if its stamp already equals
		/// the stored one. In that case the local file is taken to hold this version already.
		/// Otherwise it saves the current solution under _syncRoot and records the stamp.
		/// </summary>
		void SaveReplacedSolution(Solution2 solution, string token)
		{
			lock (_saveSyncRoot)
			{
				string currentToken = null;

				lock (solution.Annotations.SyncRoot)
				{
					currentToken = solution.Annotations.GetValueOrDefault<string>(ResourceStrings.GetResourceText(461343032));
				}

				if (string.CompareOrdinal(token, currentToken) != 0)
					return;

				string solutionStamp = null;

				lock (solution.Annotations.SyncRoot)
				{
					solutionStamp = solution.Annotations.GetValueOrDefault<string>(ResourceStrings.GetResourceText(461344616));
				}

				string storedStamp = ((IPropertyStoreDictionary)GetPropertyStore()).GetString(ResourceStrings.GetResourceText(461344392));

				if (string.CompareOrdinal(solutionStamp, storedStamp) == 0)
					return;

				lock (_syncRoot)
				{
					SaveLocalSolution();
				}

				lock (((ICollection)GetPropertyStore()).SyncRoot)
				{
					((IDictionary<string, object>)GetPropertyStore())[ResourceStrings.GetResourceText(461344392)] = solutionStamp;
					GetPropertyStore().Save();
				}
			}
		}

		Guid[] GetSlicedDataStorageSliceIDs()
		{
			// One slice ID per project anywhere below the root folder, mapped through the shared
			// DelegateCache instance.
			return _solution.RootFolder.DescendantItems.OfType<IProject>().Select(DelegateCache.Instance.GetProjectSliceID).ToArray();
		}

		/// <summary>
		/// Outside a sync pass, a save always writes locally and uploads. During a pass, which
		/// means a SolutionChanging or SolutionChanged handler called it, a save with no resolution
		/// throws a conflict exception carrying the provider ID; with no active provider it
		/// silently does nothing. With a resolution it marks _solutionChangedInternal and applies
		/// it. The remote copy is fetched lazily, only for UseRemote or Merge.
		/// </summary>
		public void Save(WorkspaceSaveParameters parameters)
		{
			lock (_saveSyncRoot)
			lock (_syncRoot)
			{
				if (!_isSynchronizing)
				{
					SaveAndUploadSolution();
					return;
				}

				if (parameters.SyncConflictResolution == null)
				{
					var synchronizationProviderID = _workspaceSyncService.SyncProviderID;

					if (_workspaceSyncService.IsActive && synchronizationProviderID != null)
						throw new WorkspaceSyncConflictException(synchronizationProviderID.Value);

					return;
				}

				_solutionChangedInternal = true;

				Lazy<SolutionLoadResult> remoteSolutionFunction = new Lazy<SolutionLoadResult>(() => _workspaceSyncService.GetSynchronizingSolution());

				switch (parameters.SyncConflictResolution.Value)
				{
					case WorkspaceSyncConflictResolution.UseLocal:
						SaveAndUploadSolution();
						return;

					case WorkspaceSyncConflictResolution.UseRemote:

						if (remoteSolutionFunction.Value.Solution != null)
						{
							// The remote copy replaces the local one synchronously; if the remote
							// has no solution, the local copy is saved and uploaded instead.
							ReplaceSolution(remoteSolutionFunction.Value.Solution, false);
							return;
						}

						SaveAndUploadSolution();
						return;

					case WorkspaceSyncConflictResolution.Merge:

						if (remoteSolutionFunction.Value.Solution != null)
						{
							// Merges the remote solution into the current one, which is then saved
							// and uploaded.
							_projectService.Merge(remoteSolutionFunction.Value.Solution, _solution);
						}

						SaveAndUploadSolution();
						return;

					default:
						throw new NotSupportedException(ResourceStrings.GetResourceText(461343193));
				}
			}
		}

		void SaveAndUploadSolution()
		{
			SaveLocalSolution();
			UploadSolution(_solution, false);
		}

		/// <summary>
		/// Saves, then writes the current UTC time to the update-time annotation.
		/// ModifySynchronizationProvider compares that annotation between local and remote copies.
		/// </summary>
		void SaveLocalSolution()
		{
			_projectService.SaveSolution(_solution);

			lock (_solution.Annotations.SyncRoot)
			{
				_solution.Annotations.SetAnnotation(ResourceStrings.GetResourceText(461343911), DateTime.UtcNow);
			}

			UpdateSlicedDataStorageSliceIDs();
		}

		/// <summary>
		/// Worked example: if the last IDs were {A, B, C} and the projects now give {A, C}, only
		/// B's disk is deleted. On the first call the recorded set is null, so nothing is deleted.
		/// A failed delete is ignored, and B is still dropped from the record, so it is not
		/// retried.
		/// </summary>
		void UpdateSlicedDataStorageSliceIDs()
		{
			Guid[] sliceIDs = GetSlicedDataStorageSliceIDs();

			// Remove the sliced data of projects that are gone.
			if (_slicedDataStorageSliceIDs != null)
			{
				foreach (var sliceID in _slicedDataStorageSliceIDs.Except(sliceIDs))
				{
					try
					{
						_slicedDataStorageService.Value.DeleteDisk(sliceID.ToString(ResourceStrings.GetResourceText(461344893)));
					}
					catch
					{
					}
				}
			}

			_slicedDataStorageSliceIDs = sliceIDs;
		}

		/// <summary>
		/// Opens the local property store on first use; the lock keeps two threads from opening it
		/// twice.
		/// </summary>
		IPropertyStore GetPropertyStore()
		{
			lock (_propertyStorageSyncRoot)
			{
				if (_propertyStore != null)
					return _propertyStore;

				_propertyStore = _propertyStoreService.Value.OpenOrCreate(ResourceStrings.GetResourceText(461343979), ResourceStrings.GetResourceText(461343215), PropertyStoreType.Local);
				return _propertyStore;
			}
		}

		/// <summary>
		/// Runs at startup below normal priority. When a stamp is stored and equals the remote
		/// stamp, nothing happens. A missing stamp or a different one triggers a sync. Every
		/// exception is swallowed.
		/// </summary>
		void CheckForSolutionOutOfSyncAfterReset()
		{
			try
			{
				string storedSolutionStamp = ((IPropertyStoreDictionary)GetPropertyStore()).GetString(ResourceStrings.GetResourceText(461344392));

				if (!string.IsNullOrEmpty(storedSolutionStamp))
				{
					string currentSolutionStamp = _workspaceSyncService.GetRemoteSolutionStamp();

					if (string.CompareOrdinal(storedSolutionStamp, currentSolutionStamp) == 0)
						return;
				}

				SynchronizeSolution();
			}
			catch
			{
			}
		}

		void WorkspaceSyncService_SynchronizedEvent(object sender, EventArgs e)
		{
			if (!_initialized)
				return;

			SynchronizeSolution();
		}

		/// <summary>
		/// Collapses concurrent requests into one running pass. If another thread holds
		/// _eventBindingSyncRoot, this request only raises _syncRequested, and the running pass
		/// loops again. If ShowConfigurationUI holds _workspaceSyncSyncRoot, the provider ID is
		/// queued for it instead.
		/// </summary>
		void SynchronizeSolution()
		{
			lock (_solutionOperationSyncRoot)
			{
				_syncRequested = true;

				if (!Monitor.TryEnter(_eventBindingSyncRoot))
					return;
			}

			try
			{
				if (!Monitor.TryEnter(_workspaceSyncSyncRoot))
				{
					_queuedSyncProviderID = _workspaceSyncService.SyncProviderID;
					return;
				}

				try
				{
					for (; ; )
					{
						lock (_solutionOperationSyncRoot)
							_syncRequested = false;

						SynchronizeDirectory();

						lock (_solutionOperationSyncRoot)
						{
							if (!_syncRequested)
							{
								// Taking _solutionOperationSyncRoot once more keeps it held after
								// the lock block ends, until _eventBindingSyncRoot is released in
								// the finally. A request arriving after the decision to stop
								// therefore waits, then finds _eventBindingSyncRoot free and runs
								// its own pass instead of being dropped.
								Monitor.Enter(_solutionOperationSyncRoot);
								break;
							}
						}
					}
				}
				finally
				{
					Monitor.Exit(_workspaceSyncSyncRoot);
				}
			}
			finally
			{
				Monitor.Exit(_eventBindingSyncRoot);

				if (Monitor.IsEntered(_solutionOperationSyncRoot))
					Monitor.Exit(_solutionOperationSyncRoot);
			}
		}

		#region Configuration

		/// <summary>
		/// Holds _workspaceSyncSyncRoot for the whole dialog, so sync events arriving meanwhile are
		/// queued rather than run. A changed provider is written to settings, or removed when it is
		/// now null, and settings failures are ignored.
		/// </summary>
		public void ShowConfigurationUI(WorkspaceSyncConfigurationParameters parameters)
		{
			_shellService.Value.SetWaitCursor();

			lock (_workspaceSyncSyncRoot)
			{
				Guid? previousSynchronizationProvider = _workspaceSyncService.SyncProviderID;
				bool hasSynchronized = false;

				if (!parameters.CancelSynchronization)
				{
					ModifySynchronizationProvider(parameters, out hasSynchronized);
				}
				else
				{
					ClearSynchronizationProvider(parameters);
				}

				if (previousSynchronizationProvider != _workspaceSyncService.SyncProviderID)
				{
					previousSynchronizationProvider = _workspaceSyncService.SyncProviderID;

					try
					{
						ISettingsEditor settingsEditor = _settingsService.EditSettings();

						if (previousSynchronizationProvider != null)
							settingsEditor.SetValue(ResourceStrings.GetResourceText(461343069), previousSynchronizationProvider.Value);
						else
							settingsEditor.RemoveValue(ResourceStrings.GetResourceText(461343069));

						settingsEditor.Save();
					}
					catch (Exception)
					{
					}
				}

				lock (_eventBindingSyncRoot)
				{
					Guid? queuedSyncProviderID = _queuedSyncProviderID;
					_queuedSyncProviderID = null;

					// A download or merge has already replaced the solution, so SolutionChanged is
					// raised and any queued request is dropped. Otherwise a queued request runs
					// only if it came from the provider now selected.
					if (hasSynchronized)
					{
						OnSolutionChanged();
						return;
					}

					if (queuedSyncProviderID != null)
					{
						if (queuedSyncProviderID == _workspaceSyncService.SyncProviderID)
							SynchronizeDirectory();
					}
				}
			}
		}

		/// <summary>
		/// Returns the provider's display name from its metadata, or null when no registered
		/// provider has that ID.
		/// </summary>
		string GetSynchronizationProviderName(Guid providerID)
		{
			var foundProvider = _synchronizedStorageService.Value.Providers.FirstOrDefault(provider => (provider.ID == providerID));

			if (foundProvider != null)
			{
				return (string)foundProvider.Metadata[ResourceStrings.GetResourceText(461343160)];
			}

			return null;
		}

		/// <summary>
		/// Lists the supported and available providers in their set order, and returns early when
		/// no provider is chosen. It also returns when the same provider is kept and its
		/// configuration change flag is not true; a null flag counts as unchanged. Otherwise it
		/// fetches the remote solution, picks an action, may offer encryption, and applies the
		/// action. It reports through hasSynchronized whether the solution was replaced or merged.
		/// </summary>
		void ModifySynchronizationProvider(WorkspaceSyncConfigurationParameters parameters, out bool hasSynchronized)
		{
			hasSynchronized = false;

			Guid[] supportedProviderIDs = _workspaceSyncService.SupportedProviders;

			Guid[] availableProviderIDs = _synchronizedStorageService.Value.Providers
				.Where(provider => supportedProviderIDs.Contains(provider.ID) && provider.IsAvailable())
				.OrderBy(DelegateCache.Instance.GetProviderOrder)
				.Select(DelegateCache.Instance.GetProviderID)
				.ToArray();

			var previousSynchronizationProviderID = _workspaceSyncService.SyncProviderID;
			WorkspaceSyncOptionsUIParameters uiParameters = new WorkspaceSyncOptionsUIParameters
			{
				AvailableProviderIDs = availableProviderIDs,
				SelectedProviderID = previousSynchronizationProviderID,
				DialogOwner = parameters.DialogOwner
			};

			_workspaceSyncUIService.Value.ShowSyncOptionsUI(uiParameters);

			if (uiParameters.SelectedProviderID == null || (uiParameters.SelectedProviderID == previousSynchronizationProviderID && uiParameters.SelectedProviderConfigurationChanged != true))
				return;

			previousSynchronizationProviderID = uiParameters.SelectedProviderID;

			Solution2 remoteSolution = null;
			Solution2 localSolution = GetSolution();
			OperationResult operationResult = null;
			bool sync = false;
			SyncAction syncOrder = SyncAction.None;

			_operationService.Value.ShowOperationUI<object>(new OperationParameters<object>
			{
				CustomTitle = ResourceStrings.GetResourceText(461343150),
				CustomDescription = ResourceStrings.GetResourceText(461342784),
				DialogOwner = parameters.DialogOwner,
				Worker = delegate
				{
					Task<OperationResult> task = _workspaceSyncService.FetchSolutionAsync(previousSynchronizationProviderID.Value);
					task.Wait();

					operationResult = task.Result;
					return null;
				},

				StoppedCallback = delegate(OperationStopEventArgs<object> operationParameters)
				{
					if (operationParameters.IsCancelled)
					{
						sync = false;
						syncOrder = SyncAction.None;
					}
				}
			});

			// A null result means the fetch worker did not finish, so the change is abandoned
			// without switching provider.
			if (operationResult == null)
				return;

			SolutionLoadResult loadSolutionContext = null;

			// A failed fetch leaves remoteSolution null, which takes the Upload branch below.
			if (operationResult.Succeeded)
			{
				loadSolutionContext = operationResult.Value;
				remoteSolution = loadSolutionContext.Solution;
			}

			if (loadSolutionContext != null && (loadSolutionContext.Flags & LoadResultFlags.Cancelled) == LoadResultFlags.Cancelled)
				return;

			// Remote missing or blank leads to Upload, and a blank local copy with a non-blank
			// remote leads to Download. When both have content, copies written by this
			// installation with a local update time go to the newer side. Any other pair goes
			// through DiffTest: a difference asks the user, and no difference downloads.
			if (remoteSolution != null && !IsBlank(remoteSolution))
			{
				if (localSolution != null && !IsBlank(localSolution))
				{
					Guid? remoteSynchronizationOriginatorID;
					DateTime? remoteUpdateDateTimeUtc;

					lock (remoteSolution.Annotations.SyncRoot)
					{
						remoteSynchronizationOriginatorID = remoteSolution.Annotations.GetValueOrDefault<Guid?>(ResourceStrings.GetResourceText(461343880));
						remoteUpdateDateTimeUtc = remoteSolution.Annotations.GetValueOrDefault<DateTime?>(ResourceStrings.GetResourceText(461343911));
					}

					bool testForEquality = true;

					// The remote copy was written by this installation, so the newer timestamp wins.
					if (remoteSynchronizationOriginatorID == _workspaceSyncService.GetSynchronizationOriginatorID())
					{
						DateTime? localUpdateDateTimeUtc;

						lock (localSolution.Annotations.SyncRoot)
						{
							localUpdateDateTimeUtc = localSolution.Annotations.GetValueOrDefault<DateTime?>(ResourceStrings.GetResourceText(461343911));
						}

						if (localUpdateDateTimeUtc != null)
						{
							if (remoteUpdateDateTimeUtc == null)
							{
								syncOrder = SyncAction.Upload;
							}
							else
							{
								// Worked example: a local time of 10:05 and a remote time of 10:00
								// give Upload; equal times give Download, because the test is
								// strictly greater.
								syncOrder = ((localUpdateDateTimeUtc.Value > remoteUpdateDateTimeUtc.Value) ? (SyncAction.Upload) : (SyncAction.Download));
							}

							testForEquality = false;
						}
					}

					if (testForEquality)
					{
						if (_projectService.DiffTest(remoteSolution, localSolution))
						{
							sync = true;
						}
						else
						{
							syncOrder = SyncAction.Download;
						}
					}
				}
				else
				{
					syncOrder = SyncAction.Download;
				}
			}
			else
			{
				syncOrder = SyncAction.Upload;
			}

			if (sync)
			{
				WorkspaceSyncConflictUIParameters syncConflictUIParameters = new WorkspaceSyncConflictUIParameters
				{
					DialogOwner = parameters.DialogOwner,
					Type = WorkspaceSyncConflictType.LocalAndRemoteChanges,
					ProviderName = GetSynchronizationProviderName(previousSynchronizationProviderID.Value)
				};

				_workspaceSyncUIService.Value.ShowSyncConflictUI(syncConflictUIParameters);

				// Closing the conflict dialog without a resolution leaves None, so nothing
				// changes.
				syncOrder = SyncAction.None;

				if (syncConflictUIParameters.Resolution != null)
				{
					switch (syncConflictUIParameters.Resolution.Value)
					{
						case WorkspaceSyncConflictResolution.UseRemote:
							syncOrder = SyncAction.Download;
							break;
						case WorkspaceSyncConflictResolution.UseLocal:
							syncOrder = SyncAction.Upload;
							break;
						case WorkspaceSyncConflictResolution.Merge:
							syncOrder = SyncAction.Merge;
							break;
					}
				}
			}

			if (syncOrder == SyncAction.None)
				return;

			SecureString password = null;

			// An unencrypted local solution triggers an offer to set a password, made on the shell
			// thread; declining leaves password null and the sync goes ahead unencrypted.
			if (!localSolution.HasPassword)
			{
				_shellService.Value.Invoke(delegate
				{
					if (_messageBoxService.Value.Show(parameters.DialogOwner, ResourceStrings.GetResourceText(461344673), ResourceStrings.GetResourceText(461344363), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
					{
						WorkspaceEncryptionConfigurationParameters encryptionParameters = new WorkspaceEncryptionConfigurationParameters
						{
							DialogOwner = parameters.DialogOwner
						};

						ModifySolutionPasswordConfiguration(localSolution, encryptionParameters, out password, ResourceStrings.GetResourceText(461344363), ResourceStrings.GetResourceText(461344267));
					}
				});
			}

			bool hasSynchronizedOut = false;

			_operationService.Value.ShowOperationUI<object>(new OperationParameters<object>
			{
				CustomTitle = ResourceStrings.GetResourceText(461343150),
				CustomDescription = ResourceStrings.GetResourceText(461342784),
				DialogOwner = parameters.DialogOwner,
				Worker = delegate
				{
					Guid? preSynchronizationProvider = _workspaceSyncService.SyncProviderID;

					try
					{
						// Works under both locks, so no save or replacement runs between setting
						// the password, switching provider and applying the action.
						lock (_saveSyncRoot)
						{
							lock (_syncRoot)
							{
								if (password != null)
									_solution.SetPassword(password);

								_workspaceSyncService.SetSynchronizationProvider(previousSynchronizationProviderID.Value);

								switch (syncOrder)
								{
									case SyncAction.Upload:
										// A new password needs the local file rewritten too, so
										// the copy is saved before it is uploaded; otherwise only
										// the upload is needed.
										if (password == null)
											UploadSolution(_solution, false);
										else
											SaveAndUploadSolution();

										break;
									case SyncAction.Download:
										bool rewritePassword = false;

										// The downloaded copy takes the new password, or the local
										// one when only one side is encrypted. Because the copy
										// then differs from what the remote stores, it is uploaded
										// again after the replacement.
										if (password != null)
										{
											remoteSolution.SetPassword(password);

											rewritePassword = true;
										}
										else if (_solution.HasPassword != remoteSolution.HasPassword)
										{
											remoteSolution.SetPassword(_solution.GetPassword());
											rewritePassword = true;
										}

										ReplaceSolution(remoteSolution, false);

										hasSynchronizedOut = true;

										if (rewritePassword)
										{
											UploadSolution(remoteSolution, false);
										}

										break;

									case SyncAction.Merge:
										_projectService.Merge(remoteSolution, _solution);
										SaveAndUploadSolution();
										hasSynchronizedOut = true;
										break;
								}

								if (password != null)
								{
									lock (_passwordCache)
									{
										_passwordCache[_solution.ID] = password;
									}
								}
							}
						}
					}
					catch
					{
						// Any failure restores the provider active before the worker ran, then
						// rethrows to the operation UI.
						_workspaceSyncService.SetSynchronizationProvider(preSynchronizationProvider);
						throw;
					}

					return null;
				}
			});

			hasSynchronized = hasSynchronizedOut;
		}

		/// <summary>
		/// A solution with no root folder, or a root with no descendants at all, counts as blank.
		/// </summary>
		static bool IsBlank(ISolution solution)
		{
			return solution.RootFolder == null || solution.RootFolder.DescendantItems.FirstOrDefault() == null;
		}

		/// <summary>
		/// Asks for confirmation with a warning that defaults to No. It then removes the stored
		/// sync stamp, saving only if there was one, and clears the provider. With no stamp stored,
		/// the startup check syncs again once a provider is set.
		/// </summary>
		void ClearSynchronizationProvider(WorkspaceSyncConfigurationParameters parameters)
		{
			bool shouldRemove = false;

			_shellService.Value.Invoke(delegate
			{
				shouldRemove = _messageBoxService.Value.Show(parameters.DialogOwner, ResourceStrings.GetResourceText(461344457), ResourceStrings.GetResourceText(461344363), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes;
			});

			if (!shouldRemove)
				return;

			_operationService.Value.ShowOperationUI<object>(new OperationParameters<object>
			{
				CustomTitle = ResourceStrings.GetResourceText(461343150),
				DialogOwner = parameters.DialogOwner,
				Worker = delegate
				{
					lock (((ICollection)GetPropertyStore()).SyncRoot)
					{
						if (((IDictionary<string, object>)GetPropertyStore()).Remove(ResourceStrings.GetResourceText(461344392)))
							GetPropertyStore().Save();
					}

					_workspaceSyncService.SetSynchronizationProvider(null);

					return null;
				}
			});
		}

		#endregion

		#region Encryption

		/// <summary>
		/// A null newPassword here means encryption was turned off. The cache then stores null, and
		/// the password manager entry is cleared. A non-null password is cached but not persisted
		/// here.
		/// </summary>
		public void ShowConfigurationUI(WorkspaceEncryptionConfigurationParameters parameters)
		{
			SecureString newPassword;

			if (!ModifySolutionPasswordConfiguration(_solution, parameters, out newPassword, null, null))
				return;

			lock (_syncRoot)
			{
				_solution.SetPassword(newPassword);
			}

			lock (_passwordCache)
			{
				_passwordCache[_solution.ID] = newPassword;
			}

			if (newPassword == null)
			{
				_passwordManagerService.Value.SetPassword(GetPasswordCacheKey(_solution.ID), null);
			}

			_workspaceUIService.Value.ShowSaveUI();
		}

		/// <summary>
		/// Returns true when the user chose a result: turning encryption off gives a null password,
		/// and an accepted dialog gives the new one. Declining while changing an existing password,
		/// or with no decline message, returns false. Otherwise the decline message asks whether to
		/// give up: Yes returns false and No reopens the password dialog. The title override
		/// applies to the message boxes only.
		/// </summary>
		bool ModifySolutionPasswordConfiguration(ISolution targetSolution, WorkspaceEncryptionConfigurationParameters parameters, out SecureString newPassword, string titleOverride, string declineMessage)
		{
			newPassword = null;

			if (parameters.TurnOffEncryption)
			{
				bool wasDialogAccepted = false;

				// The warning text differs depending on whether a synchronization provider is
				// active.
				string message = _workspaceSyncService.IsActive ? ResourceStrings.GetResourceText(461342766) : ResourceStrings.GetResourceText(461342824);

				_shellService.Value.Invoke(delegate
				{
					wasDialogAccepted = _messageBoxService.Value.Show(parameters.DialogOwner, message, titleOverride ?? ResourceStrings.GetResourceText(461344416), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes;
				});

				if (!wasDialogAccepted)
					return false;
			}
			else
			{
				bool hasPassword = targetSolution.HasPassword;

				string invitationText = hasPassword ? ResourceStrings.GetResourceText(461343514) : ResourceStrings.GetResourceText(461343563);

				PasswordCreateParameters passwordParameters = new PasswordCreateParameters
				{
					DialogOwner = parameters.DialogOwner,
					IsChangingPassword = hasPassword,
					TitleOverride = ResourceStrings.GetResourceText(461344416),
					InvitationText = invitationText
				};

				bool retryDeclined;

				do
				{
					if (_passwordService.Value.ShowCreateOrEditPasswordUI(passwordParameters))
					{
						newPassword = passwordParameters.NewPassword;
						return true;
					}

					if (hasPassword || string.IsNullOrEmpty(declineMessage))
						return false;

					retryDeclined = false;

					_shellService.Value.Invoke(delegate
					{
						retryDeclined = _messageBoxService.Value.Show(parameters.DialogOwner, declineMessage, titleOverride ?? ResourceStrings.GetResourceText(461344416), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes;
					});
				}
				while (!retryDeclined);

				return false;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// ModifySynchronizationProvider starts from None and returns without changes if it is
		/// still None after the decision and conflict steps.
		/// </summary>
		enum SyncAction
		{
			Upload,
			Download,
			Merge,
			None
		}

		[Serializable]
		sealed partial class DelegateCache
		{
			/// <summary>
			/// Shared instance whose methods serve as LINQ selectors for project slice IDs,
			/// provider order and provider IDs.
			/// </summary>
			public static readonly DelegateCache Instance = new DelegateCache();
		}

		sealed partial class LoadFailureContext
		{
			public WorkspaceManager Manager;
			/// <summary>
			/// Holds the startup read error, so ShowReadError can run on the shell thread and the
			/// same exception can be rethrown.
			/// </summary>
			public Exception Failure;
		}

		sealed partial class SolutionPathContext
		{
			public WorkspaceManager Manager;
			public string Path;
		}

		sealed partial class StreamLoadContext
		{
			public WorkspaceManager Manager;
			public Stream Stream;
		}

		sealed partial class PasswordLoopContext
		{
			public int Attempts;
			public WorkspaceManager Manager;
			public bool RememberPassword;
			public LoadOptions LoadOptions;
			/// <summary>
			/// The solution that was current when the loop started; the loaded solution takes its
			/// password unless a new one was applied.
			/// </summary>
			public Solution2 PreviousSolution;
			public bool Cancelled;
			public bool PersistPassword;
			public bool ApplyToCurrentSolution;
		}

		sealed partial class PasswordAttemptContext
		{
			/// <summary>
			/// Read after each load; null means this attempt supplied no password.
			/// </summary>
			public SecureString Password;
			public PasswordLoopContext Loop;
		}

		sealed partial class AnnotationSaveContext
		{
			public WorkspaceManager Manager;
			public Solution2 Solution;
			/// <summary>
			/// Token written to the upload annotation by UploadSolution for this save.
			/// </summary>
			public string Token;
		}
	}
}

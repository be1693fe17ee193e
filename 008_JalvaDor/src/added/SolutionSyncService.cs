// Missing from the first commit: the workspace sync engine that WorkspaceManager drives. The workspace file is kept in
// the application folder of a synced folder (ILocalSynchronizedStorage, e.g. a cloud drive). Its stamp (a hash of the
// file) tells whether the remote copy changed; the originator ID and update time say which installation wrote it last.
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using JalvaDor.Contracts.Data.Storage.Synchronized;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Settings;
using JalvaDor.Contracts.Workspace;

namespace Services
{
    [Export]
    internal sealed class SolutionSyncService : IDisposable
    {
        const string OriginatorSettingKey = "Workspace.SyncOriginatorID";

        [Import]
        Lazy<ISynchronizedStorageService> _synchronizedStorageService;

        [Import]
        Lazy<IProjectService> _projectService;

        [Import]
        Lazy<WorkspaceManager> _workspaceManager;

        [Import]
        Lazy<ISettingsService> _settingsService;

        readonly object _syncRoot = new object();
        EventHandler _synchronized;
        FileSystemWatcher _watcher;
        Guid? _originatorID;

        static string Text(int id) => ResourceStrings.GetResourceText(id);

        public Guid? SyncProviderID { get; private set; }

        public bool IsActive => SyncProviderID != null && GetStorage(SyncProviderID.Value) != null;

        /// <summary>The synced folders the workspace can be kept in.</summary>
        public Guid[] SupportedProviders =>
            _synchronizedStorageService.Value.Providers.OfType<ILocalSynchronizedStorage>().Select(p => p.ID).ToArray();

        ILocalSynchronizedStorage GetStorage(Guid providerID) =>
            _synchronizedStorageService.Value.Providers.OfType<ILocalSynchronizedStorage>()
                .FirstOrDefault(p => p.ID == providerID && p.IsAvailable());

        string GetRemotePath(Guid providerID)
        {
            var storage = GetStorage(providerID);
            if (storage == null)
                throw new InvalidOperationException("The synced folder is not available.");
            return Path.Combine(storage.GetAppDataPath(), Text(461343103));
        }

        public void SetSynchronizationProvider(Guid? providerID)
        {
            lock (_syncRoot)
            {
                SyncProviderID = providerID;
                _watcher?.Dispose();
                _watcher = null;
                if (providerID == null || GetStorage(providerID.Value) == null)
                    return;

                var path = GetRemotePath(providerID.Value);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                _watcher = new FileSystemWatcher(Path.GetDirectoryName(path), Path.GetFileName(path));
                _watcher.Changed += OnRemoteChanged;
                _watcher.Created += OnRemoteChanged;
                _watcher.Renamed += OnRemoteChanged;
                _watcher.EnableRaisingEvents = true;
            }
        }

        void OnRemoteChanged(object sender, FileSystemEventArgs e) => _synchronized?.Invoke(this, EventArgs.Empty);

        public void RegisterSynchronizedHandler(EventHandler handler) => _synchronized += handler;

        /// <summary>This installation's ID, written into the workspaces it uploads.</summary>
        public Guid? GetSynchronizationOriginatorID()
        {
            lock (_syncRoot)
            {
                if (_originatorID != null) return _originatorID;
                Guid id;
                if (!_settingsService.Value.TryGetValue(OriginatorSettingKey, out id) || id == Guid.Empty)
                {
                    id = Guid.NewGuid();
                    var editor = _settingsService.Value.EditSettings();
                    editor.SetValue(OriginatorSettingKey, id);
                    editor.Save();
                }
                return _originatorID = id;
            }
        }

        static string GetStamp(byte[] data)
        {
            using (var sha = SHA1.Create())
                return Convert.ToBase64String(sha.ComputeHash(data));
        }

        /// <summary>The stamp of the synced copy; null when there is none.</summary>
        public string GetRemoteSolutionStamp()
        {
            var providerID = SyncProviderID;
            if (providerID == null) return null;
            var path = GetRemotePath(providerID.Value);
            return File.Exists(path) ? GetStamp(File.ReadAllBytes(path)) : null;
        }

        /// <summary>Reads the synced copy of the current provider; CreateNew when there is none yet.</summary>
        public SolutionLoadResult GetSynchronizingSolution()
        {
            var providerID = SyncProviderID;
            return providerID == null ? null : Fetch(providerID.Value, WorkspaceLoadingContext.AttemptingSyncOpen);
        }

        public Task<OperationResult> FetchSolutionAsync(Guid providerID) => Task.Run(() =>
        {
            try
            {
                var result = Fetch(providerID, WorkspaceLoadingContext.AttemptingSyncOverwrite);
                if ((result.Flags & LoadResultFlags.CreateNew) != 0) result = new SolutionLoadResult();
                return new OperationResult { Succeeded = true, Value = result };
            }
            catch (Exception)
            {
                return new OperationResult();
            }
        });

        SolutionLoadResult Fetch(Guid providerID, WorkspaceLoadingContext context)
        {
            var path = GetRemotePath(providerID);
            if (!File.Exists(path))
                return new SolutionLoadResult { Flags = LoadResultFlags.CreateNew };

            var data = File.ReadAllBytes(path);
            var result = _workspaceManager.Value.LoadSolutionFromStream(new MemoryStream(data), new LoadOptions { Context = context });
            var solution = result.Solution;
            if (solution != null)
            {
                lock (solution.Annotations.SyncRoot)
                {
                    solution.Annotations.SetAnnotation(Text(461344616), GetStamp(data));
                    if (Guid.TryParse(solution.GetProperty(Text(461343880)), out var originator))
                        solution.Annotations.SetAnnotation(Text(461343880), (Guid?)originator);
                    if (DateTime.TryParse(solution.GetProperty(Text(461343911)), null, System.Globalization.DateTimeStyles.RoundtripKind, out var updated))
                        solution.Annotations.SetAnnotation(Text(461343911), (DateTime?)updated);
                }
            }
            return result;
        }

        /// <summary>Writes the solution to the synced folder and stamps it.</summary>
        public Task StoreSolutionAsync(ISolution solution, bool overwrite) => Task.Run(() =>
        {
            var providerID = SyncProviderID;
            if (providerID == null) return;
            var path = GetRemotePath(providerID.Value);
            var solution2 = (Solution2)solution;

            DateTime? updated;
            lock (solution.Annotations.SyncRoot)
                updated = solution.Annotations.GetValueOrDefault<DateTime?>(Text(461343911)) ?? DateTime.UtcNow;
            solution2.SetProperty(Text(461343880), GetSynchronizationOriginatorID().ToString());
            solution2.SetProperty(Text(461343911), updated.Value.ToString("o"));

            var stream = new MemoryStream();
            _projectService.Value.SaveSolution(solution, stream);
            var data = stream.ToArray();
            if (!overwrite && File.Exists(path)) return;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);

            lock (solution.Annotations.SyncRoot)
                solution.Annotations.SetAnnotation(Text(461344616), GetStamp(data));
        });

        public void Dispose() => _watcher?.Dispose();
    }
}

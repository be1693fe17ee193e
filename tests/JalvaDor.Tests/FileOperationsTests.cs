using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Core;
using Xunit;

namespace JalvaDor.Tests
{
    // Copy, move, delete, rename and create directories between two temporary local folders, through the composed services.
    public sealed class FileOperationsTests : IDisposable
    {
        readonly ChassisService chassis = TestHost.Compose();
        readonly IComponentCompositionService composition;
        readonly IFileSystemProvider local;
        readonly string root, a, b;
        readonly List<string> asked = new List<string>();
        readonly List<Exception> errors = new List<Exception>();

        public FileOperationsTests()
        {
            root = Path.Combine(Path.GetTempPath(), "jd-fileops-" + Guid.NewGuid().ToString("N"));
            a = Directory.CreateDirectory(Path.Combine(root, "a")).FullName;
            b = Directory.CreateDirectory(Path.Combine(root, "b")).FullName;
            composition = chassis.ComponentCompositionService;
            local = composition.Resolve<ILocalFileSystemService>().GetProvider();
        }

        public void Dispose()
        {
            chassis.Dispose();
            Directory.Delete(root, true);
        }

        IFileBulkOperationsService Bulk => composition.Resolve<IFileBulkOperationsService>();

        static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        // a/tree/x.txt, a/tree/sub/y.txt, a/tree/empty/; b/tree/x.txt already there.
        void MakeTree()
        {
            Write(Path.Combine(a, "tree", "x.txt"), "new x");
            Write(Path.Combine(a, "tree", "sub", "y.txt"), "y");
            Directory.CreateDirectory(Path.Combine(a, "tree", "empty"));
            Write(Path.Combine(b, "tree", "x.txt"), "old x");
        }

        UniformBulkCopyOrMoveParameters CopyOrMove(UniformBulkOperationType type, params string[] sources) => new UniformBulkCopyOrMoveParameters
        {
            OperationType = type,
            SourceProject = local.Project,
            TargetProject = local.Project,
            SourceFilesNodeIDsHint = sources,
            SourceBaseContainerNodeID = a,
            TargetBaseContainerNodeID = b,
            ValidateSourceItemsBaseContainer = true
        };

        // Runs preparation and operation to the end, answering the questions as the UI would.
        FileBulkOperationControllerStopEventArgs Run(IFileBulkOperationPreparationAgent builder,
            FileBulkOperationFileAlreadyExistsResolution existing = FileBulkOperationFileAlreadyExistsResolution.Skip,
            FileBulkOperationErrorResolution error = FileBulkOperationErrorResolution.Cancel)
        {
            var controller = Bulk.GetBulkOperationController(builder);
            var stopped = new TaskCompletionSource<FileBulkOperationControllerStopEventArgs>();
            controller.PhaseChanging += (s, e) =>
            {
                if (e.NewPhase != FileBulkOperationControllerPhases.Operation)
                    return;
                var agent = controller.GetOperationAgent();
                agent.FileAlreadyExists += (s2, e2) => { asked.Add(e2.Operation.TargetLocation.FileSystemNodeID); e2.Resolution = existing; };
                agent.ErrorOccured += (s2, e2) => { errors.Add(e2.Exception); e2.Resolution = error; };
            };
            controller.Stopped += (s, e) => stopped.TrySetResult(e);
            controller.Start();
            Assert.True(stopped.Task.Wait(TimeSpan.FromSeconds(30)), "the operation did not stop");
            Assert.False(controller.IsRunning);
            return stopped.Task.Result;
        }

        [Fact]
        public void CopyFolderTreeSkipsTheExistingTargetFile()
        {
            MakeTree();
            var e = Run(Bulk.GetUniformCopyOrMoveFileListBuilder(CopyOrMove(UniformBulkOperationType.Copy, Path.Combine(a, "tree"))));

            Assert.Equal(FileBulkOperationControllerStopReason.Completed, e.Reason);
            Assert.Equal(new[] { Path.Combine(b, "tree", "x.txt") }, asked);
            Assert.Equal("old x", File.ReadAllText(Path.Combine(b, "tree", "x.txt")));
            Assert.Equal("y", File.ReadAllText(Path.Combine(b, "tree", "sub", "y.txt")));
            Assert.True(Directory.Exists(Path.Combine(b, "tree", "empty")));
            Assert.True(File.Exists(Path.Combine(a, "tree", "sub", "y.txt")));
        }

        // The default list, the one used between two different storages: files moved, folders made, source folders removed.
        [Fact]
        public void MoveFolderTreeKeepsTheSkippedSource()
        {
            MakeTree();
            var e = Run(Bulk.GetDefaultUniformCopyOrMoveFileListBuilder(CopyOrMove(UniformBulkOperationType.Move, Path.Combine(a, "tree"))));

            Assert.Equal(FileBulkOperationControllerStopReason.Completed, e.Reason);
            Assert.Single(asked);
            Assert.Equal("old x", File.ReadAllText(Path.Combine(b, "tree", "x.txt")));
            Assert.Equal("y", File.ReadAllText(Path.Combine(b, "tree", "sub", "y.txt")));
            Assert.True(Directory.Exists(Path.Combine(b, "tree", "empty")));
            Assert.False(Directory.Exists(Path.Combine(a, "tree", "sub")));
            Assert.Equal("new x", File.ReadAllText(Path.Combine(a, "tree", "x.txt")));
        }

        // A move under a new name takes the files from the source folder itself.
        [Fact]
        public void MoveUnderANewNameTakesTheSourceFiles()
        {
            MakeTree();
            var p = CopyOrMove(UniformBulkOperationType.Move, Path.Combine(a, "tree"));
            p.NewNodeNamesBySourceID[Path.Combine(a, "tree")] = "moved";
            var e = Run(Bulk.GetUniformCopyOrMoveFileListBuilder(p));

            Assert.Equal(FileBulkOperationControllerStopReason.Completed, e.Reason);
            Assert.Equal("y", File.ReadAllText(Path.Combine(b, "moved", "sub", "y.txt")));
            Assert.False(File.Exists(Path.Combine(a, "tree", "sub", "y.txt")));
        }

        // Overwrite replaces the target file; Cancel at the question stops the copy.
        [Theory]
        [InlineData(FileBulkOperationFileAlreadyExistsResolution.Overwrite, FileBulkOperationControllerStopReason.Completed, "new x")]
        [InlineData(FileBulkOperationFileAlreadyExistsResolution.Cancel, FileBulkOperationControllerStopReason.Canceled, "old x")]
        public void AnswerToTheExistingTargetFile(FileBulkOperationFileAlreadyExistsResolution answer, FileBulkOperationControllerStopReason reason, string x)
        {
            MakeTree();
            var e = Run(Bulk.GetUniformCopyOrMoveFileListBuilder(CopyOrMove(UniformBulkOperationType.Copy, Path.Combine(a, "tree"))), answer);

            Assert.Equal(reason, e.Reason);
            Assert.Equal(x, File.ReadAllText(Path.Combine(b, "tree", "x.txt")));
        }

        [Fact]
        public void FailureAnsweredSkipAllGoesOnAndCancelStops()
        {
            Write(Path.Combine(a, "tree", "x.txt"), "x");
            Write(Path.Combine(a, "f.txt"), "f");
            Write(Path.Combine(b, "tree"), "a file"); // a file stands where the folder must go
            Func<IFileBulkOperationPreparationAgent> copy = () => Bulk.GetUniformCopyOrMoveFileListBuilder(CopyOrMove(UniformBulkOperationType.Copy, Path.Combine(a, "tree"), Path.Combine(a, "f.txt")));

            Assert.Equal(FileBulkOperationControllerStopReason.Completed, Run(copy(), error: FileBulkOperationErrorResolution.SkipAll).Reason);
            Assert.Single(errors);
            Assert.Equal("f", File.ReadAllText(Path.Combine(b, "f.txt")));
            Assert.Equal("a file", File.ReadAllText(Path.Combine(b, "tree")));

            errors.Clear();
            File.Delete(Path.Combine(b, "f.txt"));
            Assert.Equal(FileBulkOperationControllerStopReason.Canceled, Run(copy(), error: FileBulkOperationErrorResolution.Cancel).Reason);
            Assert.Single(errors);
            Assert.False(File.Exists(Path.Combine(b, "f.txt")));
        }

        [Fact]
        public void FolderIsNotCopiedIntoItself()
        {
            MakeTree();
            var p = CopyOrMove(UniformBulkOperationType.Copy, Path.Combine(a, "tree"));
            p.TargetBaseContainerNodeID = Path.Combine(a, "tree", "sub");
            var e = Run(Bulk.CreateParametersValidationWrapperForUniformCopyOrMoveFileListBuilder(Bulk.GetUniformCopyOrMoveFileListBuilder(p)));

            Assert.Equal(FileBulkOperationControllerStopReason.Error, e.Reason);
            Assert.Equal(FileBulkOperationControllerPhases.Preparation, e.Phase);
            Assert.False(Directory.Exists(Path.Combine(a, "tree", "sub", "tree")));
        }

        [Fact]
        public void DeleteRemovesFilesAndFolders()
        {
            MakeTree();
            var p = new DeletionFileListBuilderParameters { Project = local.Project, FilesNodeIDs = new[] { Path.Combine(a, "tree", "sub"), Path.Combine(b, "tree", "x.txt") } };
            var e = Run(Bulk.GetDeletionFileListBuilder(p));

            Assert.Equal(FileBulkOperationControllerStopReason.Completed, e.Reason);
            Assert.False(Directory.Exists(Path.Combine(a, "tree", "sub")));
            Assert.False(File.Exists(Path.Combine(b, "tree", "x.txt")));
            Assert.True(File.Exists(Path.Combine(a, "tree", "x.txt")));
        }

        [Fact]
        public void RenameFolderAndFile()
        {
            MakeTree();
            var e = Run(Bulk.GetRenameFileListBuilder(new RenameFileListBuilderParameters { Project = local.Project, SourceFileNodeID = Path.Combine(a, "tree"), TargetFileNodeID = Path.Combine(a, "renamed") }));
            Assert.Equal(FileBulkOperationControllerStopReason.Completed, e.Reason);
            Assert.False(Directory.Exists(Path.Combine(a, "tree")));
            Assert.Equal("y", File.ReadAllText(Path.Combine(a, "renamed", "sub", "y.txt")));
            Assert.True(Directory.Exists(Path.Combine(a, "renamed", "empty")));

            e = Run(Bulk.GetRenameFileListBuilder(new RenameFileListBuilderParameters { Project = local.Project, SourceFileNodeID = Path.Combine(a, "renamed", "x.txt"), TargetFileNodeID = Path.Combine(a, "renamed", "z.txt") }));
            Assert.Equal(FileBulkOperationControllerStopReason.Completed, e.Reason);
            Assert.Equal("new x", File.ReadAllText(Path.Combine(a, "renamed", "z.txt")));
            Assert.False(File.Exists(Path.Combine(a, "renamed", "x.txt")));
        }

        [Fact]
        public void CreateDirectoryNamedOrNew()
        {
            var e = Run(Bulk.GetDirectoryCreationFileListBuilder(new DirectoryCreationParameters { Project = local.Project, ParentFileNodeID = b, DirectoryFileNodeID = Path.Combine(b, "made") }));
            Assert.Equal(FileBulkOperationControllerStopReason.Completed, e.Reason);
            Assert.True(Directory.Exists(Path.Combine(b, "made")));

            // Without a name the first free "new folder" name is taken, twice over.
            Run(Bulk.GetDirectoryCreationFileListBuilder(new DirectoryCreationParameters { Project = local.Project, ParentFileNodeID = b }));
            Run(Bulk.GetDirectoryCreationFileListBuilder(new DirectoryCreationParameters { Project = local.Project, ParentFileNodeID = b }));
            Assert.Equal(3, Directory.GetDirectories(b).Length);
        }

        FileOperationStopEventArgs RunSingle(Func<IFileOperationsService, FileOperationParameters, IFileOperationAgent> get, string name)
        {
            Write(Path.Combine(a, name), name);
            var agent = get(composition.Resolve<IFileOperationsService>(), new FileOperationParameters
            {
                OperationType = FileOperationType.Move,
                SourceLocation = new FileOperationLocation { Project = local.Project, FileSystemNodeID = Path.Combine(a, name) },
                TargetLocation = new FileOperationLocation { Project = local.Project, FileSystemNodeID = Path.Combine(b, name) }
            });
            var stopped = new TaskCompletionSource<FileOperationStopEventArgs>();
            agent.Stopped += (s, e) => stopped.TrySetResult(e);
            agent.Start();
            Assert.True(stopped.Task.Wait(TimeSpan.FromSeconds(30)));
            return stopped.Task.Result;
        }

        // The agent the factories pick, and the default move between storages (copy, then delete).
        [Fact]
        public void SingleFileMoveThroughTheFileOperationsService()
        {
            Assert.Equal(FileOperationStopReason.Success, RunSingle((service, p) => service.GetFileOperationAgent(p), "one.txt").Reason);
            Assert.Equal(FileOperationStopReason.Success, RunSingle((service, p) => service.GetDefaultMoveFileOperationAgent(p), "two.txt").Reason);
            Assert.Empty(Directory.GetFiles(a));
            Assert.Equal("one.txt", File.ReadAllText(Path.Combine(b, "one.txt")));
            Assert.Equal("two.txt", File.ReadAllText(Path.Combine(b, "two.txt")));
        }

        // A folder move that fails (a file stands at the target) leaves that file and the folder alone.
        [Fact]
        public void FailedFolderMoveKeepsTheTargetFile()
        {
            Write(Path.Combine(a, "dir", "in.txt"), "in");
            Write(Path.Combine(b, "dir"), "a file");
            var agent = composition.Resolve<IFileOperationsService>().GetFileOperationAgent(new FileOperationParameters
            {
                OperationType = FileOperationType.Move,
                SourceLocation = new FileOperationLocation { Project = local.Project, FileSystemNodeID = Path.Combine(a, "dir") },
                TargetLocation = new FileOperationLocation { Project = local.Project, FileSystemNodeID = Path.Combine(b, "dir") }
            });
            var stopped = new TaskCompletionSource<FileOperationStopEventArgs>();
            agent.Stopped += (s, e) => stopped.TrySetResult(e);
            agent.Start();
            Assert.True(stopped.Task.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(FileOperationStopReason.Failure, stopped.Task.Result.Reason);
            Assert.Equal("a file", File.ReadAllText(Path.Combine(b, "dir")));
            Assert.Equal("in", File.ReadAllText(Path.Combine(a, "dir", "in.txt")));
        }
    }
}

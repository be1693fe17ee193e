using System;
using System.IO;
using System.Runtime.InteropServices;

namespace JalvaDor.Contracts.Projects
{
    public interface IProjectService
    {
        IProject CreateProject(ISolutionFolder parent);

        ISolution CreateSolution();
        ISolution LoadSolution(string filePath, SolutionPasswordProvider passwordProvider = null);
        ISolution LoadSolution(Stream stream, SolutionPasswordProvider passwordProvider = null);
        void SaveSolution(ISolution solution);
        void SaveSolution(ISolution solution, Stream stream);
        void SaveSolution(ISolution solution, string filePath, bool createBackup);

        /// <summary>
        /// Converts <see cref="Guid"/> to its <see cref="string"/> representation.
        /// </summary>
        /// <param name="guid"><see cref="Guid"/> value.</param>
        string ConvertGuidToString(Guid guid);

        /// <summary>
        /// Converts <see cref="string"/> to <see cref="Guid"/>.
        /// </summary>
        /// <param name="s"><see cref="string"/> value.</param>
        Guid ConvertStringToGuid(string s);

        bool DiffTest(ISolution sourceSolution, ISolution targetSolution);

        bool Merge(ISolution sourceSolution, ISolution targetSolution);
    }
}

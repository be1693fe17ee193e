/*
 * Exports a helper that opens a given path through FileOpenHelper and does nothing when the path
 * is null or empty.
 */
using System.ComponentModel.Composition;

namespace App.Shell
{
    [Export]
    internal sealed class PathNavigator
    {
        private FileOpenHelper _fileOpenHelper = new FileOpenHelper();

        public void NavigateTo(string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            _fileOpenHelper.Open(path);
        }
    }
}

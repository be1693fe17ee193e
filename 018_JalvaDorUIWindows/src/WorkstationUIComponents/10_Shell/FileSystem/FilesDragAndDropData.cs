/*
 * Holds a serializable drag-and-drop payload of text, file paths and optional drop effects, each
 * stored and returned as given through paired get and set methods without checks.
 */
namespace JalvaDor.UI.Windows.FileSystem
{
    using System;
    using System.Windows;

    [Serializable]
    internal sealed class FilesDragAndDropData
    {
        private string _text;

        private string[] _files;

        /// <summary>
        /// Nullable, so a new instance reports no effects until SetEffects assigns them.
        /// </summary>
        private DragDropEffects? _effects;

        public string GetText()
        {
            return this._text;
        }

        public void SetText(string text)
        {
            this._text = text;
        }

        public string[] GetFiles()
        {
            return this._files;
        }

        public void SetFiles(string[] files)
        {
            this._files = files;
        }

        public DragDropEffects? GetEffects()
        {
            return this._effects;
        }

        public void SetEffects(DragDropEffects? effects)
        {
            this._effects = effects;
        }
    }
}

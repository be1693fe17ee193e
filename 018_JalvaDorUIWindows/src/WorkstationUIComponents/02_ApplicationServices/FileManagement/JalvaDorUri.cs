namespace JalvaDor.UI.Windows.FileManagement
{
    /// <summary>
    /// Represents a path together with the separator character used in it.
    /// </summary>
    public sealed class JalvaDorUri
    {
        private string _path;
        private char _separatorChar;
        private string _name;

        /// <summary>
        /// Initializes a new instance of the <see cref="JalvaDorUri"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="separatorChar">The separator char.</param>
        public JalvaDorUri(string path, char separatorChar)
        {
            this.Initialize(path, separatorChar);
        }

        private void Initialize(string path, char separatorChar)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new System.InvalidOperationException("path is empty or null.");
            }

            // GetAlternativeSeparatorChar assumes only these two characters, so this check must
            // come before FixPathForOS.
            if (separatorChar != '\\' && separatorChar != '/')
            {
                throw new System.InvalidOperationException("separator is not a valid character");
            }

            // The path is normalized before it is stored, so Path never holds the other separator
            // and has at most one fewer trailing separator than given.
            this.Initialize(FixPathForOS(path, separatorChar));
            this.Initialize(separatorChar);
            // A one-character path, including a lone separator root, is its own name.
            if (this.Path.Length == 1)
            {
                this.Name = this.Path;
                return;
            }

            int start = this.Path.LastIndexOf(this.SeparatorChar);
            if (start < 0)
            {
                this.Name = this.Path;
            }
            else
            {
                if (start < (this.Path.Length - 1))
                {
                    this.Name = this.Path.Substring(start + 1);
                }
                else
                {
                    // Reached only when the input ended in two or more separators: "a//" is
                    // trimmed to "a/", and Name becomes "/".
                    this.Name = this.Path.Substring(start);
                }
            }
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        public string Path
        {
            get
            {
                return this._path;
            }
        }

        private void Initialize(string path)
        {
            this._path = path;
        }

        /// <summary>
        /// Gets the separator character.
        /// </summary>
        public char SeparatorChar
        {
            get
            {
                return this._separatorChar;
            }
        }

        private void Initialize(char separatorChar)
        {
            this._separatorChar = separatorChar;
        }

        /// <summary>
        /// Gets the name of the last path segment.
        /// </summary>
        public string Name
        {
            get
            {
                return this._name;
            }

            private set
            {
                this._name = value;
            }
        }

        private static char GetAlternativeSeparatorChar(char separatorChar)
        {
            return separatorChar == '\\' ? '/' : '\\';
        }

        private static string FixPathForOS(string path, char separatorChar)
        {
            // Fix path for OS in general
            var alternativeSeperatorChar = GetAlternativeSeparatorChar(separatorChar);
            // With '\\', "C:/dir\\file" becomes "C:\\dir\\file".
            path = path.Replace(alternativeSeperatorChar, separatorChar);

            // Remove trailing separator unless the path is a single separator
            if (path.Length > 1 && path[path.Length - 1] == separatorChar)
            {
                // Only one trailing separator is removed.
                path = path.Substring(0, path.Length - 1);
            }

            return path;
        }

        /// <summary>
        /// Gets the parent of the current <see cref="JalvaDorUri"/>.
        /// </summary>
        /// <returns><see cref="JalvaDorUri"/> containing information about the
        /// full path to the entity. Returns null if there is no parent.</returns>
        public JalvaDorUri GetParentUri()
        {
            string parentFullPath = this.Path;
            int lastIndexOfSeparator = parentFullPath.LastIndexOf(this.SeparatorChar);
            if (lastIndexOfSeparator == -1)
            {
                return null;
            }

            if (parentFullPath.Length == 1)
            {
                // We're dealing with a drive or other root path
                return null;
            }

            // A separator at index 0, as in "/a", means the parent is the root "/".
            if (lastIndexOfSeparator > 0)
            {
                parentFullPath = parentFullPath.Substring(0, lastIndexOfSeparator);
            }
            else
            {
                parentFullPath = parentFullPath.Substring(0, 1);
            }

            // Parent paths go back through the constructor, so the same normalization and Name
            // rules apply. "a/b" gives "a", and "a" then has no parent.
            return new JalvaDorUri(
                parentFullPath,
                this.SeparatorChar);
        }
    }
}

/*
 * Lazily yields each file-system node whose name matches a search pattern, paired with the part of
 * the name to highlight. HighlightedNodeSet is a hand-written iterator. GetEnumerator hands out
 * either the instance itself or a fresh one, copying the node and pattern arguments in. MoveNext
 * builds a case-insensitive regex on its first call, then walks the node enumerator and suspends
 * after each match. The state field drives everything: -2 lets an instance serve as its own
 * enumerator, 0 is not started, -3 is enumerating, 1 is suspended after a yield and -1 is
 * finished.
 */
namespace Dialogs
{
    internal sealed partial class FileSystemView : System.Windows.Controls.UserControl, JalvaDor.Contracts.Files.FileSystem.UI.IFileSystemUI, JalvaDor.Contracts.Shell.Clipboard.IClipboardSupportAgent, JalvaDor.Windows.Contracts.UI.Input.IFocusScope, JalvaDor.Windows.Contracts.UI.Files.IWindowsFileSystemUI, System.Windows.Markup.IComponentConnector
    {
        private sealed partial class HighlightedNodeSet : System.Collections.Generic.IEnumerable<System.Tuple<JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemNode, JalvaDor.UI.Windows.Presentation.Controls.TextHighlightSegment>>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<System.Tuple<JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemNode, JalvaDor.UI.Windows.Presentation.Controls.TextHighlightSegment>>, System.IDisposable, System.Collections.IEnumerator
        {
            [System.Diagnostics.DebuggerHidden]
            public HighlightedNodeSet(int identifier)
            {
                state = identifier;
                initialThreadId = System.Environment.CurrentManagedThreadId;
            }

            [System.Diagnostics.DebuggerHidden]
            void System.IDisposable.Dispose()
            {
                int num = state;
                if (num != -3)
                {
                    if (num != 1)
                    {
                        return;
                    }
                }
                try
                {
                }
                finally
                {
                    ReleaseEnumerator();
                }
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                try
                {
                    switch (state)
                    {
                        case 0:
                            // State is -1 while setup runs. If building the regex or
                            // nodes.GetEnumerator throws, the catch's Dispose sees -1, skips the
                            // release and the exception is rethrown.
                            state = -1;
                            // The pattern is regex-escaped first and then gets two text
                            // substitutions. Matching ignores case, and Singleline lets '.' match
                            // newlines.
                            regex = new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape(pattern).Replace(ResourceStrings.GetString(1711086447), ResourceStrings.GetString(1711088556)).Replace(ResourceStrings.GetString(1711088551), ResourceStrings.GetString(1711081002)), System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                            nodeEnumerator = nodes.GetEnumerator();
                            state = -3;
                            break;
                        case 1:
                            // Resuming after a yield continues the loop with the same node
                            // enumerator.
                            state = -3;
                            break;
                        default:
                            return false;
                    }
                    while (nodeEnumerator.MoveNext())
                    {
                        JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemNode node = nodeEnumerator.Current;
                        System.Text.RegularExpressions.Match match = regex.Match(node.Name);
                        if (!match.Success)
                        {
                            continue;
                        }
                        JalvaDor.UI.Windows.Presentation.Controls.TextHighlightSegment arg;
                        // A match covering the whole name yields the default segment instead of a
                        // span. For example, with the 10-character name Report.txt, a match at
                        // index 0 of length 6 gives segment (0, 6), while a 10-character match
                        // gives default.
                        if ((match.Length >= node.Name.Length))
                        {
                            arg = default(JalvaDor.UI.Windows.Presentation.Controls.TextHighlightSegment);
                        }
                        else
                        {
                            arg = new JalvaDor.UI.Windows.Presentation.Controls.TextHighlightSegment(match.Index, match.Length);
                        }
                        JalvaDor.UI.Windows.Presentation.Controls.TextHighlightSegment item = arg;
                        current = System.Tuple.Create<JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemNode, JalvaDor.UI.Windows.Presentation.Controls.TextHighlightSegment>(node, item);
                        // State 1 marks suspension, so the next MoveNext resumes the loop and
                        // Dispose knows it must release the enumerator.
                        state = 1;
                        return true;
                    }
                    // On exhaustion the enumerator is released and state becomes -1, so later
                    // MoveNext calls return false.
                    ReleaseEnumerator();
                    nodeEnumerator = null;
                    return false;
                }
                catch
                {
                    ((System.IDisposable)this).Dispose();
                    throw;
                }
            }

            private void ReleaseEnumerator()
            {
                state = -1;
                if (nodeEnumerator != null)
                {
                    nodeEnumerator.Dispose();
                }
            }

            System.Tuple<JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemNode, JalvaDor.UI.Windows.Presentation.Controls.TextHighlightSegment> System.Collections.Generic.IEnumerator<System.Tuple<JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemNode, JalvaDor.UI.Windows.Presentation.Controls.TextHighlightSegment>>.Current
            {
                [System.Diagnostics.DebuggerHidden]
                get
                {
                    return current;
                }
            }

            [System.Diagnostics.DebuggerHidden]
            void System.Collections.IEnumerator.Reset()
            {
                throw new System.NotSupportedException();
            }

            object System.Collections.IEnumerator.Current
            {
                [System.Diagnostics.DebuggerHidden]
                get
                {
                    return current;
                }
            }

            [System.Diagnostics.DebuggerHidden]
            System.Collections.Generic.IEnumerator<System.Tuple<JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemNode, JalvaDor.UI.Windows.Presentation.Controls.TextHighlightSegment>> System.Collections.Generic.IEnumerable<System.Tuple<JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemNode, JalvaDor.UI.Windows.Presentation.Controls.TextHighlightSegment>>.GetEnumerator()
            {
                FileSystemView.HighlightedNodeSet result;
                // The first enumeration on the creating thread reuses this instance; other threads
                // or later calls get a new instance that starts at state 0.
                if (state == -2 && initialThreadId == System.Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    result = this;
                }
                else
                {
                    result = new FileSystemView.HighlightedNodeSet(0);
                }
                // The arguments are copied into the working fields each time, so every enumerator
                // scans the same nodes with the same pattern.
                result.nodes = nodesArgument;
                result.pattern = patternArgument;
                return result;
            }

            [System.Diagnostics.DebuggerHidden]
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return ((System.Collections.Generic.IEnumerable<System.Tuple<JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemNode, JalvaDor.UI.Windows.Presentation.Controls.TextHighlightSegment>>)this).GetEnumerator();
            }
        }
    }
}

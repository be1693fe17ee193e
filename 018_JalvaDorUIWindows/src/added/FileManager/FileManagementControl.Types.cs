// Types and members of FileManagementControl that its first-commit file uses and does not hold.
using System;
using System.Collections.Generic;

namespace Dialogs
{
    partial class FileManagementControl
    {
        /// <summary>What the update timer still has to refresh: the command states, the properties editor.</summary>
        [Flags]
        private enum PendingUpdateFlags
        {
            None = 0,
            Filesystem = 1,
            Collection = 2,
        }

        /// <summary>The last widths a column was given, so that a width the layout bounces back to is not applied again.</summary>
        private sealed partial class WidthHistory
        {
            public bool TryAdd(double width)
            {
                if (widths.Contains(width))
                    return false;
                widths.Enqueue(width);
                while (widths.Count > 3)
                    widths.Dequeue();
                return true;
            }

            /// <summary>The shell went idle: the layout has settled, so the widths seen so far may be applied again.</summary>
            public void Tick()
            {
                widths.Clear();
            }
        }
    }
}

using System;

namespace JalvaDor.Contracts.CloudExplorer
{
    [Flags]
    public enum CloudExplorerNodeDragEffect
    {
        None = 0,
        Move = 1,
        Copy = 2
    }
}

/*
 * Bit flags for explorer drag effects, so Move and Copy can be combined as the value 3.
 */
using System;

namespace JalvaDor.Contracts.Cloud.Explorer
{
    [Flags]
    public enum CloudExplorerNodeDragEffect
    {
        None = 0,
        Move = 1,
        Copy = 2
    }
}

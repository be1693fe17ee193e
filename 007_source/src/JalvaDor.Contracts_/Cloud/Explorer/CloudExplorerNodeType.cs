namespace JalvaDor.Contracts.Cloud.Explorer
{
    /// <summary>
    /// Cloud explorer node type.
    /// </summary>
    public enum CloudExplorerNodeType
    {
        /// <summary>
        /// The specified node has a <see cref="SolutionFolder"/> type.
        /// </summary>
        Folder,

        /// <summary>
        /// The specified node has a <see cref="CloudConnection"/> type.
        /// </summary>
        Connection,

        /// <summary>
        /// The specified node has a type that's not described by <see cref="CloudExplorerNodeType"/>.
        /// </summary>
        Other
    }
}

/*
 * File manager layout: a single panel or two panels.
 */
namespace JalvaDor.Contracts.Files.FileManagementUI
{
    public enum FileManagementUiMode
    {
        SinglePanel,
        TwoPanel
    }
}

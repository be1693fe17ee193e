/*
 * Selects a single-panel or two-panel file management layout.
 */
namespace JalvaDor.Contracts.Files.ManagementUI
{
    public enum FileManagementUIMode
    {
		SinglePanel,
		TwoPanel
	}
}

// Missing from the first commit: written from its implementer (018 MainMenuController) and its callers (the menu providers).
namespace JalvaDor.Contracts.Shell.Menu
{
    /// <summary>The main menu of the shell: groups of commands added to its standard parts (File, Edit, View, Help).</summary>
    public interface IMainMenuService
    {
        void AddMenuItemGroup(string partId, MenuItemGroup group);
    }

    /// <summary>A part that adds its commands to the main menu when the shell fills it.</summary>
    public interface IMainMenuItemsProvider
    {
        void PopulateMainMenu(IMainMenuService mainMenuService);
    }
}

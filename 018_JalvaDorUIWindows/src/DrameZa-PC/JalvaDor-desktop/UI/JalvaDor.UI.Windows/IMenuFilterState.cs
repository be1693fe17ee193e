/// <summary>
/// Collection view host that adds menu item groups, a filter string, a user-information flag and a
/// tables context provider, with property change notification.
/// </summary>
internal interface IMenuFilterState : ICollectionViewHost, System.ComponentModel.INotifyPropertyChanged
{
    JalvaDor.Contracts.Tables.ContextInfo.ITablesContextInfoProvider ContextInfoProvider
    {
        get;
        set;
    }

    JalvaDor.Contracts.Shell.Menu.MenuItemGroup[] GetMenuGroups();

    string Filter
    {
        get;
        set;
    }

    bool UserInformationMode
    {
        get;
        set;
    }
}

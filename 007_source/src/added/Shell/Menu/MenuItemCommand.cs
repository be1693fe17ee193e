// Missing from the first commit: written from its callers.
using System;
using JalvaDor.Contracts.Shell.KeyGesture;

namespace JalvaDor.Contracts.Shell.Menu
{
    /// <summary>A menu (or context menu) item: text, key gestures, state, child groups and the Executed event.</summary>
    public class MenuItemCommand
    {
        bool isChecked;

        public int ID { get; set; }
        public string Text { get; set; }
        public object Image { get; set; }
        public KeyGestureInfo KeyGesture { get; set; }
        public KeyGestureInfo[] AlternativeKeyGestures { get; set; }
        public bool IsDefault { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public Func<MenuItemCommand, bool> IsEnabledDelegate { get; set; }
        public bool SupportsIsEnabledDelegate => IsEnabledDelegate != null;
        public bool IsCheckable { get; set; }
        public MenuItemGroup[] ChildItems { get; set; }
        public object DataContext { get; set; }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                IsCheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler IsCheckedChanged;

        public event EventHandler<MenuItemCommandExecutedEventArgs> Executed;

        public void Execute(MenuItemCommandExecutedEventArgs e) => Executed?.Invoke(this, e);
    }
}

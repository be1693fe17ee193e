/*
 * Contract for deciding whether a key press should drive keyboard navigation within a container.
 */
using System.Windows;
using System.Windows.Input;

namespace JalvaDor.Windows.Contracts.UI.Input {
    public interface IFocusManager {
        bool ShouldProcessKeyboardNavigation(DependencyObject container, Key key);
    }
}

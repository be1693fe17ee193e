/*
 * Contract for a focus scope that receives a keyboard navigation key and returns a bool result.
 */
using System.Windows.Input;

namespace JalvaDor.Windows.Contracts.UI.Input {
    public interface IFocusScope {
        bool PreviewKeyboardNavigation(Key key);
    }
}

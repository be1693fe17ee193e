// Missing from the first commit: the handler EntityPropertyEditingWindow.xaml names and the code-behind does not hold.
// Releasing the mouse away from the key property cell whose tooltip is open closes the tooltip, as a click outside does
// (InputListeningServiceOnMouseDown).
using System.Windows.Input;

namespace Dialogs
{
    internal sealed partial class EntityPropertyEditorWindow
    {
        private void DataGridPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs eventArgs)
        {
            if (m_mouseOverCell != null && !IsPointInsideControl(m_mouseOverCell, PointToScreen(eventArgs.GetPosition(this))))
            {
                CloseToolTip();
            }
        }
    }
}

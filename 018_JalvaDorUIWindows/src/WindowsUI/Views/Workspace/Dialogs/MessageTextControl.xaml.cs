/*
 * Code-behind that only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace Dialogs
{
    internal sealed partial class MessageTextControl : UserControl
    {
        public MessageTextControl()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a user control with no behaviour of its own; the constructor only loads its XAML
 * content.
 */
namespace Dialogs {
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// StatusLabelView
    /// </summary>
    internal sealed partial class StatusLabelView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// StatusLabelView
        /// </summary>
        public StatusLabelView() {
            this.InitializeComponent();
        }
    }
}

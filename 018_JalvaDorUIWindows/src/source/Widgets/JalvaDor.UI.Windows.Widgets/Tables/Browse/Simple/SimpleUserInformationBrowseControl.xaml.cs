using System.Windows.Controls;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.UI.Windows.Presentation;

namespace Dialogs
{
    internal sealed class UserInformationStyleSelector : StyleSelector
    {
        private System.Windows.Style userInformationStyle;
        private System.Windows.Style defaultStyle;

        public UserInformationStyleSelector()
        {
        }

        public System.Windows.Style UserInformationStyle
        {
            get { return userInformationStyle; }
            set { userInformationStyle = value; }
        }

        public System.Windows.Style DefaultStyle
        {
            get { return defaultStyle; }
            set { defaultStyle = value; }
        }

        public override System.Windows.Style SelectStyle(object item, System.Windows.DependencyObject container)
        {
            if (((PropertyItem2)item).ui())
            {
                return UserInformationStyle;
            }

            return DefaultStyle;
        }
    }
}

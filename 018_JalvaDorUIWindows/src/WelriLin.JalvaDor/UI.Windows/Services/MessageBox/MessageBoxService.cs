/*
 * Serves two message box contracts from one class. The Windows UI contract takes a WPF Window
 * owner and UI enums, while the shell contract takes an object owner and shell enums. Each UI
 * overload forwards straight to MessageBoxDisplay. Each shell overload converts its button, image
 * and default result through MessageBoxMapper, calls the matching UI overload, and maps the UI
 * result back to a shell result. Overloads that take no caption use the UpdateTitle resource
 * string.
 */
using System.ComponentModel.Composition;

using JalvaDor.Contracts.Shell.MessageBox;
using UIMessageBoxService = JalvaDor.Windows.Contracts.UI.MessageBox.IMessageBoxService;
using UIMessageBoxButton = JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIButton;
using UIMessageBoxImage = JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIImage;
using UIMessageBoxOptions = JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIOptions;
using UIMessageBoxResult = JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIResult;
using Window = System.Windows.Window;
using Properties = JalvaDor.UI.Windows.Properties;

namespace App.Shell
{
    [Export(typeof(UIMessageBoxService))]
    [Export(typeof(IMessageBoxService))]
    internal sealed class MessageBoxAdapter : UIMessageBoxService, IMessageBoxService
    {
        public UIMessageBoxResult Show(string messageBoxText)
        {
            // GetCaption(null) always returns the UpdateTitle resource, so this overload and the
            // owner-only one both show that title.
            return MessageBoxDisplay.Show(messageBoxText, GetCaption(null));
        }

        public UIMessageBoxResult Show(string messageBoxText, string caption)
        {
            return MessageBoxDisplay.Show(messageBoxText, caption);
        }

        public UIMessageBoxResult Show(Window owner, string messageBoxText)
        {
            return MessageBoxDisplay.Show(owner, messageBoxText, GetCaption(null));
        }

        public UIMessageBoxResult Show(string messageBoxText, string caption, UIMessageBoxButton buttons)
        {
            return MessageBoxDisplay.Show(messageBoxText, caption, buttons);
        }

        public UIMessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            return MessageBoxDisplay.Show(owner, messageBoxText, caption);
        }

        public UIMessageBoxResult Show(string messageBoxText, string caption, UIMessageBoxButton buttons, UIMessageBoxImage icon)
        {
            return MessageBoxDisplay.Show(messageBoxText, caption, buttons, icon);
        }

        public UIMessageBoxResult Show(Window owner, string messageBoxText, string caption, UIMessageBoxButton buttons)
        {
            return MessageBoxDisplay.Show(owner, messageBoxText, caption, buttons);
        }

        public UIMessageBoxResult Show(string messageBoxText, string caption, UIMessageBoxButton buttons, UIMessageBoxImage icon, UIMessageBoxResult defaultResult)
        {
            return MessageBoxDisplay.Show(messageBoxText, caption, buttons, icon, defaultResult);
        }

        public UIMessageBoxResult Show(Window owner, string messageBoxText, string caption, UIMessageBoxButton buttons, UIMessageBoxImage icon)
        {
            return MessageBoxDisplay.Show(owner, messageBoxText, caption, buttons, icon);
        }

        /// <summary>
        /// Within this class, the variants that take options are reached only through the UI
        /// contract, because no shell overload here calls them.
        /// </summary>
        public UIMessageBoxResult Show(string messageBoxText, string caption, UIMessageBoxButton buttons, UIMessageBoxImage icon, UIMessageBoxResult defaultResult, UIMessageBoxOptions options)
        {
            return MessageBoxDisplay.Show(messageBoxText, caption, buttons, icon, defaultResult, options);
        }

        public UIMessageBoxResult Show(Window owner, string messageBoxText, string caption, UIMessageBoxButton buttons, UIMessageBoxImage icon, UIMessageBoxResult defaultResult)
        {
            return MessageBoxDisplay.Show(owner, messageBoxText, caption, buttons, icon, defaultResult);
        }

        public UIMessageBoxResult Show(Window owner, string messageBoxText, string caption, UIMessageBoxButton buttons, UIMessageBoxImage icon, UIMessageBoxResult defaultResult, UIMessageBoxOptions options)
        {
            return MessageBoxDisplay.Show(owner, messageBoxText, caption, buttons, icon, defaultResult, options);
        }

        /// <summary>
        /// A null caption becomes UpdateTitle. Any other string, including an empty one, is
        /// returned unchanged.
        /// </summary>
        private string GetCaption(string caption)
        {
            if (caption == null)
                return Properties.Resources.UpdateTitle;

            return caption;
        }


        /// <summary>
        /// These overloads are explicit because the UI contract has methods with the same
        /// parameters but a different return type. Callers reach them only through the shell
        /// interface.
        /// </summary>
        MessageBoxResult IMessageBoxService.Show(string messageBoxText)
        {
            return MessageBoxMapper.ToShellResult(Show(messageBoxText));
        }

        MessageBoxResult IMessageBoxService.Show(string messageBoxText, string caption)
        {
            return MessageBoxMapper.ToShellResult(Show(messageBoxText, caption));
        }

        /// <summary>
        /// "owner as Window" turns a null owner, or any owner that is not a Window, into null
        /// instead of throwing. The call then binds to the UI overload that takes a Window.
        /// </summary>
        public MessageBoxResult Show(object owner, string messageBoxText)
        {
            return MessageBoxMapper.ToShellResult(Show(owner as Window, messageBoxText));
        }

        /// <summary>
        /// Buttons are mapped to the UI enum on the way in, and the result is mapped back to the
        /// shell enum on the way out.
        /// </summary>
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton buttons)
        {
            return MessageBoxMapper.ToShellResult(Show(messageBoxText, caption, MessageBoxMapper.ToUIButton(buttons)));
        }

        public MessageBoxResult Show(object owner, string messageBoxText, string caption)
        {
            return MessageBoxMapper.ToShellResult(Show(owner as Window, messageBoxText, caption));
        }

        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return MessageBoxMapper.ToShellResult(Show(messageBoxText, caption, MessageBoxMapper.ToUIButton(buttons), MessageBoxMapper.ToUIImage(icon)));
        }

        public MessageBoxResult Show(object owner, string messageBoxText, string caption, MessageBoxButton buttons)
        {
            return MessageBoxMapper.ToShellResult(Show(owner as Window, messageBoxText, caption, MessageBoxMapper.ToUIButton(buttons)));
        }

        /// <summary>
        /// All three enum values are mapped to their UI forms before the call, including the
        /// default result.
        /// </summary>
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return MessageBoxMapper.ToShellResult(Show(messageBoxText, caption, MessageBoxMapper.ToUIButton(buttons), MessageBoxMapper.ToUIImage(icon), MessageBoxMapper.ToUIResult(defaultResult)));
        }

        public MessageBoxResult Show(object owner, string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return MessageBoxMapper.ToShellResult(Show(owner as Window, messageBoxText, caption, MessageBoxMapper.ToUIButton(buttons), MessageBoxMapper.ToUIImage(icon)));
        }

        public MessageBoxResult Show(object owner, string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return MessageBoxMapper.ToShellResult(Show(owner as Window, messageBoxText, caption, MessageBoxMapper.ToUIButton(buttons), MessageBoxMapper.ToUIImage(icon), MessageBoxMapper.ToUIResult(defaultResult)));
        }
    }
}

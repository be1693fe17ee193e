// Missing from the first commit: written from its caller (PasswordService). The dialogs that ask for a password:
// the one that opens something protected (the workspace at load), and the one that sets or changes a password.
using System;
using System.ComponentModel.Composition;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts.Protection;

namespace App.Shell
{
    internal sealed class PasswordProvider
    {
        [Import]
        private IPasswordStrengthMeasurementService strengthMeasurementService = null;

        [Import]
        private IPasswordService passwordService = null;

        /// <summary>Asks for the password; leaves parameters.Password null when the user cancels.</summary>
        public void VerifyPassword(PasswordProvideParameters parameters)
        {
            var window = CreateWindow(parameters.TitleOverride ?? "Enter Password", parameters.DialogOwner);
            var panel = (StackPanel)window.Content;
            AddText(panel, parameters.InvitationText ?? "Enter the password:");
            var passwordBox = AddPasswordBox(panel, "Password:");

            CheckBox useProvided = null;
            if (!string.IsNullOrEmpty(parameters.UseProvidedPasswordOfferingText))
            {
                useProvided = new CheckBox { Content = parameters.UseProvidedPasswordOfferingText, IsChecked = parameters.UseProvidedPassword, Margin = new Thickness(0, 0, 0, 8) };
                useProvided.Checked += (s, e) => passwordBox.IsEnabled = false;
                useProvided.Unchecked += (s, e) => passwordBox.IsEnabled = true;
                passwordBox.IsEnabled = !parameters.UseProvidedPassword;
                panel.Children.Add(useProvided);
            }

            CheckBox remember = null;
            if (parameters.ShowRememberPasswordOption)
            {
                remember = new CheckBox { Content = "_Remember the password", IsChecked = parameters.RememberPassword, Margin = new Thickness(0, 0, 0, 8) };
                panel.Children.Add(remember);
            }

            AddButtons(window, panel, () => true);
            window.Loaded += (s, e) => passwordBox.Focus();

            parameters.Password = null;
            if (window.ShowDialog() != true)
                return;

            if (useProvided != null)
                parameters.UseProvidedPassword = useProvided.IsChecked == true;
            if (remember != null)
                parameters.RememberPassword = remember.IsChecked == true;
            parameters.Password = passwordBox.SecurePassword;
            parameters.Password.MakeReadOnly();
        }

        /// <summary>Asks for a new password (and the current one when it changes); leaves parameters.NewPassword null when the user cancels.</summary>
        public void CreateOrEditPassword(PasswordCreateParameters parameters)
        {
            var window = CreateWindow(parameters.TitleOverride ?? (parameters.IsChangingPassword ? "Change Password" : "Set Password"), parameters.DialogOwner);
            var panel = (StackPanel)window.Content;
            AddText(panel, parameters.InvitationText ?? "Enter the new password:");

            PasswordBox oldBox = parameters.IsChangingPassword ? AddPasswordBox(panel, "Current password:") : null;
            PasswordBox newBox = AddPasswordBox(panel, "New password:");
            PasswordBox confirmBox = parameters.DisableConfirmation ? null : AddPasswordBox(panel, "Confirm the new password:");

            TextBlock strength = null;
            if (parameters.EnableStrengthIndicator)
            {
                strength = new TextBlock { Margin = new Thickness(0, 0, 0, 8) };
                panel.Children.Add(strength);
                newBox.PasswordChanged += (s, e) => strength.Text = "Strength: " + strengthMeasurementService.Measure(newBox.SecurePassword,
                    new PasswordStrengthMeasurementParameters { MinPasswordLength = parameters.MinPasswordLength ?? 0 });
            }

            var error = new TextBlock { Foreground = System.Windows.Media.Brushes.Firebrick, TextWrapping = TextWrapping.Wrap, MaxWidth = 360, Margin = new Thickness(0, 0, 0, 8) };
            panel.Children.Add(error);

            AddButtons(window, panel, () =>
            {
                error.Text = GetCreateError(parameters, oldBox?.SecurePassword, newBox.SecurePassword, confirmBox?.SecurePassword);
                return error.Text == null;
            });
            window.Loaded += (s, e) => (oldBox ?? newBox).Focus();

            parameters.NewPassword = null;
            if (window.ShowDialog() != true)
                return;

            parameters.NewPassword = newBox.SecurePassword;
            parameters.NewPassword.MakeReadOnly();
        }

        /// <summary>Why the entered passwords cannot be taken, or null when they can.</summary>
        private string GetCreateError(PasswordCreateParameters parameters, SecureString oldPassword, SecureString newPassword, SecureString confirmation)
        {
            if (oldPassword != null && parameters.OldPasswordVerifier != null && !parameters.OldPasswordVerifier(oldPassword))
                return "The current password is not correct.";
            if (parameters.MinPasswordLength.HasValue && newPassword.Length < parameters.MinPasswordLength.Value)
                return string.Format("The password must have at least {0} characters.", parameters.MinPasswordLength.Value);
            if (parameters.MaxPasswordLength.HasValue && newPassword.Length > parameters.MaxPasswordLength.Value)
                return string.Format("The password must have at most {0} characters.", parameters.MaxPasswordLength.Value);
            if (confirmation != null && !passwordService.ComparePasswords(newPassword, confirmation))
                return "The passwords do not match.";
            return null;
        }

        private static Window CreateWindow(string title, object owner)
        {
            var window = new Window
            {
                Title = title,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = new StackPanel { Margin = new Thickness(12), MinWidth = 320 },
            };
            var ownerWindow = owner as Window ?? Application.Current?.MainWindow;
            if (ownerWindow != null && ownerWindow.IsVisible)
                window.Owner = ownerWindow;
            return window;
        }

        private static void AddText(StackPanel panel, string text)
        {
            panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 360, Margin = new Thickness(0, 0, 0, 8) });
        }

        private static PasswordBox AddPasswordBox(StackPanel panel, string label)
        {
            var box = new PasswordBox { Margin = new Thickness(0, 2, 0, 8) };
            panel.Children.Add(new Label { Content = label, Target = box, Padding = new Thickness(0) });
            panel.Children.Add(box);
            return box;
        }

        private static void AddButtons(Window window, StackPanel panel, Func<bool> accept)
        {
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 4, 6, 0) };
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75, Margin = new Thickness(0, 4, 0, 0) };
            ok.Click += (s, e) =>
            {
                if (accept())
                    window.DialogResult = true;
            };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            panel.Children.Add(buttons);
        }
    }
}

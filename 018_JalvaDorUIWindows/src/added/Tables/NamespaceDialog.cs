// Missing from the first commit: written from its caller (TableOperationsUIControl.ShowCreateNamespaceUI) in its
// plainest working form, as the queue dialog beside it (CreateQueueDialog): asks for a new table (namespace) name,
// checks it with the storage's rules and hands it back in CreateNamespaceUIParameters.NewNamespaceName.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts.Tables.ContextInfo;
using JalvaDor.Contracts.Tables.UI.Operations;
using JalvaDor.UI.Windows.Presentation.Validation;

namespace Dialogs
{
    internal sealed class NamespaceDialog : Window
    {
        [Import]
        private Lazy<ITablesContextInfoProviderService> tablesContextInfoProviderService = null;

        private ITablesContextInfoProvider contextInfoProvider;
        private CreateNamespaceUIParameters parameters;
        private readonly TextBlock descriptionText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };
        private readonly TextBox nameBox = new TextBox { Margin = new Thickness(0, 0, 0, 12) };
        private readonly Button okButton = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 6, 0) };
        private bool nameEdited;

        public NamespaceDialog()
        {
            Width = 400;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            okButton.Click += OnOkClick;
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75 };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancel);

            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(descriptionText);
            panel.Children.Add(nameBox);
            panel.Children.Add(buttons);
            Content = panel;

            nameBox.TextChanged += OnNameTextChanged;
            Loaded += (sender, e) => nameBox.Focus();
        }

        public void Setup(CreateNamespaceUIParameters value)
        {
            parameters = value;
            nameEdited = false;

            string term = GetContextInfoProvider().GetNamespaceTerm(TermCompositionFlags.Singular);
            Title = "Create " + term;
            descriptionText.Text = "Enter the name of the new " + term.ToLowerInvariant() + ":";
            nameBox.Text = parameters.NewNamespaceName ?? string.Empty;

            UpdateOkButton();
        }

        private ITablesContextInfoProvider GetContextInfoProvider()
        {
            if (contextInfoProvider == null)
            {
                contextInfoProvider = tablesContextInfoProviderService.Value.GetProvider(parameters.Project);
            }

            return contextInfoProvider;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (!ValidateName())
            {
                UpdateOkButton();
                return;
            }

            parameters.NewNamespaceName = nameBox.Text.Trim();
            DialogResult = true;
        }

        private void OnNameTextChanged(object sender, TextChangedEventArgs e)
        {
            nameEdited = true;
            UpdateOkButton();
        }

        private void UpdateOkButton()
        {
            okButton.IsEnabled = ValidateName();
        }

        private bool ValidateName()
        {
            string name = nameBox.Text.Trim();
            if (string.IsNullOrEmpty(name) && !nameEdited)
            {
                return false;
            }

            string error = GetContextInfoProvider().ValidateNamespaceName(new TablesNameValidationParameters { ValueToValidate = name });
            if (error != null)
            {
                ManualValidation.MarkInvalid(nameBox, error);
                return false;
            }

            ManualValidation.ClearValidation(nameBox);
            return true;
        }
    }
}

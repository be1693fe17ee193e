/*
 * Shows a confirmation message with a warning icon and records which of three answers the user
 * picked in a ConfirmationModel. SetModel must be called before the window loads, because the load
 * handler reads the message from the model. Each button or close action writes a choice into that
 * same model and sets DialogResult, which closes the window when it was shown with ShowDialog. On
 * the first render only, focus moves to the first focusable element.
 */
using System;
using System.Windows;
using System.Windows.Input;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace Dialogs
{
	internal sealed partial class ConfirmationDialog : Window
	{
		public ConfirmationDialog()
		{
			this.InitializeComponent();
			this.Icon.Source = MessageBoxImages.GetImage(MessageBoxUIImage.Warning);
			this.Loaded += this.HandleLoaded;
			this.Unloaded += this.HandleUnloaded;
		}

		private void HandleLoaded(object sender, RoutedEventArgs e)
		{
			string text = this.GetModel().GetMessage();
			if (!string.IsNullOrEmpty(text))
			{
				// Uppercases only the first character with the current culture and keeps the rest,
				// e.g. "delete item?" becomes "Delete item?".
				text = text[0].ToString().ToUpper() + text.Substring(1);
			}
			this.MessageRun.Text = text;
		}

		private void HandleUnloaded(object sender, RoutedEventArgs e)
		{
			// Clearing the flag here means a window that is unloaded before its content renders
			// never moves focus.
			this.focusPending = false;
		}

		protected override void OnContentRendered(EventArgs e)
		{
			// focusPending starts true and is cleared after every render, so only the first render
			// moves focus to the next tab stop.
			if (this.focusPending)
			{
				this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
			this.focusPending = false;
			base.OnContentRendered(e);
		}

		public ConfirmationModel GetModel()
		{
			return this.model;
		}

		public void SetModel(ConfirmationModel value)
		{
			this.model = value;
		}

		private void HandleFirstButtonClick(object sender, RoutedEventArgs e)
		{
			this.GetModel().SetChoice(new ConfirmationChoice?(ConfirmationChoice.OK));
			// All three answer buttons close with true, and the model's choice tells them apart.
			base.DialogResult = new bool?(true);
		}

		private void HandleSecondButtonClick(object sender, RoutedEventArgs e)
		{
			this.GetModel().SetChoice(new ConfirmationChoice?(ConfirmationChoice.Cancel));
			base.DialogResult = new bool?(true);
		}

		private void HandleThirdButtonClick(object sender, RoutedEventArgs e)
		{
			this.GetModel().SetChoice(new ConfirmationChoice?(ConfirmationChoice.No));
			base.DialogResult = new bool?(true);
		}

		private void HandleCloseButtonClick(object sender, RoutedEventArgs e)
		{
			// A null choice marks a dismissal rather than an answer, and DialogResult false
			// matches it.
			this.GetModel().SetChoice(null);
			base.DialogResult = new bool?(false);
		}

		private void HandleCloseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.GetModel().SetChoice(null);
			base.DialogResult = new bool?(false);
		}

		private ConfirmationModel model;

		private bool focusPending = true;
	}
}

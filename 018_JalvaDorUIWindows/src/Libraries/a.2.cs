/*
 * Dialog that asks for a folder name, either to rename an existing folder or to create a new one,
 * depending on the FolderDialogParameters passed to SetTarget. SetTarget fills the name box, title
 * and prompt for the mode and runs validation. Each text change marks the box dirty and
 * revalidates, so OK is enabled only for a non-empty name that does not clash with a sibling item
 * in the parent folder. OK passes the name to the target through SetNewName. Errors are shown
 * through the message box service, which is filled by MEF composition through the Import
 * attribute.
 */
using JalvaDor.Contracts.Projects;
using JalvaDor.UI.Windows.Presentation.Validation;
using JalvaDor.Windows.Contracts.UI.MessageBox;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dialogs
{
	internal sealed partial class RenameDialog2 : System.Windows.Window
	{
		public RenameDialog2()
		{
			this.InitializeComponent();
			base.Loaded += this.HandleLoaded;
		}

		public FolderDialogParameters GetTarget()
		{
			return this.target;
		}

		public void SetTarget(FolderDialogParameters value)
		{
			if (this.target == value)
			{
				return;
			}
			// Switching from one target to another clears the old text, prompt and dirty flag
			// before the new mode fills them. Modes other than these two leave the box, title and
			// prompt as they are.
			if (this.target != null)
			{
				this.NameBox.Text = null;
				this.Prompt.Text = null;
				this.isDirty = false;
			}
			this.target = value;
			if (this.target.Type == FolderDialogMode.RenameFolder)
			{
				this.NameBox.Text = this.target.GetOriginalName();
				// Selecting the original name lets typing replace it whole.
				this.NameBox.SelectAll();
				this.Title = ResourceStrings.GetString(1711082598);
				// The original name is passed as the only format argument.
				this.Prompt.Text = string.Format(ResourceStrings.GetString(1711082506), this.NameBox.Text);
				this.UpdateValidation();
				return;
			}
			if (this.target.Type == FolderDialogMode.NewFolder)
			{
				this.NameBox.Text = string.Empty;
				this.Title = ResourceStrings.GetString(1711082515);
				this.Prompt.Text = string.Format(ResourceStrings.GetString(1711082535), new object[0]);
				this.UpdateValidation();
			}
		}

		private void HandleCancelClick(object sender, RoutedEventArgs e)
		{
			base.DialogResult = new bool?(false);
		}

		private void HandleOkClick(object sender, RoutedEventArgs e)
		{
			try
			{
				if (string.IsNullOrEmpty(this.NameBox.Text))
				{
					// DialogResult is not set, so the dialog stays open after this error.
					this.messageBoxService.Show(this, ResourceStrings.GetString(1711082702), ResourceStrings.GetString(1711082723), MessageBoxUIButton.OK, MessageBoxUIImage.Hand);
					return;
				}
				this.target.SetNewName(this.NameBox.Text);
			}
			catch (Exception ex)
			{
				// Any exception from SetNewName, for example a rejected name, is shown by message
				// and closes the dialog with false.
				this.messageBoxService.Show(this, ex.Message, ResourceStrings.GetString(1711082723), MessageBoxUIButton.OK, MessageBoxUIImage.Hand);
				base.DialogResult = new bool?(false);
				return;
			}
			base.DialogResult = new bool?(true);
		}

		private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			base.DialogResult = new bool?(false);
		}

		private void UpdateValidation()
		{
			string text = this.NameBox.Text;
			// This is an ordinal, case-sensitive match against the original name, and only in
			// rename mode.
			bool isCurrentName = this.target.Type == FolderDialogMode.RenameFolder && this.target.GetOriginalName() == text;
			bool isEmpty = string.IsNullOrEmpty(text);
			bool isTaken = this.IsNameTaken(text);
			if (isEmpty)
			{
				// Until the user has typed, an empty box disables OK without showing an error, so
				// a fresh new-folder dialog does not open already marked invalid.
				if (this.isDirty)
				{
					ManualValidation.MarkInvalid(this.NameBox, ResourceStrings.GetString(1711082751));
				}
				this.OkButton.IsEnabled = false;
				return;
			}
			if (isTaken && !isCurrentName)
			{
				ManualValidation.MarkInvalid(this.NameBox, ResourceStrings.GetString(1711082641));
				this.OkButton.IsEnabled = false;
				return;
			}
			ManualValidation.ClearValidation(this.NameBox);
			this.OkButton.IsEnabled = true;
		}

		private void HandleNameTextChanged(object sender, TextChangedEventArgs e)
		{
			this.isDirty = true;
			this.UpdateValidation();
		}

		private bool IsNameTaken(string name)
		{
			if (name == null)
			{
				return false;
			}
			// A name equal to the original name, ignoring case, counts as free. For example,
			// renaming "Docs" to "docs" is allowed.
			if (string.Compare(name, this.target.GetOriginalName(), StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				return false;
			}
			// Sibling names are compared with ==, which is ordinal and case-sensitive. So with a
			// sibling "Data", the name "data" is not reported as taken.
			return this.target.GetParentFolder().Items.OfType<ISolutionItem>().Any(item => item.Name == name);
		}

		private void HandleLoaded(object sender, RoutedEventArgs e)
		{
			this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}

		private FolderDialogParameters target;

		[Import]
		private IMessageBoxService messageBoxService;

		private bool isDirty;
	}
}

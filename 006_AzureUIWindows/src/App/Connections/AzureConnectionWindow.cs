/*
 * A WPF dialog that creates or edits a cloud storage connection for a project held in a
 * ConnectionEditState. Setting ProjectTarget loads the form from that state, and the text and
 * checkbox handlers keep the suggested name, the button states and the name validation up to date.
 * OK validates the CDN endpoint, checks account access through a modal operation, and only then
 * writes the connection string, CDN endpoint, container access type and name to the project. Test
 * runs the same values against a clone of the project, so the real project is left alone. The MEF
 * imports must be in place before ProjectTarget is set, because loading an existing connection
 * reads it through connectionService.
 */
using JalvaDor.Azure.Contracts;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Projects;
using JalvaDor.UI.Windows.Presentation.Validation;
using JalvaDor.Windows.Contracts.UI.MessageBox;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalvaDor.Contracts.Cloud.Connection;
using JalvaDor.Contracts.Cloud.Connection.Testing;
using Microsoft.WindowsAzure.Storage.Blob;
namespace App.Connections
{
	internal sealed partial class AzureConnectionWindow : Window
	{
		[Import]
		private IAzureConnectionService connectionService;

		[Import]
		private IComponentCompositionService compositionService;

		private string cdnEndpoint;

		private BlobContainerPublicAccessType containerAccessType;

		private ConnectionEditState editState;

		[Import]
		private Lazy<IOperationService> operationService;

		[Import]
		private Lazy<JalvaDor.Contracts.Shell.Settings.IShellSettingsService> shellSettingsService;

		[Import]
		private ICloudConnectionTestingUIService connectionTestingUIService;

		[Import]
		private IMessageBoxService messageBoxService;

		/// <summary>
		/// Set by any name edit that SuggestName did not make; once true, the name is no longer
		/// suggested.
		/// </summary>
		private bool nameEditedByUser;

		/// <summary>
		/// True only while SuggestName writes the name box, so that write is not counted as a user
		/// edit and UpdateControls does not run halfway through.
		/// </summary>
		private bool updatingName;

		/// <summary>
		/// The saved* fields hold the user's values from just before development storage was
		/// ticked, so unticking it can put them back.
		/// </summary>
		private string savedAccountName;

		private string savedAccountKey;

		private string savedName;

		private string savedCdnEndpoint;

		private BlobContainerPublicAccessType savedContainerAccessType;

		/// <summary>
		/// Set only when the permission test returns false, which separates an explicit refusal
		/// from a test that was cancelled, failed or gave no answer.
		/// </summary>
		private bool accessCheckFailed;

		public AzureConnectionWindow()
		{
			this.InitializeComponent();
			// Moves focus to the first focusable control once the window is shown.
			this.Loaded += new RoutedEventHandler((object sender, RoutedEventArgs args) =>
			{
				base.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			});
		}

		public ConnectionEditState ProjectTarget()
		{
			return this.editState;
		}

		/// <summary>
		/// Assigning the same state again does nothing, so the form is not reloaded over the user's
		/// edits.
		/// </summary>
		public void ProjectTarget(ConnectionEditState value)
		{
			if (this.editState == value)
			{
				return;
			}
			this.editState = value;
			this.LoadFromState();
		}

		private void LoadFromState()
		{
			// A new connection starts with SSL on. An existing one is filled from the project's
			// stored connection data.
			if (this.editState.GetConnection() == ConnectionEditMode.New)
			{
				base.Title = "Connect Cloud Project";
				this.useSslCheckBox.IsChecked = new bool?(true);
			}
			else
			{
				base.Title = "Update Cloud Connection";
				this.nameBox.Text = this.editState.GetProject().Name;
				AzureConnectionData connectionData = this.connectionService.GetConnectionData(this.editState.GetProject());
				// For development storage only the checkbox is ticked; the account fields are left
				// to the checkbox flow.
				if (connectionData.IsDevelopmentStorage)
				{
					this.developmentStorageCheckBox.IsChecked = new bool?(true);
				}
				else
				{
					this.accountNameBox.Text = connectionData.AccountName;
					this.accountKeyBox.Text = connectionData.AccountKey;
					this.useSslCheckBox.IsChecked = new bool?(connectionData.UseSsl);
				}
				this.cdnEndpoint = connectionData.CdnEndpoint;
				BlobContainerPublicAccessType? newContainerAccessType = this.editState.GetProject().GetNewContainerAccessType();
				// With no stored access type, the field keeps its current value.
				if (newContainerAccessType != null)
				{
					this.containerAccessType = newContainerAccessType.Value;
				}
			}
			this.UpdateControls();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = new bool?(false);
		}

		/// <summary>
		/// Builds connection data from the current form values plus the CDN endpoint field, which
		/// has no text box of its own.
		/// </summary>
		private AzureConnectionData BuildConnectionData()
		{
			return new AzureConnectionData
			{
				IsDevelopmentStorage = this.developmentStorageCheckBox.IsChecked.Value,
				AccountName = this.accountNameBox.Text,
				AccountKey = this.accountKeyBox.Text,
				UseSsl = this.useSslCheckBox.IsChecked.Value,
				CdnEndpoint = this.cdnEndpoint
			};
		}

		private string BuildConnectionString()
		{
			return this.connectionService.MakeConnectionString(this.BuildConnectionData());
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			if (!this.ValidateCdnEndpoint())
			{
				return;
			}
			bool flag = this.HasChanges();
			// Nothing changed and a connection string already exists, so the dialog closes with no
			// access check and no writes.
			bool flag2 = !flag && this.editState.GetProject().GetProperty("ConnectionString") != null;
			if (flag2)
			{
				base.DialogResult = new bool?(true);
			}
			else
			{
				AzureConnectionData azureConnectionData = this.BuildConnectionData();
				this.accessCheckFailed = false;
				// Passing the check marks the state valid. A refusal keeps the dialog open. Any
				// other outcome falls through and still saves the changes.
				if (this.CheckAccountAccess(azureConnectionData))
				{
					this.editState.SetValid(true);
				}
				else if (this.accessCheckFailed)
				{
					this.messageBoxService.Show(this, "The storage account refused access with this account name and key.", "Connection", MessageBoxUIButton.OK, MessageBoxUIImage.Error);
					return;
				}
				if (flag)
				{
					IProject project = this.editState.GetProject();
					project.SetProperty("ConnectionString", this.connectionService.MakeConnectionString(azureConnectionData));
					project.SetCdnEndpoint(this.cdnEndpoint);
					project.SetNewContainerAccessType(this.containerAccessType);
					project.Name = this.nameBox.Text;
					this.editState.SetValid(true);
				}
				base.DialogResult = new bool?(true);
			}
		}

		/// <summary>
		/// Returns true when access is confirmed or a stored connection string is taken over. It
		/// returns false when no check is needed or the check did not succeed. Only a test that
		/// returns false sets accessCheckFailed.
		/// </summary>
		private bool CheckAccountAccess(AzureConnectionData connectionData)
		{
			bool succeeded = false;
			string existingConnectionString = this.editState.GetProject().GetProperty("ConnectionString");
			string text = null;
			// With no connection string on the project, a value kept in shell settings under
			// "Project.{ID}:ConnectionString" is read and then cleared at once, so it is picked up
			// only once.
			if (existingConnectionString == null)
			{
				string key = string.Format("Project.{0}:{1}", this.editState.GetProject().ID, "ConnectionString");
				text = this.shellSettingsService.Value.GetValue(key);
				if (text != null)
				{
					this.shellSettingsService.Value.SetValue(key, null);
				}
			}
			// Development storage is never tested over the network; an existing connection string
			// is removed from the project instead.
			if (connectionData.IsDevelopmentStorage)
			{
				if (existingConnectionString != null)
				{
					this.editState.GetProject().SetProperty("ConnectionString", null);
					return true;
				}
				return false;
			}
			else
			{
				if (this.editState.GetConnection() == ConnectionEditMode.Update)
				{
					AzureConnectionData currentData = this.connectionService.GetConnectionData(this.editState.GetProject());
					// In update mode with an unchanged name and key, no test runs: an existing
					// string gives false, and a string found in settings is moved onto the
					// project.
					if (connectionData.AccountName == currentData.AccountName && connectionData.AccountKey == currentData.AccountKey)
					{
						if (existingConnectionString != null)
						{
							return false;
						}
						if (text != null)
						{
							this.editState.GetProject().SetProperty("ConnectionString", text);
							return true;
						}
					}
				}
				succeeded = false;
				// succeeded is written by StoppedCallback, so the returned value reflects the test
				// only if ShowOperationUI calls that callback before it returns. A null result
				// leaves both flags false.
				this.operationService.Value.ShowOperationUI<bool?>(new OperationParameters<bool?>
				{
					CustomDescription = "Validating storage account access permissions",
					DialogOwner = this,
					Worker = (() => this.connectionService.TestAccountPermissions(connectionData.GetAccount())),
					StoppedCallback = delegate(OperationStopEventArgs<bool?> args)
					{
						if (args.IsSucceeded)
						{
							succeeded = args.Result == true;
							this.accessCheckFailed = args.Result == false;
						}
					}
				});
				return succeeded;
			}
		}

		private bool HasChanges()
		{
			// The access type is nullable on the project, so a project with none stored always
			// counts as changed.
			return this.editState.GetProject().GetProperty("ConnectionString") != this.BuildConnectionString() || this.editState.GetProject().GetCdnEndpoint() != this.cdnEndpoint || this.editState.GetProject().GetNewContainerAccessType() != this.containerAccessType || this.editState.GetProject().Name != this.nameBox.Text;
		}

		private bool ValidateCdnEndpoint()
		{
			// The service returns null for a valid endpoint, or else a message that is shown to
			// the user.
			string text = this.connectionService.ValidateCdnEndpoint(this.cdnEndpoint);
			if (text != null)
			{
				this.messageBoxService.Show(this, text, "Invalid CDN Endpoint", MessageBoxUIButton.OK, MessageBoxUIImage.Error);
				return false;
			}
			return true;
		}

		private void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			base.DialogResult = new bool?(false);
		}

		/// <summary>
		/// Compares against sibling items in the parent solution folder, leaving out this project
		/// by reference. Names are compared with an exact, case-sensitive match. A null name, or a
		/// parent that is not a solution folder, counts as free.
		/// </summary>
		private bool IsNameTaken(string nameToCheck)
		{
			if (nameToCheck == null)
			{
				return false;
			}
			ISolutionFolder solutionFolder = this.editState.GetProject().Parent as ISolutionFolder;
			if (solutionFolder == null)
			{
				return false;
			}
			return (from item in solutionFolder.Items.OfType<ISolutionItem>()
			where item != this.editState.GetProject()
			select item).Any((ISolutionItem item) => item.Name == nameToCheck);
		}

		private void UpdateControls()
		{
			if (this.updatingName)
			{
				return;
			}
			bool flag = this.IsNameTaken(this.nameBox.Text);
			// OK needs a unique, non-blank name plus an account name and key. Test needs only the
			// account name and key.
			this.okButton.IsEnabled = (!flag && !string.IsNullOrWhiteSpace(this.nameBox.Text) && !string.IsNullOrWhiteSpace(this.accountNameBox.Text) && !string.IsNullOrWhiteSpace(this.accountKeyBox.Text));
			this.testButton.IsEnabled = (!string.IsNullOrWhiteSpace(this.accountNameBox.Text) && !string.IsNullOrWhiteSpace(this.accountKeyBox.Text));
			if (flag)
			{
				ManualValidation.MarkInvalid(this.nameBox, "Project name already used");
				return;
			}
			ManualValidation.ClearValidation(this.nameBox);
		}

		private void TestButton_Click(object sender, RoutedEventArgs e)
		{
			if (!this.ValidateCdnEndpoint())
			{
				return;
			}
			// Changes go to a clone, so testing never changes the real project.
			IProject project = this.editState.GetProject().Clone();
			project.SetProperty("ConnectionString", this.BuildConnectionString());
			project.SetCdnEndpoint(this.cdnEndpoint);
			project.SetNewContainerAccessType(this.containerAccessType);
			project.Name = this.nameBox.Text;
			CloudConnectionTestingResult cloudConnectionTestingResult = this.connectionTestingUIService.ShowConnectionTestingUI(new CloudConnectionTestingParameters
			{
				Project = project,
				UIOwner = this,
				ConnectionService = this.connectionService
			});
			switch (cloudConnectionTestingResult.StopReason)
			{
			case CloudConnectionTestingStopReason.Success:
				this.messageBoxService.Show(this, "Test completed successfully!", "Connection Testing Results", MessageBoxUIButton.OK, MessageBoxUIImage.Information);
				return;
			case CloudConnectionTestingStopReason.Failure:
				this.messageBoxService.Show(this, "Test failed. " + cloudConnectionTestingResult.Message, "Connection Testing Results", MessageBoxUIButton.OK, MessageBoxUIImage.Error);
				return;
			case CloudConnectionTestingStopReason.Cancel:
				return;
			// Any stop reason not handled above is unexpected and throws.
			default:
				throw new Exception();
			}
		}

		private void BrowseButton_Click(object sender, RoutedEventArgs e)
		{
			CdnSettingsWindow cdnSettingsWindow = new CdnSettingsWindow();
			this.compositionService.SatisfyImportsOnce(cdnSettingsWindow);
			ContainerAccessSettings settings = new ContainerAccessSettings();
			settings.SetContainerName(this.cdnEndpoint);
			settings.SetPublicAccess(this.containerAccessType);
			bool? isChecked = this.developmentStorageCheckBox.IsChecked;
			settings.SetIsEnabled(isChecked.Value);
			// The dialog edits this settings object. Its values are copied back only if the dialog
			// returns true, so cancelling keeps the old endpoint and access type.
			cdnSettingsWindow.SetSettings(settings);
			cdnSettingsWindow.Owner = this;
			isChecked = cdnSettingsWindow.ShowDialog();
			if (isChecked.Value)
			{
				this.cdnEndpoint = settings.GetContainerName();
				this.containerAccessType = settings.GetPublicAccess();
			}
		}

		private void NameBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!this.updatingName)
			{
				this.nameEditedByUser = true;
			}
			this.UpdateControls();
		}

		private void AccountNameBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// With development storage ticked, the account name is fixed, so it is not used as a
			// name suggestion.
			if (!this.developmentStorageCheckBox.IsChecked.Value)
			{
				this.SuggestName();
			}
			this.UpdateControls();
		}

		private void AccountKeyBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.UpdateControls();
		}

		/// <summary>
		/// Runs only for new connections whose name the user has not typed. The base name gets the
		/// smallest free number appended, for example "store" taken and "store1" taken gives
		/// "store2".
		/// </summary>
		private void SuggestName()
		{
			if (this.editState.GetConnection() != ConnectionEditMode.New)
			{
				return;
			}
			if (this.nameEditedByUser)
			{
				return;
			}
			this.updatingName = true;
			bool? isChecked = this.developmentStorageCheckBox.IsChecked;
			string flag = isChecked.Value ? "devstoreaccount1" : this.accountNameBox.Text;
			if (this.IsNameTaken(flag))
			{
				int num = 1;
				while (this.IsNameTaken(flag + num.ToString()))
				{
					num++;
				}
				flag += num.ToString();
			}
			this.nameBox.Text = flag;
			this.updatingName = false;
		}

		private void UseSslCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
		{
		}

		private void DevelopmentStorageCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
		{
			bool value = this.developmentStorageCheckBox.IsChecked.Value;
			if (value)
			{
				// Saves the user's values, then fills in the development account, clears the CDN
				// endpoint, turns container access off and locks the account fields.
				AzureConnectionData developmentAccountData = this.connectionService.GetDevelopmentAccountData();
				this.savedAccountName = this.accountNameBox.Text;
				this.savedAccountKey = this.accountKeyBox.Text;
				this.savedName = this.nameBox.Text;
				this.savedCdnEndpoint = this.cdnEndpoint;
				this.savedContainerAccessType = this.containerAccessType;
				this.accountNameBox.Text = developmentAccountData.AccountName;
				this.accountKeyBox.Text = developmentAccountData.AccountKey;
				this.cdnEndpoint = string.Empty;
				this.containerAccessType = BlobContainerPublicAccessType.Off;
				this.SuggestName();
				this.accountNameBox.IsEnabled = false;
				this.accountKeyBox.IsEnabled = false;
			}
			else
			{
				// Restores the values saved when the box was ticked and unlocks the account
				// fields.
				this.accountNameBox.Text = this.savedAccountName;
				this.accountKeyBox.Text = this.savedAccountKey;
				this.nameBox.Text = this.savedName;
				this.cdnEndpoint = this.savedCdnEndpoint;
				this.containerAccessType = this.savedContainerAccessType;
				this.accountNameBox.IsEnabled = true;
				this.accountKeyBox.IsEnabled = true;
			}
			this.UpdateControls();
		}
	}
}

// Missing from the first commit: the two grid handlers CorsEditorWindow.xaml names and no piece defines.
using System.Windows.Controls;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.UI.Windows.Presentation.Utilities;

namespace Dialogs
{
	internal sealed partial class CorsEditorWindow
	{
		// Remembers the origin before the edit, against which the edited one is checked for repeats.
		private void OnGridBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
		{
			isEditing = true;
			var entry = e.Row.Item as CorsEntry;
			originalOriginValue = entry != null ? entry.Value : null;
		}

		// An edited origin is checked and normalized (scheme added, final slash removed) before it is kept;
		// an invalid one keeps the cell in edit mode.
		private void OnGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			if (e.EditAction == DataGridEditAction.Cancel || e.Column != originColumn || isClosing)
			{
				isEditing = false;
				return;
			}

			var textBox = e.EditingElement as TextBox ?? VisualTreeUtilities.GetVisualChild<TextBox>(e.EditingElement);
			if (textBox == null)
			{
				isEditing = false;
				return;
			}

			string origin = textBox.Text ?? string.Empty;
			if (!ValidateOrigin(ref origin, originalOriginValue))
			{
				e.Cancel = true;
				Dispatcher.BeginInvoke(new System.Action(() =>
				{
					textBox.Focus();
					textBox.SelectAll();
				}));
				return;
			}

			if (origin != originalOriginValue)
			{
				textBox.Text = origin;
				isModified = true;
			}
			isEditing = false;
		}
	}
}

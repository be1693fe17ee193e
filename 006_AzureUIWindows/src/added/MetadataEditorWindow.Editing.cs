// Added: the lost half of MetadataEditorWindow (App/Connections/MetadataEditorWindow.cs): the start and end of a cell's
// edit (a name or value is checked when it is committed and only then written to its entry), the entry made of each
// metadata pair, the name match behind the duplicate check, and the text selected when an editing box gets the focus.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using JalvaDor.UI.Windows.Presentation.Utilities;

namespace App.Connections
{
    internal sealed partial class MetadataEditorWindow
    {
        private void MetadataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (this.suppressEdit)
            {
                e.Cancel = true;
                return;
            }
            this.editedName = (e.Row.Item as MetadataEntry)?.Name;
            this.isEditingText = true;
        }

        private void MetadataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            this.isEditingText = false;
            MetadataEntry entry = e.Row.Item as MetadataEntry;
            TextBox editor = e.EditingElement as TextBox ?? VisualTreeUtilities.GetVisualChild<TextBox>(e.EditingElement);
            if (e.EditAction != DataGridEditAction.Commit || this.isClosing || entry == null || editor == null)
            {
                return;
            }
            bool isName = e.Column == this.nameColumn;
            if (isName ? !this.ValidateName(editor.Text, this.editedName) : !this.ValidateValue(editor.Text))
            {
                e.Cancel = true;
                return;
            }
            if (isName)
            {
                entry.Name = editor.Text;
            }
            else
            {
                entry.Value = editor.Text;
            }
            this.isModified = true;
        }

        private sealed partial class DelegateCache
        {
            public MetadataEntry CreateEntry(KeyValuePair<string, string> pair)
            {
                return new MetadataEntry { Name = pair.Key, Value = pair.Value };
            }

            public void OnTextBoxFocused(object sender)
            {
                ((TextBox)sender).SelectAll();
            }
        }

        private sealed partial class NameMatcher
        {
            // Azure metadata names are case-insensitive.
            public bool Matches(MetadataEntry entry)
            {
                return string.Equals(entry.Name, this.CandidateName, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}

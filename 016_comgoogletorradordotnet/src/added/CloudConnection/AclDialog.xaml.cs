// Missing from the first commit: the code-behind of the Google ACL dialog that GoogleAclPropertyEditor opens with the
// node's ACL (option: the bucket's default object ACL). Each entry is a row (scope, ID, permission); OK checks the IDs,
// saves the ACL to the node and hands it back (pj).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using JalvaDor.Framework.Threading;
using JalvaDor.Google.Contracts.AccessControl;
using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Google.UI.Windows;
using AclEntryModel = JalvaDor.Google.UI.Windows.FileSystem.Properties.AccessControl.GoogleAclEntry;

namespace CloudConnection
{
    internal sealed partial class AclDialog : Window
    {
        [Import]
        private IGoogleAclService _aclService = null;

        private readonly string _nodeID;
        private readonly GoogleAcl _acl;
        private readonly IGoogleFileSystemProvider _provider;
        private readonly bool _option;
        private readonly GoogleAclPermissionModel[] _permissions;
        private readonly ObservableCollection<AclEntryModel> _entries = new ObservableCollection<AclEntryModel>();
        private GoogleAcl _result;

        public AclDialog(string nodeID, GoogleAcl acl, IGoogleFileSystemProvider provider, bool option)
        {
            InitializeComponent();

            _nodeID = nodeID;
            _acl = acl ?? new GoogleAcl();
            _provider = provider;
            _option = option;

            // Objects (and the default object ACL of a bucket) know no WRITE permission.
            _permissions = provider.IsObjectID(nodeID) || option
                ? new[] { GoogleAclPermissionModel.Read, GoogleAclPermissionModel.FullControl, GoogleAclPermissionModel.None }
                : new[] { GoogleAclPermissionModel.Read, GoogleAclPermissionModel.Write, GoogleAclPermissionModel.FullControl, GoogleAclPermissionModel.None };

            ScopeColumn.ItemsSource = Enum.GetValues(typeof(GoogleAclScopeType));
            PermissionColumn.ItemsSource = _permissions;

            if (_acl.Entries != null)
            {
                foreach (GoogleAclEntry entry in _acl.Entries)
                {
                    var model = new AclEntryModel
                    {
                        Scope = entry.Scope.Type,
                        ScopeId = entry.Scope.Id,
                        Permission = ToModel(entry.Permission),
                        Permissions = _permissions
                    };
                    model.SetTargetName(entry.Scope.Name);
                    _entries.Add(model);
                }
            }

            EntriesGrid.ItemsSource = _entries;
        }

        /// <summary>The ACL saved by OK.</summary>
        public GoogleAcl pj()
        {
            return _result;
        }

        private static GoogleAclPermissionModel ToModel(GoogleAclPermission permission)
        {
            switch (permission)
            {
                case GoogleAclPermission.Read: return GoogleAclPermissionModel.Read;
                case GoogleAclPermission.Write: return GoogleAclPermissionModel.Write;
                case GoogleAclPermission.FullControl: return GoogleAclPermissionModel.FullControl;
                default: return GoogleAclPermissionModel.None;
            }
        }

        private static GoogleAclPermission FromModel(GoogleAclPermissionModel permission)
        {
            switch (permission)
            {
                case GoogleAclPermissionModel.Read: return GoogleAclPermission.Read;
                case GoogleAclPermissionModel.Write: return GoogleAclPermission.Write;
                case GoogleAclPermissionModel.FullControl:
                case GoogleAclPermissionModel.Owner: return GoogleAclPermission.FullControl;
                default: return GoogleAclPermission.None;
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            var model = new AclEntryModel { Scope = GoogleAclScopeType.UserByEmail, Permission = GoogleAclPermissionModel.Read, Permissions = _permissions };
            _entries.Add(model);
            EntriesGrid.SelectedItem = model;
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            var model = EntriesGrid.SelectedItem as AclEntryModel;
            if (model != null)
            {
                _entries.Remove(model);
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            EntriesGrid.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);

            foreach (AclEntryModel model in _entries)
            {
                GoogleAclScopeIdCategory? category = null;
                switch (model.Scope)
                {
                    case GoogleAclScopeType.UserByID:
                    case GoogleAclScopeType.GroupByID:
                        category = GoogleAclScopeIdCategory.Id;
                        break;
                    case GoogleAclScopeType.GroupByDomain:
                        category = GoogleAclScopeIdCategory.Domain;
                        break;
                }
                if (category != null)
                {
                    string error = _aclService.ValidateAclScopeId(model.ScopeId, category);
                    if (error != null)
                    {
                        MessageBox.Show(this, error, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        EntriesGrid.SelectedItem = model;
                        return;
                    }
                }
            }

            var acl = new GoogleAcl
            {
                OwnerId = _acl.OwnerId,
                Entries = _entries.Select(model =>
                {
                    var entry = new GoogleAclEntry { Permission = FromModel(model.Permission) };
                    entry.Scope.Type = model.Scope;
                    entry.Scope.Id = model.ScopeId;
                    entry.Scope.Name = model.GetTargetName();
                    return entry;
                }).ToArray()
            };

            try
            {
                AsyncBridge.RunSync(() => _aclService.SetAclAsync(_provider.Project, _nodeID, _aclService.Normalize(acl), _option));
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            _result = acl;
            DialogResult = true;
        }
    }
}

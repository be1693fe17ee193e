using JalvaDor.Google.Contracts.AccessControl;
using JalvaDor.Google.UI.Windows.FileSystem.Properties.AccessControl;

namespace JalvaDor.Google.UI.Windows.FileSystem.Properties.AccessControl;

/// <summary>
/// Represents a model for an ACL editor.
/// </summary>
internal sealed class GoogleAclEntry
{
    private string targetName;

    /// <summary>
    /// Gets or sets the Scope.
    /// </summary>
    /// <value>
    /// The Scope.
    /// </value>
    public GoogleAclScopeType Scope { get; set; }

    /// <summary>
    /// Gets or sets the ScopeId.
    /// </summary>
    /// <value>
    /// The ScopeId.
    /// </value>
    public string ScopeId { get; set; }

    /// <summary>
    /// Gets the target name.
    /// </summary>
    /// <returns>
    /// The target name.
    /// </returns>
    public string GetTargetName()
    {
        return targetName;
    }

    /// <summary>
    /// Sets the target name.
    /// </summary>
    /// <param name="value">
    /// The value.
    /// </param>
    public void SetTargetName(string value)
    {
        targetName = value;
    }

    /// <summary>
    /// Gets or sets the Permission.
    /// </summary>
    /// <value>
    /// The Permission.
    /// </value>
    public GoogleAclPermissionModel Permission { get; set; }

    /// <summary>
    /// Gets or sets the Permissions.
    /// </summary>
    /// <value>
    /// The Permissions.
    /// </value>
    public GoogleAclPermissionModel[] Permissions { get; set; }
}

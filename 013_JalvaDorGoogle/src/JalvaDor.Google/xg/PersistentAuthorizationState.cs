/*
 * Subclasses the DotNetOpenAuth OAuth2 AuthorizationState, and its constructor with optional
 * scopes, SaveChanges and Delete pass straight through to the base class.
 */
using System.Collections.Generic;
using DotNetOpenAuth.OAuth2;

/// <inheritdoc />
internal sealed class PersistentAuthorizationState : AuthorizationState
{
    /// <inheritdoc />
    public PersistentAuthorizationState(IEnumerable<string>
        scopes = null) : base(scopes)
    {
    }

    /// <inheritdoc />
    public override void SaveChanges()
    {
        base.SaveChanges();
    }

    /// <inheritdoc />
    public override void Delete()
    {
        base.Delete();
    }
}

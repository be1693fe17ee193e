/*
 * Base for disposable types that also report a label through GetLabel.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;


internal abstract class NamedDisposable : System.IDisposable {
    
    public abstract string GetLabel();
    
    public abstract void Dispose();
}

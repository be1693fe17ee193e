/*
 * Wraps a lazily created MEF export together with the container that produced it, so that a caller
 * reads the exported object through Value and gives it back with Dispose.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using JalvaDor.Contracts.ComponentModel.Composition;


internal sealed class LazyExportScope<T> : IComponentScope<T>, System.IDisposable where T : class {
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly System.Lazy<T> export;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly System.ComponentModel.Composition.Hosting.CompositionContainer container;
    
    public LazyExportScope(System.Lazy<T> export, CompositionContainer container) {
        this.export = export;
        this.container = container;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public T Value {
        get {
            return this.export.Value;
        }
    }

    /// <summary>
    /// Hands the export back to the container that created it, so Value should only be read before
    /// this call.
    /// </summary>
    public void Dispose() {
        this.container.ReleaseExport<T>(this.export);
    }
}

/// <summary>
/// COM interface, IUnknown-based and imported by its GUID, for controlling an asynchronous
/// operation's mode, start, progress check and end. Because the interface is IUnknown-based,
/// declaration order fixes the vtable slots, so the methods must not be reordered.
/// </summary>
[System.Runtime.InteropServices.ComImport]
[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[System.Runtime.InteropServices.Guid("3D8B0590-F691-11d2-8EA9-006097DF5BD4")]
internal interface IAsyncOperationControl
{
    void SetAsyncMode([System.Runtime.InteropServices.In] int asyncMode);

    void GetAsyncMode(out int asyncMode);

    void StartOperation([System.Runtime.InteropServices.In] System.Runtime.InteropServices.ComTypes.IBindCtx reserved);

    void InOperation(out int inOperation);

    void EndOperation([System.Runtime.InteropServices.In] int result, [System.Runtime.InteropServices.In] System.Runtime.InteropServices.ComTypes.IBindCtx reserved, [System.Runtime.InteropServices.In] uint effects);
}

using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// How a package replaces one already installed (the IASSEMBLYCACHE_INSTALL_FLAG values).
/// </summary>
internal enum InstallFileFlags
{
    /// <summary>
    /// Keeps the installed package.
    /// </summary>
    None = 0,

    /// <summary>
    /// Replaces the installed package when its file version is lower.
    /// </summary>
    Refresh = 1,

    /// <summary>
    /// Replaces the installed package whatever its version.
    /// </summary>
    Overwrite = 2,
}

/// <summary>
/// JalvaDor product installer - installs the product's packages (strong-named assemblies) in the global assembly cache
/// under a reference to the product, and removes them again. Plain files stay where the setup put them.
/// </summary>
internal sealed class FileShredder
{
    /// <summary>
    /// FUSION_REFCOUNT_OPAQUE_STRING_GUID: the reference is the product's name, described by its install root.
    /// </summary>
    private static readonly Guid OpaqueStringScheme = new Guid("2ec93463-b0c3-45e1-8364-327e96aea856");

    /// <summary>
    /// The reference the packages are installed under.
    /// </summary>
    private readonly InstallReference[] reference;

    /// <summary>
    /// The global assembly cache, opened at the first package.
    /// </summary>
    private IAssemblyCache cache;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileShredder"/> class.
    /// </summary>
    /// <param name="productName">The product the packages are installed for.</param>
    /// <param name="installRoot">The folder the product is installed in.</param>
    public FileShredder(string productName, string installRoot)
    {
        this.reference = new[]
        {
            new InstallReference
            {
                Size = Marshal.SizeOf(typeof(InstallReference)),
                Scheme = OpaqueStringScheme,
                Identifier = productName,
                Description = installRoot,
            },
        };
    }

    /// <summary>
    /// Installs a package in the global assembly cache.
    /// </summary>
    /// <param name="path">The file.</param>
    /// <param name="ignorePlainFiles">True to leave a file that is no package (not a strong-named assembly) as it is; false to fail on it.</param>
    /// <param name="flags">How the package replaces one already installed.</param>
    public void InstallFileOrPackage(string path, bool ignorePlainFiles, InstallFileFlags flags)
    {
        AssemblyName name = GetPackageName(path);
        if (name == null)
        {
            if (ignorePlainFiles)
            {
                return;
            }

            throw new BadImageFormatException("The file is not a strong-named assembly.", path);
        }

        Marshal.ThrowExceptionForHR(this.GetCache().InstallAssembly((int)flags, path, this.reference));
        Trace.TraceInformation("Installed in the global assembly cache: {0}", name.FullName);
    }

    /// <summary>
    /// Removes the product's reference to a package, and the package with its last reference.
    /// </summary>
    /// <param name="path">The file.</param>
    public void RemoveFileOrPackage(string path)
    {
        AssemblyName name = GetPackageName(path);
        if (name == null)
        {
            return;
        }

        int disposition;
        Marshal.ThrowExceptionForHR(this.GetCache().UninstallAssembly(0, name.FullName, this.reference, out disposition));
        Trace.TraceInformation("Removed from the global assembly cache ({0}): {1}", (UninstallDisposition)disposition, name.FullName);
    }

    /// <summary>
    /// Gets the name of a strong-named assembly.
    /// </summary>
    /// <param name="path">The file.</param>
    /// <returns>The assembly name, or null when the file is no strong-named assembly.</returns>
    private static AssemblyName GetPackageName(string path)
    {
        try
        {
            AssemblyName name = AssemblyName.GetAssemblyName(path);
            byte[] token = name.GetPublicKeyToken();
            return token != null && token.Length != 0 ? name : null;
        }
        catch (BadImageFormatException)
        {
            return null;
        }
    }

    private IAssemblyCache GetCache()
    {
        if (this.cache == null)
        {
            Marshal.ThrowExceptionForHR(CreateAssemblyCache(out this.cache, 0));
        }

        return this.cache;
    }

    [DllImport("fusion.dll")]
    private static extern int CreateAssemblyCache(out IAssemblyCache ppAsmCache, int dwReserved);

    /// <summary>
    /// The IASSEMBLYCACHE_UNINSTALL_DISPOSITION values.
    /// </summary>
    private enum UninstallDisposition
    {
        Unknown = 0,
        Uninstalled = 1,
        StillInUse = 2,
        AlreadyUninstalled = 3,
        DeletePending = 4,
        HasInstallReferences = 5,
        ReferenceNotFound = 6,
    }

    /// <summary>
    /// FUSION_INSTALL_REFERENCE.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct InstallReference
    {
        public int Size;
        public int Flags;
        public Guid Scheme;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Identifier;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Description;
    }

    /// <summary>
    /// The global assembly cache (fusion's IAssemblyCache).
    /// </summary>
    [ComImport]
    [Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IAssemblyCache
    {
        [PreserveSig]
        int UninstallAssembly(int dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName, [MarshalAs(UnmanagedType.LPArray)] InstallReference[] pRefData, out int pulDisposition);

        [PreserveSig]
        int QueryAssemblyInfo(int dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName, IntPtr pAsmInfo);

        [PreserveSig]
        int CreateAssemblyCacheItem(int dwFlags, IntPtr pvReserved, out IntPtr ppAsmItem, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName);

        [PreserveSig]
        int CreateAssemblyScavenger([MarshalAs(UnmanagedType.IUnknown)] out object ppAsmScavenger);

        [PreserveSig]
        int InstallAssembly(int dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszManifestFilePath, [MarshalAs(UnmanagedType.LPArray)] InstallReference[] pRefData);
    }
}

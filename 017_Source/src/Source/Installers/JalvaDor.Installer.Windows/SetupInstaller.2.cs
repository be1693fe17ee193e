using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// JalvaDor product installer - arguments, trace, shortcuts and components.
/// </summary>
internal sealed partial class SetupInstaller
{
    /// <summary>
    /// The name of the Start menu shortcut.
    /// </summary>
    private const string ShortcutName = "JalvaDor.lnk";

    /// <summary>
    /// The program the shortcut starts.
    /// </summary>
    private const string ProgramFileName = "JalvaDor.exe";

    /// <summary>
    /// The worker service registered as the product's Windows service.
    /// </summary>
    private const string ServiceFileName = "CC.Worker.Service.exe";

    /// <summary>
    /// The custom data the installer was run with.
    /// </summary>
    private IDictionary<string, string> customData;

    /// <summary>
    /// Sends the trace to the console, written at once.
    /// </summary>
    private void InitializeTrace()
    {
        Trace.AutoFlush = true;
        foreach (TraceListener listener in Trace.Listeners)
        {
            if (listener is ConsoleTraceListener)
            {
                return;
            }
        }

        Trace.Listeners.Add(new ConsoleTraceListener());
    }

    /// <summary>
    /// Gets a custom data value.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns>The value, or null when it was not given.</returns>
    private string GetCustomData(string key)
    {
        string value;
        return this.customData.TryGetValue(key, out value) ? value : null;
    }

    /// <summary>
    /// Gets the folder the product is installed in: InstallRoot, else the folder of the installer itself.
    /// </summary>
    /// <returns>The install root.</returns>
    private string GetInstallRoot()
    {
        return this.GetCustomData("InstallRoot") ?? Path.GetDirectoryName(this.GetType().Assembly.Location);
    }

    /// <summary>
    /// Gets the installer of the product's files.
    /// </summary>
    /// <returns>The file installer.</returns>
    private FileShredder GetChickenInstaller()
    {
        return new FileShredder("JalvaDor", this.GetInstallRoot());
    }

    /// <summary>
    /// Gets the path of the Start menu shortcut.
    /// </summary>
    /// <returns>The shortcut path.</returns>
    private static string GetShortcutPath()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), ShortcutName);
    }

    /// <summary>
    /// Creates the Start menu shortcut to the program.
    /// </summary>
    private void CreateShortcuts()
    {
        string installRoot = this.GetInstallRoot();
        ShortcutInterop.IShortcutLink link = ShortcutInterop.CreateShortcutLink();
        try
        {
            link.SetPath(Path.Combine(installRoot, ProgramFileName));
            link.SetWorkingDirectory(installRoot);
            link.SetDescription("JalvaDor");

            string shortcutPath = GetShortcutPath();
            ((IPersistFile)link).Save(shortcutPath, true);
            Trace.TraceInformation("Shortcut created: {0}", shortcutPath);
        }
        finally
        {
            Marshal.ReleaseComObject(link);
        }
    }

    /// <summary>
    /// Deletes the Start menu shortcut.
    /// </summary>
    private void DeleteShortcuts()
    {
        string shortcutPath = GetShortcutPath();
        if (File.Exists(shortcutPath))
        {
            File.Delete(shortcutPath);
            Trace.TraceInformation("Shortcut deleted: {0}", shortcutPath);
        }
    }

    /// <summary>
    /// Registers the worker service with the service control manager.
    /// </summary>
    private void RegisterComponents()
    {
        string servicePath = Path.Combine(this.GetInstallRoot(), ServiceFileName);
        ServiceInterop.CreateAutoStartService(Path.GetFileNameWithoutExtension(ServiceFileName), "JalvaDor Worker Service", servicePath);
        Trace.TraceInformation("Service registered: {0}", servicePath);
    }

    /// <summary>
    /// Stops and removes the worker service.
    /// </summary>
    private void UnregisterComponents()
    {
        ServiceInterop.StopAndDeleteService(Path.GetFileNameWithoutExtension(ServiceFileName));
        Trace.TraceInformation("Service unregistered: {0}", ServiceFileName);
    }
}

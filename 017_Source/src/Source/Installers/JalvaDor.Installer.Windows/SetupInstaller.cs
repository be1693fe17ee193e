/*
 * Runs one installer phase, chosen by the "Action" entry of the custom data: Install, Rollback,
 * Uninstall or Commit. Install and Rollback walk a fixed list of paths under the install root and
 * hand each file that exists on disk to the FileShredder returned by GetChickenInstaller. Install
 * goes in list order and Rollback goes in reverse. Commit creates shortcuts and registers
 * components, and Uninstall deletes shortcuts and unregisters components. Install logs and
 * rethrows its failure, while the other three phases log errors and carry on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using JalvaDor.Contracts.Installation;

/// <summary>
/// JalvaDor product installer - installation implementation.
/// </summary>
[Export(typeof(IProductInstaller))]
internal sealed partial class SetupInstaller : IProductInstaller
{
    /// <summary>
    /// Runs the installer with the given custom data.
    /// </summary>
    /// <param name="customData">Custom data to pass to the installer.</param>
    public void Run(IDictionary<string, string> customData)
    {
        // The dictionary is stored in the field before tracing is initialized and before any
        // GetCustomData lookup below.
        this.customData = customData;

        this.InitializeTrace();

        string action = this.GetCustomData("Action");

        // Writes an empty trace line so each run starts on a fresh line in the shared trace
        // output.
        Trace.WriteLine(string.Empty);
        // Records the local time in invariant format, the action, the install root and this
        // assembly's version. A missing root is logged as "[none]" instead of an empty slot.
        Trace.TraceInformation("{0} - Running {1}({2}) for JalvaDor version {3}.", DateTime.Now.ToString(CultureInfo.InvariantCulture), action, this.GetCustomData("InstallRoot") ?? "[none]", this.GetType().Assembly.GetName().Version.ToString());

        // The comparisons are ordinal and case-sensitive, so a value such as "install" matches no
        // branch and reaches the throw below.
        if (action == "Install")
        {
            this.DoInstallation();
        }
        else if (action == "Rollback")
        {
            this.DoRollback();
        }
        else if (action == "Uninstall")
        {
            this.DoUninstallation();
        }
        else if (action == "Commit")
        {
            this.Commit();
        }
        else
        {
            // A missing Action, which comes back as null, also lands here, so Run fails before
            // touching any file.
            throw new Exception("Unknown action.");
        }
    }

    /// <summary>
    /// Installs the product.
    /// </summary>
    private void DoInstallation()
    {
        try
        {
            FileShredder installer = this.GetChickenInstaller();

            // GetInstalledFiles is an iterator, so paths are produced one at a time as the loop
            // advances. Listed files that are absent are skipped without any message, so a payload
            // that lacks some entries still installs.
            foreach (string filePath in this.GetInstalledFiles())
            {
                if (File.Exists(filePath))
                {
                    // Each present file is passed with InstallFileFlags.Overwrite. An exception
                    // here stops the loop, so files later in the list are not processed.
                    installer.InstallFileOrPackage(filePath, true, InstallFileFlags.Overwrite);
                }
            }

            Trace.TraceInformation("File installation succeeded.");
        }
        catch (Exception e)
        {
            Trace.TraceError(e.ToString());
            // The bare throw keeps the original stack trace and lets the caller see that
            // installation failed. Rollback, uninstall and commit never rethrow.
            throw;
        }
    }

    /// <summary>
    /// Rollback of installation.
    /// </summary>
    private void DoRollback()
    {
        try
        {
            FileShredder installer = this.GetChickenInstaller();

            // Reverse buffers the whole list and then yields it backwards, so removal undoes
            // installation in the opposite order. For example, Updater.exe is removed first and
            // appsettings.json last.
            foreach (string filePath in this.GetInstalledFiles().Reverse())
            {
                // Each removal has its own try block, so one failing file is logged and the
                // remaining files are still removed.
                try
                {
                    if (File.Exists(filePath))
                    {
                        installer.RemoveFileOrPackage(filePath);
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }
            }

            Trace.TraceInformation("File installation rollback succeeded.");
        }
        catch (Exception e)
        {
            // This outer catch covers failures outside the loop, such as obtaining the installer.
            // Rollback therefore only logs and never propagates an error to Run's caller.
            Trace.TraceError(e.ToString());
        }
    }

    /// <summary>
    /// Uninstalls the product.
    /// </summary>
    private void DoUninstallation()
    {
        // Each step has its own try block, so UnregisterComponents still runs when shortcut
        // deletion fails.
        try
        {
            this.DeleteShortcuts();
        }
        catch (Exception e)
        {
            Trace.TraceError(e.ToString());
        }

        try
        {
            this.UnregisterComponents();
        }
        catch (Exception e)
        {
            Trace.TraceError(e.ToString());
        }

        // This message is written even if either step above logged an error, so check the trace
        // for TraceError entries before trusting it.
        Trace.TraceInformation("Product uninstallation succeeded.");
    }

    /// <summary>
    /// Commit of installation.
    /// </summary>
    private void Commit()
    {
        try
        {
            // As in uninstallation, a shortcut failure is logged and does not prevent component
            // registration.
            this.CreateShortcuts();
        }
        catch (Exception e)
        {
            Trace.TraceError(e.ToString());
        }

        try
        {
            this.RegisterComponents();
        }
        catch (Exception e)
        {
            Trace.TraceError(e.ToString());
        }

        // Logged unconditionally, like the uninstall message, even after a step has failed.
        Trace.TraceInformation("Product commit succeeded.");
    }

    /// <summary>
    /// Gets the installed files.
    /// </summary>
    /// <returns>An enumerable of file paths.</returns>
    private IEnumerable<string> GetInstalledFiles()
    {
        // The root is read when enumeration starts, not when GetInstalledFiles is called. Each
        // enumeration re-reads it and rebuilds every path from it.
        string installRoot = this.GetInstallRoot();
        // Order matters because Install follows it forwards and Rollback follows it backwards.
        yield return Path.Combine(installRoot, "appsettings.json");
        yield return Path.Combine(installRoot, "CC.Core.deps.json");
        yield return Path.Combine(installRoot, "CC.Core.dll");
        yield return Path.Combine(installRoot, "CC.Core.pdb");
        yield return Path.Combine(installRoot, "CC.Local.deps.json");
        yield return Path.Combine(installRoot, "CC.Local.dll");
        yield return Path.Combine(installRoot, "CC.Local.pdb");
        yield return Path.Combine(installRoot, "CC.MaestroConnector.deps.json");
        yield return Path.Combine(installRoot, "CC.MaestroConnector.dll");
        yield return Path.Combine(installRoot, "CC.MaestroConnector.pdb");
        yield return Path.Combine(installRoot, "CC.Worker.Service.deps.json");
        yield return Path.Combine(installRoot, "CC.Worker.Service.dll");
        yield return Path.Combine(installRoot, "CC.Worker.Service.exe");
        yield return Path.Combine(installRoot, "CC.Worker.Service.pdb");
        yield return Path.Combine(installRoot, "CC.Worker.Service.Windows.deps.json");
        yield return Path.Combine(installRoot, "CC.Worker.Service.Windows.dll");
        yield return Path.Combine(installRoot, "CC.Worker.Service.Windows.pdb");
        yield return Path.Combine(installRoot, "Autofac.Configuration.dll");
        yield return Path.Combine(installRoot, "Autofac.dll");
        yield return Path.Combine(installRoot, "Autofac.Extensions.DependencyInjection.dll");
        yield return Path.Combine(installRoot, "Autofac.Integration.Wcf.dll");
        yield return Path.Combine(installRoot, "JalvaDor.Contracts.dll");
        yield return Path.Combine(installRoot, "CommonServiceLocator.dll");
        yield return Path.Combine(installRoot, "CsvHelper.dll");
        yield return Path.Combine(installRoot, "DotNetZip.dll");
        yield return Path.Combine(installRoot, "efcore.indexedproperties.dll");
        yield return Path.Combine(installRoot, "efcore.indexedproperties.pdb");
        yield return Path.Combine(installRoot, "EFCoreSecondLevelCacheInterceptor.dll");
        yield return Path.Combine(installRoot, "Microsoft.ApplicationInsights.dll");
        yield return Path.Combine(installRoot, "Microsoft.ApplicationInsights.pdb");
        yield return Path.Combine(installRoot, "Microsoft.AspNetCore.Metadata.dll");
        yield return Path.Combine(installRoot, "Microsoft.AspNetCore.StaticFiles.dll");
        yield return Path.Combine(installRoot, "Microsoft.EntityFrameworkCore.dll");
        yield return Path.Combine(installRoot, "Microsoft.Extensions.Caching.Memory.dll");
        yield return Path.Combine(installRoot, "Microsoft.Extensions.Configuration.Abstractions.dll");
        yield return Path.Combine(installRoot, "Microsoft.Extensions.Configuration.dll");
        yield return Path.Combine(installRoot, "Microsoft.Extensions.Configuration.FileExtensions.dll");
        yield return Path.Combine(installRoot, "Microsoft.Extensions.Configuration.Json.dll");
        yield return Path.Combine(installRoot, "Microsoft.Extensions.Hosting.dll");
        yield return Path.Combine(installRoot, "Microsoft.Extensions.Logging.Abstractions.dll");
        yield return Path.Combine(installRoot, "Microsoft.Extensions.Logging.Console.dll");
        yield return Path.Combine(installRoot, "Microsoft.Extensions.Logging.dll");
        yield return Path.Combine(installRoot, "Microsoft.IdentityModel.Abstractions.dll");
        yield return Path.Combine(installRoot, "Microsoft.IdentityModel.Clients.ActiveDirectory.dll");
        yield return Path.Combine(installRoot, "Microsoft.IdentityModel.JsonWebTokens.dll");
        yield return Path.Combine(installRoot, "Microsoft.IdentityModel.Logging.dll");
        yield return Path.Combine(installRoot, "Microsoft.IdentityModel.Tokens.dll");
        yield return Path.Combine(installRoot, "Microsoft.OData.Core.dll");
        yield return Path.Combine(installRoot, "Microsoft.OData.Edm.dll");
        yield return Path.Combine(installRoot, "Microsoft.Spatial.dll");
        yield return Path.Combine(installRoot, "Microsoft.WindowsAzure.Storage.dll");
        yield return Path.Combine(installRoot, "Microsoft.WindowsAzure.Storage.pdb");
        yield return Path.Combine(installRoot, "Newtonsoft.Json.dll");
        yield return Path.Combine(installRoot, "NuGet.Versioning.dll");
        yield return Path.Combine(installRoot, "SendGrid.dll");
        yield return Path.Combine(installRoot, "SendGrid.pdb");
        yield return Path.Combine(installRoot, "Serilog.dll");
        yield return Path.Combine(installRoot, "Serilog.Extensions.Hosting.dll");
        yield return Path.Combine(installRoot, "Serilog.Settings.Configuration.dll");
        yield return Path.Combine(installRoot, "Serilog.Sinks.File.dll");
        yield return Path.Combine(installRoot, "Serilog.Sinks.PeriodicBatching.dll");
        yield return Path.Combine(installRoot, "SharpZipLib.dll");
        yield return Path.Combine(installRoot, "System.Buffers.dll");
        yield return Path.Combine(installRoot, "System.Data.SQLite.dll");
        yield return Path.Combine(installRoot, "System.Diagnostics.DiagnosticSource.dll");
        yield return Path.Combine(installRoot, "System.IdentityModel.Tokens.Jwt.dll");
        yield return Path.Combine(installRoot, "System.Management.dll");
        yield return Path.Combine(installRoot, "System.Memory.dll");
        yield return Path.Combine(installRoot, "System.Numerics.Vectors.dll");
        yield return Path.Combine(installRoot, "System.Runtime.CompilerServices.Unsafe.dll");
        yield return Path.Combine(installRoot, "System.ServiceModel.Http.dll");
        yield return Path.Combine(installRoot, "System.Text.Encoding.CodePages.dll");
        yield return Path.Combine(installRoot, "WindowsAzure.Storage.dll");
        yield return Path.Combine(installRoot, "WindowsAzure.Storage.pdb");
        // The relative part carries its own subfolder, so Path.Combine yields root\x64\... and the
        // architecture-specific copies stay apart from the top-level System.Data.SQLite.dll.
        yield return Path.Combine(installRoot, "x64\\SQLite.Interop.dll");
        yield return Path.Combine(installRoot, "x64\\SQLite.Interop.pdb");
        yield return Path.Combine(installRoot, "x64\\System.Data.SQLite.dll");
        yield return Path.Combine(installRoot, "x64\\System.Data.SQLite.pdb");
        yield return Path.Combine(installRoot, "x86\\SQLite.Interop.dll");
        yield return Path.Combine(installRoot, "x86\\SQLite.Interop.pdb");
        yield return Path.Combine(installRoot, "x86\\System.Data.SQLite.dll");
        yield return Path.Combine(installRoot, "x86\\System.Data.SQLite.pdb");
        yield return Path.Combine(installRoot, "appsettings.Enterprise.json");
        yield return Path.Combine(installRoot, "appsettings.Enterprise.json");
        // Files in this subfolder are listed one by one. The folder itself is not an entry, so
        // only the files are installed or removed, not the folder.
        yield return Path.Combine(installRoot, "f66637c6fb32832de69b39250de7787f\\f66637c6fb32832de69b39250de7787f.json");
        yield return Path.Combine(installRoot, "f66637c6fb32832de69b39250de7787f\\PipelinePlugin.Local.Enterprise.AllProducts.dll");
        yield return Path.Combine(installRoot, "f66637c6fb32832de69b39250de7787f\\PipelinePlugin.Local.Enterprise.AllProducts.pdb");
        // As the last entry, this file is installed last and removed first during rollback.
        yield return Path.Combine(installRoot, "Updater.exe");
    }
}

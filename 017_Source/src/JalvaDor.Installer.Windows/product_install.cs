/*
 * Runs one installer step named by the ACTION argument and logs progress through Trace. INSTALL
 * stops services for each listed backup file that exists, ROLLBACK starts them again in reverse
 * order, COMMIT cleans up the backup and UNINSTALL removes the product. The argument dictionary is
 * kept in a class field that the partial class's helpers share. Each handler catches and logs its
 * own exceptions, while an ACTION outside the four known values makes Run throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Installation;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

[Export(typeof(IProductInstaller))]
internal sealed partial class JalvaDorInstaller : IProductInstaller
{
    public void Run(IDictionary<string, string> arguments)
    {
        // Stored before logging is initialized and before any argument is read, since the helpers
        // below are called after it.
        _arguments = arguments;
        InitializeLogging();

        var action = GetArgument("ACTION");
        // Writes an empty line so each run's entries start apart from earlier ones in the log.
        Trace.WriteLine(string.Empty);

        // When INSTALLARCH is absent, GetArgument's null falls back to "x64" for the log entry.
        Trace.TraceInformation(
            "[{0}] Initiating Installation_Product.{1}... [INSTALLDIR={3}] Version={2}",
            DateTime.Now.ToString(CultureInfo.InvariantCulture),
            action,
            GetArgument("INSTALLARCH") ?? "x64",
            typeof(JalvaDorInstaller).Assembly.GetName().Version.ToString());

        // Matching is exact and case-sensitive, so for example "install" reaches the default
        // branch and throws.
        switch (action)
        {
            case "INSTALL":
                Install();
                break;

            case "ROLLBACK":
                Rollback();
                break;

            case "COMMIT":
                Commit();
                break;

            case "UNINSTALL":
                Uninstall();
                break;

            default:
                throw new Exception("Unknown ACTION encountered in installer arguments");
        }
    }

    void Install()
    {
        try
        {
            // The controller is fetched once, and one try wraps the whole loop, so a failure here
            // or in any StopService call ends the loop and the remaining files are left
            // unprocessed.
            var service = GetServiceController();
            
            foreach (var file in GetBackupFiles())
            {
                // Paths with no file on disk are skipped, so only backup files that are present
                // cause a stop call.
                if(File.Exists(file))
                    service.StopService(file, true, 2);
            }
        }
        catch (Exception e)
        {
            Trace.TraceError(e.ToString());
        }
    }

    void Rollback()
    {
        try
        {
            var service = GetServiceController();

            // Reverse walks the list from its last entry to its first, the opposite of the order
            // Install uses. The inner try logs each failure and moves on, so one failed start does
            // not prevent the rest from being attempted.
            foreach (var file in GetBackupFiles().Reverse())
            {
                try
                {
                    if (File.Exists(file))
                        service.StartService(file);
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }
            }
        }
        catch (Exception e)
        {
            Trace.TraceError(e.ToString());
        }
    }

    void Commit()
    {
        try
        {
            // Only the cleanup runs on commit, and any failure is logged rather than rethrown.
            CleanupBackup();
        }
        catch (Exception e)
        {
            Trace.TraceError(e.ToString());
        }
    }

    void Uninstall()
    {
        try
        {
            // A failed uninstall is logged, and Run still returns normally.
            UninstallDotnetProduct();
        }
        catch (Exception e)
        {
            Trace.TraceError(e.ToString());
        }
    }

    /// <summary>
    /// The sequence is lazy, so GetBackupFolder runs only once enumeration starts, and each path
    /// lies under the "backup" subfolder of that folder.
    /// </summary>
    IEnumerable<string> GetBackupFiles()
    {
        var backupFolder = GetBackupFolder();
        yield return Path.Combine(backupFolder, @"backup\Serilog.Sinks.Map.dll");
        yield return Path.Combine(backupFolder, @"backup\Serilog.Sinks.Email.dll");
        yield return Path.Combine(backupFolder, @"backup\Serilog.Sinks.Console.dll");
        yield return Path.Combine(backupFolder, @"backup\Serilog.Settings.Configuration.dll");
        yield return Path.Combine(backupFolder, @"backup\Serilog.Extensions.Logging.dll");
        yield return Path.Combine(backupFolder, @"backup\Serilog.AspNetCore.dll");
        yield return Path.Combine(backupFolder, @"backup\Serilog.dll");
        yield return Path.Combine(backupFolder, @"backup\SharedData\JalvaDor.Domain.dll");
        yield return Path.Combine(backupFolder, @"backup\SharedData\JalvaDor.Common.dll");
        yield return Path.Combine(backupFolder, @"backup\Plugins\UPload\JalvaDor.Worker.FileUpload.dll");
        yield return Path.Combine(backupFolder, @"backup\Plugins\UPload\JalvaDor.Worker.FileUpload.deps.json");
        yield return Path.Combine(backupFolder, @"backup\Plugins\UPload\JalvaDor.Worker.FileUpload.runtimeconfig.json");
        yield return Path.Combine(backupFolder, @"backup\Plugins\merge\JalvaDor.Worker.PDALAS.dll");
        yield return Path.Combine(backupFolder, @"backup\Plugins\merge\JalvaDor.Worker.PDALAS.deps.json");
        yield return Path.Combine(backupFolder, @"backup\Plugins\merge\JalvaDor.Worker.PDALAS.runtimeconfig.json");
        yield return Path.Combine(backupFolder, @"backup\JalvaDor.Bootstrapper.exe");
        yield return Path.Combine(backupFolder, @"backup\JalvaDor.Bootstrapper.exe.config");
        yield return Path.Combine(backupFolder, @"backup\JalvaDor.Bootstrapper.deps.json");
        yield return Path.Combine(backupFolder, @"backup\JalvaDor.Bootstrapper.Core.dll");
        yield return Path.Combine(backupFolder, @"backup\JalvaDor.Bootstrapper.deps.json");
        yield return Path.Combine(backupFolder, @"backup\JalvaDor.Domain.Core.dll");
        yield return Path.Combine(backupFolder, @"backup\JalvaDor.Common.Core.dll");
        yield return Path.Combine(backupFolder, @"backup\JalvaDor.Bootstrapper.runtimeconfig.josn");
    }
}

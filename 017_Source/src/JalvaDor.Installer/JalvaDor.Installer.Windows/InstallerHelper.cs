/*
 * Runs an installer from a copy of its own assembly file. ReinstallFromCopy copies the assembly
 * under a suffixed name, loads that copy, creates the same installer type from it, puts the new
 * instance in the original's place in the parent collection, and calls Install with the saved
 * state. The copy is deleted right after loading, whatever the outcome. DeleteAssemblyCopy removes
 * a leftover copy found by the same suffix rule.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;

internal static class InstallerHelper
{
    public static bool ReinstallFromCopy(Installer original, IDictionary savedState)
    {
        Installer replacement = null;
        string copyPath, location;
        var type = original.GetType();
        var assembly = type.Assembly;
        try
        {
            location = assembly.Location;
            // If the location already ends with the suffix from
            // ResourceStrings.GetString(250133992), this assembly is itself the copy, so returning
            // false stops it from copying again.
            if (
                location.EndsWith(ResourceStrings.GetString(250133992), StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            copyPath =
                Path.Combine(
                    Path.GetDirectoryName(location),
                    Path.GetFileName(location) +
                    ResourceStrings.GetString(250133992));
            try
            {
                // A stale copy is deleted first because File.Copy without overwrite throws when
                // the target exists.
                if (File.Exists(copyPath))
                {
                    File.Delete(copyPath);
                }

                File.Copy(location, copyPath);
                var copyName = System.Reflection.AssemblyName.GetAssemblyName(copyPath);
                // The replacement is created only when the copy's full assembly name differs from
                // the loaded one. Otherwise replacement stays null and the method returns false.
                if (copyName != null && assembly.FullName != copyName.FullName)
                {
                    Trace.Indent();
                    try
                    {
                        replacement =
                            ((Installer)
                                (System.Activator.CreateInstance(
                                    System.Reflection.Assembly.LoadFrom(copyPath)
                                                              .GetType(type.FullName, true))));
                    }
                    finally
                    {
                        Trace.Unindent();
                    }
                }
            }
            finally
            {
                try
                {
                    // A failed delete is swallowed so cleanup cannot hide the result or an
                    // exception already in flight.
                    File.Delete(copyPath);
                }
                catch
                {
                    // ignore
                }
            }
        }
        catch (System.Threading.ThreadAbortException)
        {
            // rethrow thread abort exception
            throw;
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
            return false;
        }
        if (replacement == null)
        {
            return false;
        }
        if (
            original.Parent != null)
        {
            // IndexOf returns -1 when the parent no longer holds this instance.
            var index = original.Parent.Installers.IndexOf(original);
            if (index == -1)
            {
                // cannot replace if reference is lost
                return false;
            }
            original.Parent.Installers[index] = replacement;
        }
        // Context and Parent are copied before Install so the replacement runs with the original's
        // context and parent.
        replacement.Context = original.Context;
        replacement.Parent = original.Parent;
        replacement.Install(savedState);
        return true;
    }

    public static void DeleteAssemblyCopy(Installer installer)
    {
        string path = installer.GetType().Assembly.Location;
        // The suffix is appended only when missing, so both the original path and the copy path
        // map to the copy path.
        if (
            !path.EndsWith(ResourceStrings.GetString(250133992),
                StringComparison.InvariantCultureIgnoreCase))
        {
            path +=
                ResourceStrings.GetString(250133992);
        }
        if (File.Exists(path))
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }
    }
}

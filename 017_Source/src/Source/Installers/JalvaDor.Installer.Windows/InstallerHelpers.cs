using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

/// <summary>
/// JalvaDor product installer - installer helpers.
/// </summary>
internal static class InstallerHelpers
{
    /// <summary>
    /// Installs with an installer of the same type loaded from a copy of its assembly, when that copy has a different identity.
    /// </summary>
    /// <param name="installer">The current installer.</param>
    /// <param name="savedState">The saved state with which the current installer was invoked.</param>
    /// <returns>True if installation was delegated to the installer from the copy, else false.</returns>
    public static bool ReinstallFromCopy(Installer installer, IDictionary savedState)
    {
        Installer derivative = null;
        string chickenInstallerAssemblyPath;

        Type chickenInstallerType = installer.GetType();
        Assembly chickenInstallerAssembly = chickenInstallerType.Assembly;
        try
        {
            chickenInstallerAssemblyPath = chickenInstallerAssembly.Location;
            if (chickenInstallerAssemblyPath.EndsWith(".OK", StringComparison.InvariantCultureIgnoreCase))
            {
                return false; // don't loop forever
            }

            string derivativeAssemblyPath = Path.Combine(Path.GetDirectoryName(chickenInstallerAssemblyPath), Path.GetFileName(chickenInstallerAssemblyPath) + ".OK");
            try
            {
                if (File.Exists(derivativeAssemblyPath))
                {
                    File.Delete(derivativeAssemblyPath);
                }

                File.Copy(chickenInstallerAssemblyPath, derivativeAssemblyPath);

                AssemblyName derivativeAssemblyName = AssemblyName.GetAssemblyName(derivativeAssemblyPath);

                if (derivativeAssemblyName != null && chickenInstallerAssembly.FullName != derivativeAssemblyName.FullName)
                {
                    Trace.Indent();
                    try
                    {
                        derivative = (Installer)Activator.CreateInstance(Assembly.LoadFrom(derivativeAssemblyPath).GetType(chickenInstallerType.FullName, true));
                    }
                    finally
                    {
                        Trace.Unindent();
                    }
                }
            }
            finally
            {
                // Delete the copy now
                try
                {
                    File.Delete(derivativeAssemblyPath);
                }
                catch
                {
                }
            }
        }
        catch (ThreadAbortException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
            return false;
        }

        if (derivative == null)
        {
            return false;
        }

        if (installer.Parent != null)
        {
            int index = installer.Parent.Installers.IndexOf(installer);
            if (index == -1)
            {
                return false;
            }

            installer.Parent.Installers[index] = derivative;
        }

        derivative.Context = installer.Context;
        derivative.Parent = installer.Parent;

        derivative.Install(savedState);

        return true;
    }

    /// <summary>
    /// Deletes the copy of the installer's assembly.
    /// </summary>
    /// <param name="installer">The installer.</param>
    public static void DeleteCopy(Installer installer)
    {
        string chickenInstallerAssemblyPath = installer.GetType().Assembly.Location;
        if (!chickenInstallerAssemblyPath.EndsWith(".OK", StringComparison.InvariantCultureIgnoreCase))
        {
            chickenInstallerAssemblyPath += ".OK";
        }

        if (File.Exists(chickenInstallerAssemblyPath))
        {
            try
            {
                File.Delete(chickenInstallerAssemblyPath);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }
    }
}

/*
 * Runs one installer action chosen by name from a parameter dictionary: Run stores the parameters,
 * enables debug output, writes a header line to the trace and dispatches to registration,
 * unregistration, installation or uninstallation of components. Type-library registration walks a
 * fixed list of 38 paths under the install location in order, and unregistration walks the same
 * list backwards. Files that do not exist are skipped in both directions. Registration logs every
 * failure but rethrows the first one once all files have been tried, while unregistration,
 * installation and uninstallation only log their errors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using JalvaDor.Contracts.Installation;
using System.ComponentModel.Composition;

[Export(typeof(IProductInstaller))]
internal sealed partial class ProductInstaller : IProductInstaller
{
    /// <summary>
    /// The action parameter picks exactly one operation, and an action matching none of the four
    /// names throws, so the caller learns that nothing was done.
    /// </summary>
    public void Run(IDictionary<string, string> parameters)
    {
        installArguments = parameters;

        EnableDebugOutput();

        string action = ContextParameter(ResourceStrings.GetString(250131862));
        // An empty trace line separates this run's entries from earlier output in the same log.
        Trace.WriteLine(String.Empty);
        // The header holds the local time in invariant format, the action, a second parameter (or
        // a fallback text when ContextParameter returns null) and this assembly's version.
        Trace.TraceInformation(ResourceStrings.GetString(250131869),
            DateTime.Now.ToString(CultureInfo.InvariantCulture),
            action,
            ContextParameter(ResourceStrings.GetString(250131483)) ?? ResourceStrings.GetString(250131685),
            typeof (ProductInstaller).Assembly.GetName().Version.ToString()
            );
        // The comparisons use string ==, so they are ordinal and case-sensitive.
        if (action == ResourceStrings.GetString(250131693))
            RegisterTypeLibraries();
        else if (action == ResourceStrings.GetString(250131711))
            this.UnregisterTypeLibraries();
        else if (action == ResourceStrings.GetString(250131663))
            InstallComponents();
        else if (action == ResourceStrings.GetString(250131618))
            UninstallComponents();
        else
            throw new Exception(ResourceStrings.GetString(250131639));
    }

    private void RegisterTypeLibraries()
    {
        // Holds only the first per-file exception, so one file's failure does not stop the rest
        // from being registered.
        Exception failure = null;
        try
        {
            ComRegistrar registrar = GetTypeLibManager();
            foreach (string file in FilesToRegister())
            {
                try
                {
                    // A missing file is skipped without any trace entry and does not count as a
                    // failure.
                    if (!File.Exists(file))
                        continue;
                    registrar.RegisterTypeLib(file, true, TypeRegistrationScope.GacAssembly);
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                    // Later exceptions are traced but dropped, so the error thrown at the end
                    // describes only the earliest bad file.
                    if (failure == null)
                        failure = ex;
                }
            }
            Trace.TraceInformation(ResourceStrings.GetString(250132290));
        }
        catch (Exception ex)
        {
            // Failures outside the per-file loop, such as in GetTypeLibManager or InstallLocation,
            // land here and are only logged, leaving failure null.
            Trace.TraceError(ex.ToString());
        }
        // The wrapper keeps the original exception as InnerException and reuses its message.
        if (failure != null)
            throw new InvalidOperationException(failure.Message, failure);
    }
    
    private void UnregisterTypeLibraries()
    {
        try
        {
            ComRegistrar registrar = GetTypeLibManager();
            // Reverse reads the whole sequence before yielding, so files are unregistered in the
            // opposite order to registration.
            foreach (string file in FilesToRegister().Reverse())
            {
                try
                {
                    if (!File.Exists(file))
                        continue;
                    registrar.UnregisterTypeLib(file);
                }
                catch (Exception ex)
                {
                    // Unregistration never throws for a single file, so every remaining library
                    // still gets its turn.
                    Trace.TraceError(ex.ToString());
                }
            }
            Trace.TraceInformation(ResourceStrings.GetString(250132259));
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }
    }

    /// <summary>
    /// The primary and secondary steps sit in separate try blocks, so a failure in the first does
    /// not prevent the second from running.
    /// </summary>
    private void InstallComponents()
    {
        try
        {
            InstallPrimaryComponents();
        }
        catch (Exception error)
        {
            Trace.TraceError(error.ToString());
        }
        try
        {
            InstallSecondaryComponents();
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }
        // This completion message is written even when either step failed.
        Trace.TraceInformation(ResourceStrings.GetString(250132057));
    }

    private void UninstallComponents()
    {
        try
        {
            UninstallPrimaryComponents();
        }
        catch (Exception error)
        {
            Trace.TraceError(error.ToString());
        }
        try
        {
            UninstallSecondaryComponents();
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }
        Trace.TraceInformation(ResourceStrings.GetString(250132027));
    }

    /// <summary>
    /// As an iterator this body runs only when enumerated, so InstallLocation is called at the
    /// start of each foreach, not when FilesToRegister returns.
    /// </summary>
    private IEnumerable<string> FilesToRegister()
    {
        string location = InstallLocation();

        // The order of these yields sets registration order, and unregistration uses its reverse.
        yield return Path.Combine(location, ResourceStrings.GetString(250133751));
        yield return Path.Combine(location, ResourceStrings.GetString(250133666));
        yield return Path.Combine(location, ResourceStrings.GetString(250133659));
        yield return Path.Combine(location, ResourceStrings.GetString(250134362));
        yield return Path.Combine(location, ResourceStrings.GetString(250134275));
        yield return Path.Combine(location, ResourceStrings.GetString(250134508));
        yield return Path.Combine(location, ResourceStrings.GetString(250134485));
        yield return Path.Combine(location, ResourceStrings.GetString(250134401));
        yield return Path.Combine(location, ResourceStrings.GetString(250134126));
        yield return Path.Combine(location, ResourceStrings.GetString(250134106));
        yield return Path.Combine(location, ResourceStrings.GetString(250134022));
        yield return Path.Combine(location, ResourceStrings.GetString(250134249));
        yield return Path.Combine(location, ResourceStrings.GetString(250134237));
        yield return Path.Combine(location, ResourceStrings.GetString(250134156));
        yield return Path.Combine(location, ResourceStrings.GetString(250132807));
        yield return Path.Combine(location, ResourceStrings.GetString(250132797));
        yield return Path.Combine(location, ResourceStrings.GetString(250132976));
        yield return Path.Combine(location, ResourceStrings.GetString(250132957));
        yield return Path.Combine(location, ResourceStrings.GetString(250132917));
        yield return Path.Combine(location, ResourceStrings.GetString(250132582));
        yield return Path.Combine(location, ResourceStrings.GetString(250132567));
        yield return Path.Combine(location, ResourceStrings.GetString(250132490));
        yield return Path.Combine(location, ResourceStrings.GetString(250132679));
        yield return Path.Combine(location, ResourceStrings.GetString(250132610));
        yield return Path.Combine(location, ResourceStrings.GetString(250133363));
        yield return Path.Combine(location, ResourceStrings.GetString(250133295));
        yield return Path.Combine(location, ResourceStrings.GetString(250133264));
        yield return Path.Combine(location, ResourceStrings.GetString(250133452));
        yield return Path.Combine(location, ResourceStrings.GetString(250133378));
        yield return Path.Combine(location, ResourceStrings.GetString(250133119));
        yield return Path.Combine(location, ResourceStrings.GetString(250133044));
        yield return Path.Combine(location, ResourceStrings.GetString(250133232));
        yield return Path.Combine(location, ResourceStrings.GetString(250133158));
        yield return Path.Combine(location, ResourceStrings.GetString(250131811));
        yield return Path.Combine(location, ResourceStrings.GetString(250131787));
        yield return Path.Combine(location, ResourceStrings.GetString(250131760));
        yield return Path.Combine(location, ResourceStrings.GetString(250131945));
        yield return Path.Combine(location, ResourceStrings.GetString(250131928));
    }
}

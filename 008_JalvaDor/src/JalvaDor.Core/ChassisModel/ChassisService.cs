/*
 * Starts the application. It builds a MEF container from the JalvaDor.*.dll files next to this
 * assembly and in its Operations subfolder, then resolves and initializes the shell services in a
 * fixed order. LoadPackages must run before RunShell, which reads the launch mode and composition
 * service that LoadPackages sets. A first argument of /install switches to install mode: the
 * Operations.Common assemblies are kept, UI startup is skipped, and RunShell hands the remaining
 * arguments to the product installer instead of running the shell.
 */
using JalvaDor.Contracts;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Runtime.CompilerServices;
using JalvaDor.Contracts.ComponentModel.Composition;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Cloud;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Contracts.Shell.StartPage;
using JalvaDor.Contracts.Workspace;
using JalvaDor.Contracts.Workspace.UI;
using JalvaDor.Contracts.Installation;

namespace JalvaDor.Core
{
  /// <summary>
  /// Represents a chassis service.
  /// </summary>
  public class ChassisService : IChassisService, IDisposable
  {
    #region Constructor

    /// <summary>
    /// Initializes the chassis service.
    /// </summary>
    public ChassisService()
    { }

    #endregion


    #region Fields

    /// <summary>
    /// Set from outside and read by ElapsedLifetime, which throws while this is null.
    /// </summary>
    private Stopwatch _sw;
    private String[] _cmd;
    /// <summary>
    /// Composition service taken from the container in LoadPackages; null before that and again
    /// after Dispose.
    /// </summary>
    private IComponentCompositionService _dm;

    private enum LaunchMode
    {
      Normal,
      Install,
    }

    /// <summary>
    /// Starts as Normal; only LoadPackages changes it, and only when the first argument is exactly
    /// /install, compared case-sensitively.
    /// </summary>
    private LaunchMode _launchMode;

    #endregion

    #region Properties

    public Stopwatch LifetimeStopwatch
    {
      get
      {
        return _sw;
      }

      set
      {
        _sw = value;
      }
    }

    public String[] CommandLineArguments
    {
      get
      {
        return _cmd;
      }

      set
      {
        _cmd = value;
      }
    }

    public IComponentCompositionService ComponentCompositionService
    {
      get
      {
        return _dm;
      }
    }

    #endregion

    #region Init Utilities

    /// <summary>
    /// Determines whether the specified byte arrays are equal.
    /// </summary>
    /// <param name="a">The first byte array.</param>
    /// <param name="b">The second byte array.</param>
    /// <returns>
    /// True if byte arrays are equal; otherwise false.
    /// </returns>
    static bool GetByteArraysEqual(Byte[] a, Byte[] b)
    {
      // Reference equality settles the same-array and both-null cases before any element is
      // compared.
      if (a == b)
        return true;

      if (a == null || b == null)
        return false;

      if (a.Length != b.Length)
        return false;

      for (int i = 0; i < a.Length; i++)
      {
        if (a[i] != b[i])
          return false;
      }

      return true;
    }

    static IEnumerable<String> GetComponentFiles(IEnumerable<String> z)
    {
      foreach (var f in z)
        yield return f;
    }

    static IEnumerable<String> GetComponentFiles(String pth)
    {
      // Only names matching this pattern become candidates, and EnumerateFiles searches just the
      // top level of each folder.
      var lead = "JalvaDor.*.dll";
      var f = Directory.EnumerateFiles(pth, lead);

      var opt = Path.Combine(pth, "Operations");
      if (Directory.Exists(opt))
        f = f.Concat(Directory.EnumerateFiles(opt, lead));

      f = f.Where(candidate =>
      {
        return true;
      });

      return f;
    }

    static bool IsComposable(Type type)
    {
      try
      {
        // Reading every part's export and import definitions makes MEF reflect over the type, so a
        // type that cannot load fails here instead of during composition.
        foreach (var part in new TypeCatalog(type).Parts)
        {
          part.ExportDefinitions.ToArray();
          part.ImportDefinitions.ToArray();
        }
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
    #endregion

    /// <summary>
    /// Loads plugin packages.
    /// </summary>
    public void LoadPackages()
    {
      // A null array becomes empty, so neither the length check below nor GetInstall sees null.
      if (CommandLineArguments == null)
        CommandLineArguments = new String[0];

      if (CommandLineArguments.Length >= 1)
      {
        var majorCmdPart = CommandLineArguments[0];
        if (majorCmdPart == "/install")
        {
          _launchMode = LaunchMode.Install;
        }
      }

      var myType = typeof(ChassisService);
      var thisAsm = myType.Assembly;
      var myLocation = thisAsm.EscapedCodeBase;
      // EscapedCodeBase is a file URI; Uri.LocalPath turns it into a filesystem path whose
      // directory is the folder to scan.
      var myFolder = Path.GetDirectoryName(new Uri(myLocation).LocalPath);

      var asmNames = GetComponentFiles(GetComponentFiles(myFolder));
      var asmList = new List<String>();

      foreach (var asmName in asmNames)
      {
        if (_launchMode != LaunchMode.Install)
        {
          // In normal mode a file is skipped when its full path contains Operations
          // (case-sensitive) and its name starts with JalvaDor.Operations.Common (any case); this
          // covers the base folder as well as the subfolder.
          if (asmName.IndexOf("Operations") != -1)
          {
            var ld = Path.GetFileName(asmName);
            if (ld.StartsWith("JalvaDor.Operations.Common", StringComparison.OrdinalIgnoreCase))
            {
              continue;
            }
          }
        }

        asmList.Add(asmName);
      }

      // Select is lazy, so each catalog is created when AggregateCatalog enumerates the list.
      var catList = asmList.Select((cat) =>
      {
        var asmCat = new AssemblyCatalog(cat);

        try
        {
          // Enumerating Parts loads every type in the assembly; if that throws, the catch below
          // builds a catalog from the types that load and compose.
          asmCat.Parts.ToArray();
        }
        catch (Exception)
        {
          // Without WPF (Mono), the types that need it stay out; the other parts compose.
          Type[] types;
          // When some types fail to load, ReflectionTypeLoadException.Types holds the loaded types
          // and null for the rest, which is why nulls are filtered out.
          try { types = asmCat.Assembly.GetTypes(); }
          catch (ReflectionTypeLoadException e) { types = e.Types; }
          return (ComposablePartCatalog)new TypeCatalog(types.Where(t => t != null && IsComposable(t)));
        }

        return asmCat;
      });

      var pkgCat = new AggregateCatalog(catList);

      // The true argument makes the container thread-safe. Registering it as both ExportProvider
      // and CompositionContainer lets parts import it, and lets Dispose resolve it later.
      var dm = new CompositionContainer(pkgCat, true);
      AttributedModelServices.ComposeExportedValue<ExportProvider>(dm, dm);
      AttributedModelServices.ComposeExportedValue<CompositionContainer>(dm, dm);

      // GetExportedValue throws unless exactly one loaded part exports
      // IComponentCompositionService.
      _dm = dm.GetExportedValue<IComponentCompositionService>();

      // From here on, parts resolved through the container, including the services started below,
      // can import this instance.
      AttributedModelServices.ComposeExportedValue<IChassisService>(dm, this);

      // Install mode stops once the container is built, and no UI service is initialized.
      if (_launchMode == LaunchMode.Install)
        return;

      var bootstrapper = _dm.Resolve<Services.ApplicationBootstrapper>();
      bootstrapper.Initialize();

      var shell = _dm.Resolve<IShellService>();
      shell.Initialize();

      var workspace = _dm.Resolve<IWorkspaceManagementService>();
      workspace.Initialize();

      var tool = _dm.Resolve<IToolWindowsService>();
      tool.Initialize();

      // We would like to initialize cloud explorer early,
      // so it will receive window focus when app is running.
      var ce = _dm.Resolve<ICloudExplorerService>();
      ce.Initialize();

      var propertyEditor = _dm.Resolve<IPropertyEditorService>();
      propertyEditor.Initialize();

      var workspaceUi = _dm.Resolve<IWorkspaceUIService>();
      workspaceUi.Initialize();

      // This runs after every other tool service is initialized and before the start page is
      // shown.
      ce.BringUIToFront();

      var ln = _dm.Resolve<IStartPageService>();
      ln.Initialize();

      ln.ShowStartPage();
    }

    /// <summary>
    /// Runs the User Interface Shell.
    /// </summary>
    /// <returns>Exit code from shell's message loop.</returns>
    public Int32 RunShell()
    {
      // In install mode the message loop never starts, and the exit code comes from GetInstall.
      if (_launchMode == LaunchMode.Install)
        return this.GetInstall();
      var shell = _dm.Resolve<IShellService>();

      return shell.Run();
    }

    /// <summary>
    /// Disposes the service.
    /// </summary>
    public void Dispose()
    {
      if (_dm != null)
      {
        // LoadPackages registered the container as its own export, so it can be resolved here.
        // Disposing it releases the parts it created, and clearing _dm makes a second Dispose do
        // nothing.
        _dm.Resolve<CompositionContainer>().Dispose();
        _dm = null;
      }
    }

    /// <summary>
    /// Returns elapsed lifetime of the unit.
    /// </summary>
    public TimeSpan ElapsedLifetime
    {
      get
      {
        if (LifetimeStopwatch == null)
          throw new InvalidOperationException();

        return LifetimeStopwatch.Elapsed;

      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private Int32 GetInstall()
    {
      // Index 0 holds /install, so the pairs start at 1. For example, /install a 1 b 2 gives {a:
      // 1, b: 2}. An unpaired last argument is dropped, and a repeated key keeps its last value.
      var i = 1;
      var installer = _dm.Resolve<IProductInstaller>();

      var t = new Dictionary<String, String>(StringComparer.Ordinal);
      var y = CommandLineArguments;
      var u = y.Length;
      for (; i < u; i += 2)
      {
        if (i + 1 >= u)
          break;

        var k = y[i];
        var o = y[i + 1];

        t[k] = o;
      }

      installer.Run(t);
      return 0;
    }
  }
}

using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Services
{
  /// <summary>
  /// Prepares the application process before the shell and the workspace are initialized.
  /// </summary>
  [Export]
  sealed class ApplicationBootstrapper
  {
    /// <summary>
    /// Initializes the application: faults of background work are traced instead of being lost.
    /// </summary>
    public void Initialize()
    {
      AppDomain.CurrentDomain.UnhandledException += (s, e) => Trace.TraceError(e.ExceptionObject.ToString());
      TaskScheduler.UnobservedTaskException += (s, e) =>
      {
        Trace.TraceError(e.Exception.ToString());
        e.SetObserved();
      };
    }
  }
}

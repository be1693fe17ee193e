using System;
using System.Diagnostics;
using JalvaDor.Core;

namespace JalvaDor
{
  static class Program
  {
    [STAThread]
    static int Main(string[] args)
    {
      using (var chassis = new ChassisService { LifetimeStopwatch = Stopwatch.StartNew(), CommandLineArguments = args })
      {
        chassis.LoadPackages();
        return chassis.RunShell();
      }
    }
  }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using JalvaDor.Core;
using Xunit;

namespace JalvaDor.Tests
{
    // JalvaDor.exe /install KEY VALUE...: the chassis composes the parts and runs the product installer, which traces what it does.
    public sealed class InstallerTests : IDisposable
    {
        readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jd-install-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly TraceListener[] listeners = Trace.Listeners.Cast<TraceListener>().ToArray();
        readonly StringWriter log = new StringWriter();

        public InstallerTests()
        {
            Trace.Listeners.Add(new TextWriterTraceListener(log));
        }

        public void Dispose()
        {
            foreach (var listener in Trace.Listeners.Cast<TraceListener>().Except(listeners).ToArray())
                Trace.Listeners.Remove(listener);
            Directory.Delete(root, true);
        }

        // As Main does: compose, then RunShell, which runs the installer in /install mode.
        string Run(params string[] arguments)
        {
            using (var chassis = new ChassisService { CommandLineArguments = new[] { "/install" }.Concat(arguments).ToArray() })
            {
                chassis.LoadPackages();
                Assert.Equal(0, chassis.RunShell());
            }
            return log.ToString();
        }

        static int Errors(string trace) => Regex.Matches(trace, " Error: ").Count;

        [Theory]
        [InlineData("Install", "File installation succeeded.")]
        [InlineData("Rollback", "File installation rollback succeeded.")]
        [InlineData("Commit", "Product commit succeeded.")]
        [InlineData("Uninstall", "Product uninstallation succeeded.")]
        public void ActionRunsForTheInstallRoot(string action, string done)
        {
            File.WriteAllText(Path.Combine(root, "appsettings.json"), "{}");

            var trace = Run("Action", action, "InstallRoot", root);

            Assert.Contains("Running " + action + "(" + root + ")", trace);
            Assert.Contains(done, trace);
            Assert.Equal("{}", File.ReadAllText(Path.Combine(root, "appsettings.json")));
        }

        // Packages (strong-named assemblies) go to the global assembly cache, whose API (fusion.dll) Mono lacks:
        // Install stops at the first failed package and fails; Rollback goes on past each one and finishes.
        [Fact]
        public void RollbackGoesOnPastFailedPackagesWhereInstallStops()
        {
            File.Copy(typeof(Assert).Assembly.Location, Path.Combine(root, "Serilog.dll"));
            File.Copy(typeof(FactAttribute).Assembly.Location, Path.Combine(root, "System.Buffers.dll"));

            Assert.ThrowsAny<Exception>(() => Run("Action", "Install", "InstallRoot", root));
            var install = log.ToString();
            Assert.Equal(1, Errors(install));
            Assert.DoesNotContain("File installation succeeded.", install);

            var rollback = Run("Action", "Rollback", "InstallRoot", root).Substring(install.Length);
            Assert.Equal(2, Errors(rollback));
            Assert.Contains("File installation rollback succeeded.", rollback);
        }

        // KEY VALUE pairs: a key without value is dropped, keys are case-sensitive, and an unknown action is the installer's error.
        [Fact]
        public void ArgumentsArePairedAndTheActionMustBeKnown()
        {
            Assert.Contains("Running Uninstall(" + root + ")", Run("Action", "Uninstall", "InstallRoot", root, "Action"));
            Assert.Contains("Running Commit([none])", Run("Action", "Commit"));

            var e = Assert.Throws<Exception>(() => Run("action", "Install", "InstallRoot", root));
            Assert.Equal("Unknown action.", e.Message);
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace JalvaDor.Tests
{
    /// <summary>The stand-in GCS XML API server (stubs/GcsXmlServer/server.py) on 127.0.0.1 on a free port, for one test class; listings come in pages of 2.</summary>
    public sealed class GcsServer : IDisposable
    {
        public const string AccessKey = "GOOGTESTACCESSKEY";
        public const string SecretKey = "test/secret+key";
        readonly Process process;

        public GcsServer()
        {
            System.Net.ServicePointManager.MaxServicePointIdleTime = 1000; // see AzuriteServer
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "GcsXmlServer", "server.py")))
                dir = dir.Parent;
            process = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(dir.FullName, "stubs", "GcsXmlServer", "server.py")}\" --port 0 --access-key {AccessKey} --secret-key {SecretKey} --page-size 2")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            Endpoint = new Uri("http://127.0.0.1:" + int.Parse(process.StandardOutput.ReadLine()) + "/");
        }

        public Uri Endpoint { get; }

        /// <summary>The next <paramref name="count"/> requests fail with <paramref name="status"/>.</summary>
        public void FailNext(int count, int status)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(Endpoint, $"_test/fail?count={count}&status={status}"));
            request.Method = "POST";
            request.ContentLength = 0;
            request.GetResponse().Dispose();
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(5000);
            process.Dispose();
        }
    }
}

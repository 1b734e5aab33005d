using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using Xunit;

namespace JalbeLio.Tests
{
    /// <summary>
    /// Starts the stand-in for the game's web sites (stubs/PoeSites) on the address the tests'
    /// configuration names, once for every test that uses it.
    /// </summary>
    public sealed class StubSites : IDisposable
    {
        public const string Address = "http://127.0.0.1:5780";
        private readonly Process process;
        public readonly HttpClient Http = new HttpClient { BaseAddress = new Uri(Address) };

        public StubSites()
        {
            // Every test shares this process's connections to the one stand-in host.
            System.Net.ServicePointManager.DefaultConnectionLimit = 20;
            var root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            var dll = Path.Combine(root, "stubs/PoeSites/bin/Debug/net10.0/PoeSites.dll");
            process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls " + Address) { UseShellExecute = false, RedirectStandardOutput = true });
            // The empty handler drains and discards the child's output.
            process.OutputDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            // Any reply, even an error status, counts as started; only a thrown request keeps the
            // wait going.
            if (!ProgramRun.WaitFor(() => { try { Http.GetAsync("/").Result.Dispose(); return true; } catch { return false; } }, 60000))
                throw new InvalidOperationException("the stand-in did not start");
        }

        public string Post(string path, string json)
        {
            // A null body is sent as an empty JSON string.
            var reply = Http.PostAsync(path, new StringContent(json ?? "", Encoding.UTF8, "application/json")).Result;
            reply.EnsureSuccessStatusCode();
            return reply.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            // Errors from Kill, such as an already exited process, are ignored.
            try { process.Kill(); } catch { }
        }
    }

    /// <summary>
    /// Test classes tagged with this collection name share one StubSites instance.
    /// </summary>
    [CollectionDefinition("stub sites")]
    public class StubSitesCollection : ICollectionFixture<StubSites>
    {
    }
}

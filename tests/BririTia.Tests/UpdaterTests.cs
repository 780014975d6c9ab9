using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace BririTia.Tests
{
    /// <summary>
    /// Runs the built BririTia.exe as a child process against an update server on 127.0.0.1.
    /// The registry of the children and of this process is a temp folder (MONO_REGISTRY_PATH).
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// Keyed by process id, so all tests of this run share one registry folder while a parallel
        /// run of the suite gets its own.
        /// </summary>
        static readonly string registryDir = Path.Combine(Path.GetTempPath(), "BririTiaTests-registry-" + Process.GetCurrentProcess().Id);
        static UpdaterTests() { Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registryDir); }

        /// <summary>
        /// A fresh folder per test instance, deleted again in Dispose.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "BririTiaTests-" + Guid.NewGuid().ToString("N"));
        readonly string programDir;
        /// <summary>
        /// A random product name gives each test its own registry key, because the registry folder
        /// is shared by the whole run.
        /// </summary>
        readonly string product = "Prod" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, byte[]> served = new Dictionary<string, byte[]>();
        readonly ConcurrentBag<string> requested = new ConcurrentBag<string>();
        readonly string baseUrl;

        public UpdaterTests()
        {
            programDir = Directory.CreateDirectory(Path.Combine(root, "program")).FullName;
            // Binding port 0 lets the OS pick a free port; the probe is stopped so HttpListener
            // can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The same text goes into the children's config, so the listener prefix matches the
            // host they request.
            baseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            // A background thread, so a Serve loop blocked in GetContext does not keep the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();
            // The product program: any assembly with file version 1.0.0.0.
            File.Copy(BuiltExe, Path.Combine(programDir, product + ".exe"));
        }

        static string BuiltExe => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BririTia.exe");

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once Dispose closes the listener; that ends the loop.
                try { ctx = listener.GetContext(); } catch { return; }
                // "/product.zip" becomes "product.zip", the form used as keys of served.
                string name = ctx.Request.Url.AbsolutePath.TrimStart('/');
                // Recorded before the lookup, so requests answered with 404 also count for the
                // assertions on requested.
                requested.Add(name);
                if (served.TryGetValue(name, out byte[] body))
                {
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                }
                ctx.Response.Close();
            }
        }

        /// <summary>
        /// The zip holds notes.txt and data/words.dat; md5Text replaces the computed hash so a test
        /// can serve a wrong one.
        /// </summary>
        void ServeRelease(string version, string md5Text = null)
        {
            string zip = Path.Combine(root, "release.zip");
            // Create mode needs release.zip to be absent, so a test can call this only once.
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                using (var w = new StreamWriter(archive.CreateEntry("notes.txt").Open())) w.Write("new notes");
                using (var w = new StreamWriter(archive.CreateEntry("data/words.dat").Open())) w.Write("new data");
            }
            byte[] bytes = File.ReadAllBytes(zip);
            served["version.txt"] = System.Text.Encoding.UTF8.GetBytes(version);
            served["product.zip"] = bytes;
            using (var md5 = MD5.Create())
                served["product.md5"] = System.Text.Encoding.UTF8.GetBytes(md5Text ?? string.Concat(md5.ComputeHash(bytes).Select(b => b.ToString("x2"))) + "\n");
        }

        void RunUpdater(int lastCheck = 1)
        {
            string exe = Path.Combine(programDir, "BririTia.exe");
            // Overwrite, since the copy must be fresh next to the config written below.
            File.Copy(BuiltExe, exe, true);
            File.WriteAllText(exe + ".config", $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration><appSettings>
  <add key=""ProgramName"" value=""{product}"" />
  <add key=""ProgramDataFolder"" value=""{programDir}"" />
  <add key=""VersionUrl"" value=""{baseUrl}version.txt"" />
  <add key=""DataUrl"" value=""{baseUrl}product.zip"" />
  <add key=""Md5Url"" value=""{baseUrl}product.md5"" />
  <add key=""Md5Check"" value=""1"" />
  <add key=""LastCheck"" value=""{lastCheck}"" />
</appSettings></configuration>");
            bool mono = Type.GetType("Mono.Runtime") != null;
            // Under Mono the exe is started through the mono command, with the path quoted in case
            // the temp path holds spaces.
            var psi = new ProcessStartInfo(mono ? "mono" : exe, mono ? $"\"{exe}\"" : "") { UseShellExecute = false, WorkingDirectory = programDir };
            // The child reads the same registry folder this process checks in LastCheck.
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = registryDir;
            using (var p = Process.Start(psi))
            {
                // 120000 ms is two minutes; a hung updater fails the test instead of blocking the
                // run.
                Assert.True(p.WaitForExit(120000), "BririTia did not end");
            }
        }

        string LastCheck()
        {
            // Null when the updater never created the key, as the MD5 mismatch test expects.
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Jaldelia\" + product))
                return key?.GetValue("LastCheck") as string;
        }

        /// <summary>
        /// Local date in the same form the updater is expected to store.
        /// </summary>
        string Today => DateTime.Now.ToString("yyyy-MM-dd");

        [Fact]
        public void AvailableUpdateIsDownloadedVerifiedAndExtracted()
        {
            ServeRelease("1.1.0.0");
            RunUpdater();
            Assert.Equal("new notes", File.ReadAllText(Path.Combine(programDir, "notes.txt")));
            Assert.Equal("new data", File.ReadAllText(Path.Combine(programDir, "data", "words.dat")));
            Assert.Equal(Today, LastCheck());
            // The downloaded archive must not stay in the temp folder.
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "product.zip")));
        }

        [Fact]
        public void Md5MismatchLeavesProgramFolderUntouched()
        {
            // A fixed, wrong hash: the archive is fetched but must be neither extracted nor
            // followed by a LastCheck.
            ServeRelease("1.1.0.0", md5Text: "0123456789abcdef0123456789abcdef");
            RunUpdater();
            Assert.Contains("product.zip", requested);
            Assert.False(File.Exists(Path.Combine(programDir, "notes.txt")));
            Assert.False(Directory.Exists(Path.Combine(programDir, "data")));
            Assert.Null(LastCheck());
        }

        [Fact]
        public void UpToDateWritesLastCheckAndChangesNothing()
        {
            // Same version as the copied exe, so the archive must not be fetched.
            ServeRelease("1.0.0.0");
            RunUpdater();
            Assert.Equal(Today, LastCheck());
            Assert.DoesNotContain("product.zip", requested);
            Assert.False(File.Exists(Path.Combine(programDir, "notes.txt")));
        }

        [Fact]
        public void SecondRunOnTheSameDayDoesNothing()
        {
            ServeRelease("1.1.0.0");
            // With LastCheck already today, the updater must make no request at all, not even for
            // version.txt.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\Jaldelia\" + product))
                key.SetValue("LastCheck", Today);
            RunUpdater(lastCheck: 1);
            Assert.Empty(requested);
            Assert.False(File.Exists(Path.Combine(programDir, "notes.txt")));
        }

        public void Dispose()
        {
            listener.Close();
            // A failed delete leaves the temp folder behind rather than failing the test.
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}

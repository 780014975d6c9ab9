using System;
using System.IO;

// Tests share the process's current directory, which under Mono is where ValreRia.ini lives: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Module initializers need an attribute of this exact name and namespace; declaring it
    /// internally lets the compiler accept [ModuleInitializer] where the framework does not supply
    /// one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace RalviDor.Tests
{
    /// <summary>
    /// The example host's setup, done once when the test assembly loads, before any test touches ValreRiaIni, in a
    /// temp folder that stands in for the Windows folder (the current directory under Mono).
    /// </summary>
    internal static class HostEnvironment
    {
        /// <summary>
        /// Runs when the assembly loads; reading Folder forces the lazy setup below to run before
        /// any test.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Prepare() { _ = Folder; }

        private static readonly Lazy<string> folder = new Lazy<string>(() =>
        {
            string path = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ralvidor-host-" + Guid.NewGuid().ToString("N"))).FullName;
            // Set before HostSetup.Prepare, because under Mono ValreRia.ini is created in the
            // current directory.
            Environment.CurrentDirectory = path;
            RalviDorHost.HostSetup.Prepare();
            // Captured right after setup so that Restore can write the same paths back.
            netBasePath = RalviDor.ValreRiaIni.NetBasePath;
            localBasePath = RalviDor.ValreRiaIni.LocalBasePath_unaltered;
            return path;
        });

        private static string netBasePath, localBasePath;

        internal static string Folder => folder.Value;

        /// <summary>
        /// Points the dictation folders at a test's own folders (leaving the off-line mode) until disposed, then back at
        /// the setup's, so that no later test finds a deleted folder in ValreRia.ini.
        /// </summary>
        internal static IDisposable BaseFolders(string net, string local = null)
        {
            RalviDor.ValreRiaIni.SetOffMode = "";
            RalviDor.ValreRiaIni.NetBasePath = net;
            // With no local folder given, the setup's local path stays; Dispose writes it back
            // either way.
            if (local != null)
                RalviDor.ValreRiaIni.LocalBasePath = local;
            return new Restore();
        }

        private sealed class Restore : IDisposable
        {
            public void Dispose()
            {
                RalviDor.ValreRiaIni.SetOffMode = "";
                RalviDor.ValreRiaIni.NetBasePath = netBasePath;
                RalviDor.ValreRiaIni.LocalBasePath = localBasePath;
            }
        }
    }
}

using System;
using System.IO;

// Tests share the process's current directory, which under Mono is where ValreRia.ini lives: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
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
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Prepare() { _ = Folder; }

        private static readonly Lazy<string> folder = new Lazy<string>(() =>
        {
            string path = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ralvidor-host-" + Guid.NewGuid().ToString("N"))).FullName;
            Environment.CurrentDirectory = path;
            RalviDorHost.HostSetup.Prepare();
            return path;
        });

        internal static string Folder => folder.Value;
    }
}

using System;
using System.IO;
using Microsoft.Win32;
using RalviDor;

namespace RalviDorHost
{
    /// <summary>
    /// What a machine with the native host holds before it creates the COM classes: ValreRia.ini with the local and
    /// network dictation folders and the folder of the central DNMCF.ini (in the Windows folder; under Mono, whose Windows folder is empty, the current
    /// directory), those folders, and the .NET Framework setup key that DebugFile reads from the registry.
    /// </summary>
    internal static class HostSetup
    {
        internal static void Prepare()
        {
            // Only under Mono, where this key is absent; the values are written only when Version
            // is missing, so existing values are kept.
            if (Type.GetType("Mono.Runtime") != null)
            {
                using (RegistryKey full = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                {
                    if (full.GetValue("Version") == null)
                    {
                        full.SetValue("Version", "4.8.04084");
                        full.SetValue("Install", 1);
                    }
                }
            }

            // Only when the ini has no local base path: all three paths then go under ValreRia in
            // the current directory. The base paths end with a separator, NetzPath does not.
            if (ValreRiaIni.LocalBasePath_unaltered == "")
            {
                string folder = Path.Combine(Environment.CurrentDirectory, "ValreRia");
                ValreRiaIni.LocalBasePath = Path.Combine(folder, "Local") + Path.DirectorySeparatorChar;
                ValreRiaIni.NetBasePath = Path.Combine(folder, "Net") + Path.DirectorySeparatorChar;
                ValreRiaIni.NetzPath = Path.Combine(folder, "Net");
            }
            // CreateDirectory also makes missing parent folders and does nothing for existing
            // ones, so Prepare can run before every job.
            Directory.CreateDirectory(ValreRiaIni.NetBasePath);
            // The local subfolders the jobs read and write; _cloud\cip needs no earlier _cloud,
            // since CreateDirectory makes parent folders.
            foreach (string sub in new[] { "_DNData", "_dnsclip", "_cloud", Path.Combine("_cloud", "cip"), "_dwnredemp", "_sndredemp", "_sclipmail" })
                Directory.CreateDirectory(Path.Combine(ValreRiaIni.LocalBasePath, sub));
        }
    }
}

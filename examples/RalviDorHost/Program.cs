// Example host for 003 RalviDor: does what the native host does (creates the COM classes through
// their public parameterless constructors and calls them), one job per run:
//   RalviDorHost.exe <job> [arguments...]
// Later issues add their jobs as further cases of the switch.
using System;
using RalviDor;

namespace RalviDorHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: RalviDorHost <job> [arguments...]; jobs: encrypt, decrypt, language");
                return 2;
            }
            try
            {
                Console.WriteLine(Run(args[0], args));
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return 1;
            }
        }

        internal static string Run(string job, string[] args)
        {
            switch (job)
            {
                // encrypt <password> <text>: Base64 cipher text
                case "encrypt":
                    {
                        IEncryption encryption = new Encryption();
                        encryption.Initialize(args[1]);
                        return encryption.Encrypt(args[2]);
                    }
                // decrypt <password> <base64>: clear text
                case "decrypt":
                    {
                        IEncryption encryption = new Encryption();
                        encryption.Initialize(args[1]);
                        return encryption.Decrypt(args[2]);
                    }
                // language <culture>: the UI language set, then the one restored
                case "language":
                    {
                        ILanguageSelector selector = new LanguageSelector();
                        selector.Language = args[1];
                        string set = selector.Language;
                        selector.RestoreLanguage();
                        return set + " (restored: " + selector.Language + ")";
                    }
                default:
                    throw new ArgumentException("unknown job: " + job);
            }
        }
    }
}

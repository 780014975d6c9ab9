// Stand-in for the IrcCommunicator library: the data types, the factory and the name generator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IrcCommunicator.Utility;

namespace IrcCommunicator
{
    public enum DeviceType { TalneVan = 1 }

    public enum PortStatus { Unknown, Open, Closed }

    public static class Constants
    {
        /// <summary>Milliseconds a sender waits for the receiver to connect.</summary>
        public const int DEFAULT_ACCEPT_TIMEOUT = 60000;
    }

    public interface IIrcCredentials
    {
        string Server { get; }
        int Port { get; }
        bool UseSsl { get; }
        string RealName { get; }
        string UserName { get; }
        string NickName { get; }
        string FullName { get; }
        string Password { get; }
    }

    public interface IPerson
    {
        string NickName { get; }
        string CoreName { get; }
        string RealName { get; }
        string FullName { get; }
        DeviceType DeviceType { get; }
        bool IsOnline { get; }
        PortStatus PortStatus { get; }
        Uri AvatarUri { get; }
    }

    public interface IToSend
    {
        string FileName { get; }
        long FileSize { get; }
        string SourcePath { get; }
        string FromCoreName { get; }
        string ToCoreName { get; }
    }

    public interface IToReceive
    {
        string FileName { get; }
        long FileSize { get; }
        string FilePath { get; }
        string Sender { get; }
        void SetDownloadPath(string path);
        void FetchFile();
    }

    internal class Credentials : IIrcCredentials
    {
        public string Server { get; set; }
        public int Port { get; set; }
        public bool UseSsl { get; set; }
        public string RealName { get; set; }
        public string UserName { get; set; }
        public string NickName { get; set; }
        public string FullName { get; set; }
        public string Password { get; set; }
    }

    internal class Person : IPerson
    {
        public string NickName { get; set; }
        public string CoreName { get; set; }
        public string RealName { get; set; }
        public string FullName { get; set; }
        public DeviceType DeviceType { get; set; }
        public bool IsOnline { get; set; }
        public PortStatus PortStatus { get; set; }
        public Uri AvatarUri { get; set; }

        public override string ToString() => NickName;

        /// <summary>The user card: one "key=value" line per field.</summary>
        internal string ToCard(long version)
        {
            return "v=" + version + "\ncore=" + CoreName + "\nreal=" + RealName + "\nfull=" + FullName
                + "\ndev=" + (int)DeviceType + "\nport=" + PortStatus;
        }

        internal void ReadCard(string card)
        {
            foreach (var line in card.Split('\n'))
            {
                int i = line.IndexOf('=');
                if (i < 0)
                    continue;
                string value = line.Substring(i + 1);
                switch (line.Substring(0, i))
                {
                    case "core": CoreName = value; break;
                    case "real": RealName = value; break;
                    case "full": FullName = value; break;
                    case "dev": DeviceType = (DeviceType)int.Parse(value); break;
                    case "port": PortStatus = (PortStatus)Enum.Parse(typeof(PortStatus), value); break;
                }
            }
        }
    }

    internal class ToSendFile : IToSend
    {
        public Stream Stream { get; set; }
        public bool CloseStream { get; set; }
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public IProgress<long> Progress { get; set; }
        public string SourcePath { get; set; }
        public string FromCoreName { get; set; }
        public string ToCoreName { get; set; }
        public DeviceType DeviceType { get; set; }
        public int AcceptTimeout { get; set; }
        public bool IsAvatar { get; set; }
    }

    /// <summary>Folder that holds the avatars (own and received).</summary>
    public class AvatarManager
    {
        public string RootFolder { get; set; }
    }

    /// <summary>Folder that holds the user cards of the known contacts.</summary>
    public class ContactFileManager
    {
        public string RootFolder { get; set; }
    }

    public static class IrcFactory
    {
        public static IIrcCredentials IrcCredentials(string server, int port, bool useSsl, string realName, string userName, string nickName, string fullName, string password)
        {
            return new Credentials { Server = server, Port = port, UseSsl = useSsl, RealName = realName, UserName = userName, NickName = nickName, FullName = fullName, Password = password };
        }

        public static IrcMain IrcMain(IIrcCredentials credentials, long cardVersion, string channel, DeviceType deviceType, string channelKey)
        {
            return new IrcMain(credentials, cardVersion, channel, deviceType, channelKey);
        }

        public static IToSend ToSendFile(Stream stream, bool closeStream, string fileName, long fileSize, IProgress<long> progress, string sourcePath, string fromCoreName, string toCoreName, DeviceType deviceType, int acceptTimeout, bool isAvatar)
        {
            return new ToSendFile {
                Stream = stream, CloseStream = closeStream, FileName = fileName, FileSize = fileSize, Progress = progress, SourcePath = sourcePath,
                FromCoreName = fromCoreName, ToCoreName = toCoreName, DeviceType = deviceType, AcceptTimeout = acceptTimeout, IsAvatar = isAvatar
            };
        }

        public static class Utility
        {
            public static IAlphaLogger AlphaLogger(string path)
            {
                return new FileLogger(path);
            }
        }
    }

    /// <summary>
    /// Nick names: the core name (the parts joined with "-", reduced to characters IRC allows, at most 26) and
    /// "|" with the device number, so one user's devices share the core name. The full name is the parts joined with a space.
    /// </summary>
    public static class IrcNameGenerator
    {
        public static string GenerateNickName(IEnumerable<string> parts, DeviceType deviceType, out string fullName)
        {
            var list = (parts ?? Enumerable.Empty<string>()).Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()).ToList();
            fullName = string.Join(" ", list);
            var core = new StringBuilder();
            foreach (char c in string.Join("-", list))
                if (c < 128 && (char.IsLetterOrDigit(c) || c == '-' || c == '_'))
                    core.Append(c);
            if (core.Length == 0 || !char.IsLetter(core[0]))
                core.Insert(0, 'u');
            if (core.Length > 26)
                core.Length = 26;
            return core + "|" + (int)deviceType;
        }

        internal static string CoreNameOf(string nickName)
        {
            int i = nickName.LastIndexOf('|');
            return i > 0 ? nickName.Substring(0, i) : nickName;
        }
    }
}

namespace IrcCommunicator.Utility
{
    public interface IAlphaLogger
    {
        void Log(string text);
    }

    internal class FileLogger : IAlphaLogger
    {
        private readonly string _path;
        private readonly object _lock = new object();

        public FileLogger(string path)
        {
            _path = path;
        }

        public void Log(string text)
        {
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.AppendAllText(_path, text + Environment.NewLine);
            }
        }
    }
}

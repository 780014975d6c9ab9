// Stand-in for the IrcCommunicator library: the IRC client. It connects (TLS when asked), registers the nick,
// joins the contact channel, keeps the channel's members as persons (online/offline), exchanges user cards by CTCP
// (CARD, UNCARD), stores the cards in ContactsRootFolder and sends files to a person over DCC
// (CTCP "DCC SEND <name in base64> <ip> <port> <size> <flags>", flags: z = gzip, a = avatar).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IrcCommunicator.Utility;

namespace IrcCommunicator
{
    public class IrcMain
    {
        public enum ReconnectionMode { Never, Always }

        public enum ContactManagementMode { None, UserCard }

        public enum PortCheckMode { None, SendAndReceive }

        public enum ZipMode { None, All }

        private const string CardExtension = ".card";
        private static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(15);
        private static readonly TimeSpan CardSettleTime = TimeSpan.FromSeconds(4);
        private static readonly TimeSpan ReconnectDelay = TimeSpan.FromSeconds(5);

        private readonly IIrcCredentials _credentials;
        private readonly long _cardVersion;
        private readonly string _channel;
        private readonly string _channelKey;
        private readonly Dictionary<string, Person> _persons = new Dictionary<string, Person>(StringComparer.OrdinalIgnoreCase);
        private readonly object _writeLock = new object();
        private ReconnectionMode _reconnection = ReconnectionMode.Never;
        private ContactManagementMode _contactMode = ContactManagementMode.None;
        private PortCheckMode _portCheck = PortCheckMode.None;
        private ZipMode _zip = ZipMode.None;
        private TcpClient _tcp;
        private Stream _stream;
        private string _nick;
        private bool _disconnecting;
        private bool _started;
        private Person _primary;
        private TaskCompletionSource<bool> _welcome;
        private TaskCompletionSource<bool> _joined;
        private DateTime _lastPersonChange;

        internal IrcMain(IIrcCredentials credentials, long cardVersion, string channel, DeviceType deviceType, string channelKey)
        {
            _credentials = credentials;
            _cardVersion = cardVersion;
            _channel = channel;
            _channelKey = channelKey;
            DeviceType = deviceType;
            _nick = credentials.NickName;
        }

        public event Action<IToReceive> ToReceiveAdded;
        public event Action<string, IToReceive> FinishedDownload;
        public event Action<string, IToSend> FinishedUpload;
        public event Action<string, IToReceive, Exception> FailedDownload;
        public event Action<string, IToSend, Exception> FailedUpload;
        public event Action<IPerson> PersonAdded;
        public event Action<IPerson> PersonRemoved;
        public event Action<IPerson> PersonUpdated;

        public AvatarManager AvatarManager { get; } = new AvatarManager();
        public ContactFileManager ContactFileManager { get; } = new ContactFileManager();

        public string ContactsRootFolder
        {
            get => ContactFileManager.RootFolder;
            set => ContactFileManager.RootFolder = value;
        }

        public IAlphaLogger Logger { get; set; }
        public bool LogDccMessages { get; set; }
        public bool IsConnected { get; private set; }
        public DeviceType DeviceType { get; }
        public IPerson PrimaryPerson => _primary;
        public string PrimaryCoreName => IrcNameGenerator.CoreNameOf(_nick);

        /// <summary>The other persons known by a core name (from their card, or from the nick).</summary>
        public IEnumerable<IPerson> ValidOtherPersons
        {
            get
            {
                lock (_persons)
                    return _persons.Values.Where(p => p != _primary && !string.IsNullOrEmpty(p.CoreName)).ToList();
            }
        }

        public void SetupReconnector(ReconnectionMode mode) => _reconnection = mode;
        public void SetupContactManagementMode(ContactManagementMode mode) => _contactMode = mode;
        public void SetupPortCheckMode(PortCheckMode mode) => _portCheck = mode;
        public void SetupZippingMode(ZipMode mode) => _zip = mode;

        #region Connection

        public async Task ConnectAsync()
        {
            if (IsConnected)
                return;
            _disconnecting = false;
            try
            {
                var (host, port) = Resolve(_credentials.Server, _credentials.Port);
                var tcp = new TcpClient(AddressFamily.InterNetwork);
                await tcp.ConnectAsync(host, port).ConfigureAwait(false);
                Stream stream = tcp.GetStream();
                if (_credentials.UseSsl)
                {
                    var ssl = new SslStream(stream, false);
                    await ssl.AuthenticateAsClientAsync(_credentials.Server).ConfigureAwait(false);
                    stream = ssl;
                }
                _tcp = tcp;
                _stream = stream;
                _welcome = new TaskCompletionSource<bool>();
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                var thread = new Thread(() => ReadLoop(tcp, reader)) { IsBackground = true, Name = "IrcCommunicator " + _nick };
                thread.Start();
                if (!string.IsNullOrEmpty(_credentials.Password))
                    Send("PASS " + _credentials.Password);
                Send("NICK " + _nick);
                Send("USER " + (_credentials.UserName ?? _nick) + " 0 * :" + (_credentials.RealName ?? _nick));
                var done = await Task.WhenAny(_welcome.Task, Task.Delay(ReplyTimeout)).ConfigureAwait(false);
                if (done != _welcome.Task || !_welcome.Task.Result)
                {
                    Log("Connect: no welcome from " + _credentials.Server);
                    Close();
                }
            }
            catch (Exception e)
            {
                Log("Connect: " + e.GetType().Name + ": " + e.Message);
                Close();
            }
        }

        public Task DisconnectAsync()
        {
            _disconnecting = true;
            if (IsConnected)
            {
                try { Send("QUIT :bye"); } catch (Exception) { }
            }
            Close();
            return Task.CompletedTask;
        }

        /// <summary>Joins the channel, publishes the own card and gives the others time to send theirs.</summary>
        public async Task Start()
        {
            if (!IsConnected)
                return;
            LoadCards();
            _joined = new TaskCompletionSource<bool>();
            Send("JOIN " + _channel + (string.IsNullOrEmpty(_channelKey) ? "" : " " + _channelKey));
            await Task.WhenAny(_joined.Task, Task.Delay(ReplyTimeout)).ConfigureAwait(false);
            _started = true;
            bool added;
            lock (_persons)
            {
                added = !_persons.TryGetValue(_nick, out _primary);
                if (added)
                    _persons[_nick] = _primary = new Person { NickName = _nick };
                _primary.CoreName = PrimaryCoreName;
                _primary.RealName = _credentials.RealName;
                _primary.FullName = _credentials.FullName;
                _primary.DeviceType = DeviceType;
                _primary.IsOnline = true;
                _primary.PortStatus = CheckPort();
            }
            SaveCard(_primary);
            Raise(added ? PersonAdded : PersonUpdated, _primary);
            if (_contactMode == ContactManagementMode.UserCard)
                SendCard(_channel);
            // Returns once the cards have settled: no person change for CardSettleTime (at most ReplyTimeout).
            var until = DateTime.Now + ReplyTimeout;
            while (DateTime.Now - _lastPersonChange < CardSettleTime && DateTime.Now < until)
                await Task.Delay(200).ConfigureAwait(false);
        }

        /// <summary>Leaves the channel; the others see this client go offline.</summary>
        public Task Finish()
        {
            if (IsConnected && _started)
                Send("PART " + _channel);
            _started = false;
            return Task.CompletedTask;
        }

        private void Close()
        {
            bool was = IsConnected;
            IsConnected = false;
            try { _stream?.Dispose(); } catch (Exception) { }
            try { _tcp?.Close(); } catch (Exception) { }
            _stream = null;
            _tcp = null;
            _welcome?.TrySetResult(false);
            if (was)
                SetAllOffline();
        }

        private void ReadLoop(TcpClient tcp, StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    try
                    {
                        Handle(line);
                    }
                    catch (Exception e)
                    {
                        Log("Handle: " + e.GetType().Name + ": " + e.Message + " | " + line);
                    }
                }
            }
            catch (Exception e)
            {
                if (!_disconnecting)
                    Log("Read: " + e.GetType().Name + ": " + e.Message);
            }
            if (tcp != _tcp)
                return;
            bool wasStarted = _started;
            Close();
            if (!_disconnecting && _reconnection == ReconnectionMode.Always)
                Task.Run(async () => {
                    await Task.Delay(ReconnectDelay).ConfigureAwait(false);
                    if (_disconnecting)
                        return;
                    await ConnectAsync().ConfigureAwait(false);
                    if (wasStarted)
                        await Start().ConfigureAwait(false);
                });
        }

        private static (string, int) Resolve(string server, int port)
        {
            // IRCCOMMUNICATOR_HOSTS: "name=address[:port];..." points a server name at another address.
            string map = Environment.GetEnvironmentVariable("IRCCOMMUNICATOR_HOSTS") ?? "";
            foreach (var entry in map.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split('=');
                if (parts.Length != 2 || !string.Equals(parts[0].Trim(), server, StringComparison.OrdinalIgnoreCase))
                    continue;
                var target = parts[1].Trim().Split(':');
                return (target[0], target.Length > 1 ? int.Parse(target[1]) : port);
            }
            return (server, port);
        }

        private void Send(string line)
        {
            var stream = _stream ?? throw new InvalidOperationException("Not connected.");
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
            lock (_writeLock)
            {
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }
        }

        #endregion

        #region Protocol

        private void Handle(string line)
        {
            string prefix = null;
            if (line.StartsWith(":"))
            {
                int sp = line.IndexOf(' ');
                prefix = line.Substring(1, sp - 1);
                line = line.Substring(sp + 1);
            }
            string trailing = null;
            int t = line.IndexOf(" :", StringComparison.Ordinal);
            if (t >= 0)
            {
                trailing = line.Substring(t + 2);
                line = line.Substring(0, t);
            }
            var args = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (trailing != null)
                args.Add(trailing);
            string command = args[0].ToUpperInvariant();
            args.RemoveAt(0);
            string from = prefix == null ? null : prefix.Split('!')[0];

            switch (command)
            {
                case "PING":
                    Send("PONG :" + (args.Count > 0 ? args[0] : ""));
                    break;
                case "001":
                    _nick = args[0];
                    IsConnected = true;
                    _welcome?.TrySetResult(true);
                    break;
                case "433": // nick in use: try the next one
                    if (!IsConnected)
                    {
                        _nick = _nick + "_";
                        Send("NICK " + _nick);
                    }
                    break;
                case "ERROR":
                    _welcome?.TrySetResult(false);
                    break;
                case "353": // names: "= #channel :nick1 @nick2"
                    foreach (var name in args[args.Count - 1].Split(' '))
                    {
                        string nick = name.TrimStart('@', '+', '%', '~', '&');
                        if (nick.Length > 0 && !string.Equals(nick, _nick, StringComparison.OrdinalIgnoreCase))
                            SetOnline(nick, true);
                    }
                    break;
                case "366":
                    _joined?.TrySetResult(true);
                    break;
                case "JOIN":
                    if (!string.Equals(from, _nick, StringComparison.OrdinalIgnoreCase))
                    {
                        SetOnline(from, true);
                        if (_contactMode == ContactManagementMode.UserCard && _primary != null)
                        {
                            SendCard(from);
                            SendAvatarTo(from);
                        }
                    }
                    break;
                case "PART":
                case "QUIT":
                    if (!string.Equals(from, _nick, StringComparison.OrdinalIgnoreCase))
                        SetOnline(from, false);
                    break;
                case "KICK":
                    if (args.Count > 1)
                        SetOnline(args[1], false);
                    break;
                case "NICK":
                    if (string.Equals(from, _nick, StringComparison.OrdinalIgnoreCase))
                        _nick = args[0];
                    break;
                case "PRIVMSG":
                case "NOTICE":
                    if (args.Count > 1 && args[1].Length > 1 && args[1][0] == '\u0001')
                        HandleCtcp(from, args[1].Trim('\u0001'));
                    break;
            }
        }

        private void HandleCtcp(string from, string text)
        {
            var parts = text.Split(' ');
            switch (parts[0])
            {
                case "CARD":
                    if (_contactMode == ContactManagementMode.UserCard && parts.Length > 1)
                    {
                        string card = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
                        Person person;
                        bool added;
                        lock (_persons)
                        {
                            added = !_persons.TryGetValue(from, out person);
                            if (added)
                                _persons[from] = person = new Person { NickName = from };
                            person.ReadCard(card);
                            person.IsOnline = true;
                        }
                        SaveCard(person);
                        Raise(added ? PersonAdded : PersonUpdated, person);
                    }
                    break;
                case "UNCARD":
                    Person removed;
                    lock (_persons)
                    {
                        if (_persons.TryGetValue(from, out removed))
                            _persons.Remove(from);
                    }
                    if (removed != null)
                    {
                        DeleteCard(from);
                        Raise(PersonRemoved, removed);
                    }
                    break;
                case "DCC":
                    if (parts.Length >= 6 && parts[1] == "SEND")
                    {
                        string name = Encoding.UTF8.GetString(Convert.FromBase64String(parts[2]));
                        var address = new IPAddress(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)uint.Parse(parts[3]))));
                        string flags = parts.Length > 6 ? parts[6] : "";
                        var receive = new ToReceive(this, from, name, address, int.Parse(parts[4]), long.Parse(parts[5]), flags.Contains("z"));
                        LogDcc("DCC offer from " + from + ": " + name + " (" + parts[5] + " bytes)");
                        if (flags.Contains("a"))
                        {
                            if (string.IsNullOrEmpty(AvatarManager.RootFolder))
                                return;
                            receive.SetDownloadPath(Path.Combine(AvatarManager.RootFolder, SafeFileName(from) + Path.GetExtension(name)));
                            receive.IsAvatar = true;
                            receive.FetchFile();
                        }
                        else
                            ToReceiveAdded?.Invoke(receive);
                    }
                    break;
            }
        }

        private void SetOnline(string nick, bool online)
        {
            Person person;
            bool added = false;
            lock (_persons)
            {
                if (!_persons.TryGetValue(nick, out person))
                {
                    if (!online)
                        return;
                    _persons[nick] = person = new Person { NickName = nick, CoreName = IrcNameGenerator.CoreNameOf(nick), RealName = nick };
                    added = true;
                }
                else if (person.IsOnline == online)
                    return;
                person.IsOnline = online;
            }
            Raise(added ? PersonAdded : PersonUpdated, person);
        }

        private void SetAllOffline()
        {
            List<Person> changed;
            lock (_persons)
            {
                changed = _persons.Values.Where(p => p.IsOnline).ToList();
                changed.ForEach(p => p.IsOnline = false);
            }
            foreach (var p in changed)
                Raise(PersonUpdated, p);
        }

        private void SendCard(string target)
        {
            string card = Convert.ToBase64String(Encoding.UTF8.GetBytes(_primary.ToCard(_cardVersion)));
            Send("PRIVMSG " + target + " :\u0001CARD " + card + "\u0001");
        }

        private PortStatus CheckPort()
        {
            if (_portCheck == PortCheckMode.None)
                return PortStatus.Unknown;
            // The port is open when a connection to a listener on the address the server sees reaches it.
            try
            {
                var listener = new TcpListener(LocalAddress(), 0);
                listener.Start();
                try
                {
                    using (var probe = new TcpClient(AddressFamily.InterNetwork))
                    {
                        var connect = probe.ConnectAsync(LocalAddress(), ((IPEndPoint)listener.LocalEndpoint).Port);
                        return connect.Wait(3000) && listener.Pending() ? PortStatus.Open : PortStatus.Closed;
                    }
                }
                finally
                {
                    listener.Stop();
                }
            }
            catch (Exception)
            {
                return PortStatus.Closed;
            }
        }

        private IPAddress LocalAddress()
        {
            return ((IPEndPoint)_tcp.Client.LocalEndPoint).Address;
        }

        #endregion

        #region Persons and cards

        /// <summary>Tells the others to forget this client's card and forgets it here.</summary>
        public void RemovePrimaryPerson()
        {
            var primary = _primary;
            if (primary == null)
                return;
            if (IsConnected)
                Send("PRIVMSG " + _channel + " :\u0001UNCARD\u0001");
            lock (_persons)
                _persons.Remove(primary.NickName);
            _primary = null;
            DeleteCard(primary.NickName);
            Raise(PersonRemoved, primary);
        }

        /// <summary>Copies the picture into the avatar folder and sends it to the persons online.</summary>
        public void SetPrimaryAvatar(string filePath)
        {
            if (_primary == null || string.IsNullOrEmpty(filePath) || !File.Exists(filePath) || string.IsNullOrEmpty(AvatarManager.RootFolder))
                return;
            Directory.CreateDirectory(AvatarManager.RootFolder);
            string target = Path.Combine(AvatarManager.RootFolder, SafeFileName(_nick) + Path.GetExtension(filePath));
            if (!string.Equals(Path.GetFullPath(target), Path.GetFullPath(filePath), StringComparison.OrdinalIgnoreCase))
                File.Copy(filePath, target, true);
            _primary.AvatarUri = new Uri(Path.GetFullPath(target));
            Raise(PersonUpdated, _primary);
            foreach (var person in ValidOtherPersons.Where(p => p.IsOnline))
                SendAvatarTo(person.NickName);
        }

        private void SendAvatarTo(string nick)
        {
            string path = _primary?.AvatarUri?.LocalPath;
            if (path == null || !File.Exists(path))
                return;
            var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            var file = (ToSendFile)IrcFactory.ToSendFile(stream, true, Path.GetFileName(path), stream.Length, null, path, PrimaryCoreName, IrcNameGenerator.CoreNameOf(nick), DeviceType, Constants.DEFAULT_ACCEPT_TIMEOUT, true);
            SendFileTo(nick, file, true);
        }

        private void LoadCards()
        {
            string folder = ContactsRootFolder;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;
            foreach (var path in Directory.GetFiles(folder, "*" + CardExtension))
            {
                string nick = Path.GetFileNameWithoutExtension(path);
                Person person;
                lock (_persons)
                {
                    if (_persons.ContainsKey(nick))
                        continue;
                    person = new Person { NickName = nick };
                    person.ReadCard(File.ReadAllText(path));
                    string avatar = AvatarPath(nick);
                    if (avatar != null)
                        person.AvatarUri = new Uri(avatar);
                    _persons[nick] = person;
                }
                Raise(PersonAdded, person);
            }
        }

        private void SaveCard(Person person)
        {
            string folder = ContactsRootFolder;
            if (string.IsNullOrEmpty(folder))
                return;
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, SafeFileName(person.NickName) + CardExtension), person.ToCard(_cardVersion));
        }

        private void DeleteCard(string nick)
        {
            string folder = ContactsRootFolder;
            if (!string.IsNullOrEmpty(folder))
                File.Delete(Path.Combine(folder, SafeFileName(nick) + CardExtension));
        }

        private string AvatarPath(string nick)
        {
            string folder = AvatarManager.RootFolder;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;
            return Directory.GetFiles(folder, SafeFileName(nick) + ".*").FirstOrDefault();
        }

        internal void AvatarReceived(string nick, string path)
        {
            Person person;
            lock (_persons)
                _persons.TryGetValue(nick, out person);
            if (person == null)
                return;
            person.AvatarUri = new Uri(Path.GetFullPath(path));
            Raise(PersonUpdated, person);
        }

        private static string SafeFileName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name;
        }

        #endregion

        #region Files

        public void SendFile(IPerson person, IToSend file, bool inBackground)
        {
            SendFileTo(person.NickName, (ToSendFile)file, inBackground);
        }

        public void SendFiles(IPerson person, IEnumerable<IToSend> files, bool inBackground)
        {
            var list = files.Cast<ToSendFile>().ToList();
            Action all = () => list.ForEach(f => Upload(person.NickName, f));
            if (inBackground)
                Task.Run(all);
            else
                all();
        }

        private void SendFileTo(string nick, ToSendFile file, bool inBackground)
        {
            if (inBackground)
                Task.Run(() => Upload(nick, file));
            else
                Upload(nick, file);
        }

        /// <summary>Offers the file by DCC, waits for the receiver to connect and writes it (gzipped in ZipMode.All).</summary>
        private void Upload(string nick, ToSendFile file)
        {
            TcpListener listener = null;
            try
            {
                var address = LocalAddress();
                listener = new TcpListener(address, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                uint ip = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(address.GetAddressBytes(), 0));
                bool zip = _zip == ZipMode.All;
                string flags = (zip ? "z" : "") + (file.IsAvatar ? "a" : "") + "-";
                Send("PRIVMSG " + nick + " :\u0001DCC SEND " + Convert.ToBase64String(Encoding.UTF8.GetBytes(file.FileName)) + " " + ip + " " + port + " " + file.FileSize + " " + flags + "\u0001");
                LogDcc("DCC offer to " + nick + ": " + file.FileName + " (" + file.FileSize + " bytes)");
                var accept = listener.AcceptTcpClientAsync();
                if (!accept.Wait(file.AcceptTimeout))
                    throw new TimeoutException("The receiver did not connect.");
                using (var client = accept.Result)
                using (var net = client.GetStream())
                {
                    Stream target = zip ? new GZipStream(net, CompressionMode.Compress, true) : (Stream)net;
                    var buffer = new byte[81920];
                    long sent = 0;
                    int n;
                    while ((n = file.Stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        target.Write(buffer, 0, n);
                        sent += n;
                        file.Progress?.Report(sent);
                    }
                    if (zip)
                        target.Dispose();
                    client.Client.Shutdown(SocketShutdown.Send);
                    // Wait until the receiver has read everything and closed its side.
                    net.ReadTimeout = 30000;
                    net.Read(buffer, 0, 1);
                }
                LogDcc("DCC sent to " + nick + ": " + file.FileName);
                if (!file.IsAvatar)
                    FinishedUpload?.Invoke(nick, file);
            }
            catch (Exception e)
            {
                LogDcc("DCC failed to " + nick + ": " + file.FileName + ": " + e.Message);
                if (!file.IsAvatar)
                    FailedUpload?.Invoke(nick, file, e is AggregateException a ? a.InnerException : e);
            }
            finally
            {
                listener?.Stop();
                if (file.CloseStream)
                    file.Stream.Dispose();
            }
        }

        internal void Download(ToReceive file)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file.FilePath));
                using (var client = new TcpClient(AddressFamily.InterNetwork))
                {
                    client.Connect(file.Address, file.Port);
                    using (var net = client.GetStream())
                    using (var source = file.Zipped ? new GZipStream(net, CompressionMode.Decompress) : (Stream)net)
                    using (var output = new FileStream(file.FilePath, FileMode.Create, FileAccess.Write))
                        source.CopyTo(output);
                }
                LogDcc("DCC received from " + file.Sender + ": " + file.FilePath);
                if (file.IsAvatar)
                    AvatarReceived(file.Sender, file.FilePath);
                else
                    FinishedDownload?.Invoke(file.Sender, file);
            }
            catch (Exception e)
            {
                LogDcc("DCC failed from " + file.Sender + ": " + file.FileName + ": " + e.Message);
                if (!file.IsAvatar)
                    FailedDownload?.Invoke(file.Sender, file, e);
            }
        }

        #endregion

        private void Raise(Action<IPerson> handler, IPerson person)
        {
            _lastPersonChange = DateTime.Now;
            handler?.Invoke(person);
        }

        private void LogDcc(string text)
        {
            if (LogDccMessages)
                Log(text);
        }

        private void Log(string text)
        {
            try
            {
                Logger?.Log("[" + DateTime.Now.ToString("HH:mm:ss") + "] IrcCommunicator: " + text);
            }
            catch (Exception)
            {
            }
        }
    }

    internal class ToReceive : IToReceive
    {
        private readonly IrcMain _owner;

        internal ToReceive(IrcMain owner, string sender, string fileName, IPAddress address, int port, long size, bool zipped)
        {
            _owner = owner;
            Sender = sender;
            FileName = fileName;
            Address = address;
            Port = port;
            FileSize = size;
            Zipped = zipped;
        }

        public string FileName { get; }
        public long FileSize { get; }
        public string FilePath { get; private set; }
        public string Sender { get; }
        internal IPAddress Address { get; }
        internal int Port { get; }
        internal bool Zipped { get; }
        internal bool IsAvatar { get; set; }

        public void SetDownloadPath(string path)
        {
            FilePath = path;
        }

        /// <summary>Connects to the sender and writes the file to the download path, in the background.</summary>
        public void FetchFile()
        {
            if (FilePath == null)
                throw new InvalidOperationException("No download path set.");
            Task.Run(() => _owner.Download(this));
        }
    }
}

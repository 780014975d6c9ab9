/*
 * Keeps one IRC connection and two contact lists in static state: folder contacts read from
 * picture files under a base folder, and IRC persons matched to them by display name. Initiate
 * must run first; it builds the timers and the IRC client, hooks the client's events, loads the
 * folder contacts and may schedule a connection. Connect and disconnect requests share one
 * 5-second timer, and the last request wins; person events restart a 2-second timer, so a burst of
 * changes leads to one rebuild of the matched list. Files picked for sending are widened to their
 * same-stem siblings, renamed from "@@"-separated fields and, for WAV names, sent with a padded
 * trailer; incoming files are fetched into a fixed local subfolder, and WAV downloads get an empty
 * marker file. Each debug line goes to DebugFile and, once the logger exists, to a timestamped
 * log.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;

using RalviDor.ContactManagement;

using GenericUtility;

using IrcCommunicator;
using IrcCommunicator.Utility;

#endregion

namespace RalviDor
{
    /// <summary>
    /// All members are static, so the lists, timers and IRC client are shared by every caller for
    /// the life of the process.
    /// </summary>
    public static class ContactManager
    {
        #region Public Constants

        /// <summary>
        /// Matched in order, ignoring case, against the name of each finished download; the
        /// matching suffix is the part ChangeEndPart replaces with FIN_EXTENSION, so "rec.wav.enc"
        /// matches ".wav.enc" and gives "rec.fin".
        /// </summary>
        public static readonly string[] FILE_EXTENSIONS_FOR_FIN = new[] { ".wav", ".wave", ".wav.enc", ".wave.enc" };

        /// <summary>
        /// Checked against the outgoing name built by GetSclipmailFileName, not the source path; a
        /// match makes GetStreamAndName send the file with the padded trailer from
        /// GetAppendedFileStream.
        /// </summary>
        public static readonly string[] FILE_EXTENSIONS_FOR_260B = new[] { ".wav", ".wave", ".wav.enc", ".wave.enc" };

        /// <summary>
        /// Sibling files ending in any of these are dropped by IsFileValid before sending, so a
        /// marker written by OnFinishedDownload does not travel with its recording.
        /// </summary>
        public static readonly string[] FILE_EXTENSIONS_TO_IGNORE = new[] { ".fin", ".who", ".avr" };

        public const string FIN_EXTENSION = ".fin";

        /// <summary>
        /// GetFileNameWithoutMultiExtension cuts at the first of these, so "rec.wav.enc" and
        /// "rec.fin" share the stem "rec".
        /// </summary>
        public const char EXTENSION_SYMBOL = '.';

        /// <summary>
        /// Parent folder, under the working directory, of the avatar, contact and IRC log folders
        /// set in Initiate.
        /// </summary>
        private const string SUB_FOLDER = "_IRC";

        /// <summary>
        /// Passed to every DebugFile call and shown in brackets in each log line.
        /// </summary>
        public const int DEBUG_NUMBER = 65536;

        /// <summary>
        /// Fixed middle part of every name GetSclipmailFileName builds.
        /// </summary>
        public const string IRC_REMARK = "irc";

        #endregion

        #region Public Properties

        public static bool RenameFilesWhenSent { get; set; } = true;

        /// <summary>
        /// Read-only view of the same list that LoadValreRiaContacts and AddContact change, so a
        /// held reference sees later changes.
        /// </summary>
        public static IReadOnlyList<ContactInfo> ValreRiaContacts => _dnContacts;

        /// <summary>
        /// Returns whichever list _contacts holds at the moment; each AssociateContacts clears that
        /// list, refills it and then swaps in a new sorted copy.
        /// </summary>
        public static IReadOnlyList<UniversalContact> Contacts => _contacts;

        /// <summary>
        /// Stays null until AssociateContacts runs while connected. IrcConnect runs it after Start
        /// when the update timer has not done so yet.
        /// </summary>
        public static UniversalContact Self { get; private set; } = null;

        #endregion

        /// <summary>
        /// Performs initial steps.
        /// </summary>
        public static void Initiate()
        {
            if(_initiated) {
                SetDebugText(nameof(ContactManager), nameof(Initiate), "Already initiated.");
                return;
            }

            SetDebugText(nameof(ContactManager), nameof(Initiate), "Start");

            try
            {
                // Set before any work below, so a second call returns early even if the first one
                // threw partway.
                _initiated = true;

                if(_updateTimer == null) {
                    // AutoReset is false, so the timer fires once per Start; IrcMain_PersonChanged
                    // stops and restarts it, and a burst of person events ends in one
                    // AssociateContacts about 2 seconds after the last event.
                    _updateTimer = new Timer(TimeSpan.FromSeconds(2).TotalMilliseconds);
                    _updateTimer.AutoReset = false;
                    _updateTimer.Elapsed += UpdateTimer_Elapsed;
                }

                if(_connectionChangeTimer == null) {
                    // One timer serves both connect and disconnect; DelayedIrcConnect and
                    // DelayedIrcDisconnect set _doConnect and restart it, so only the last request
                    // within 5 seconds is carried out.
                    _connectionChangeTimer = new Timer(TimeSpan.FromSeconds(5).TotalMilliseconds);
                    _connectionChangeTimer.AutoReset = false;
                    _connectionChangeTimer.Elapsed += ConnectionChangeTimer_Elapsed;
                }

                if(_irc == null) {
                    SetDebugText(nameof(ContactManager), nameof(Initiate), "Creating " + nameof(_irc) + ".");
                    // Nickname source values, in this order; any that are null are left out, so
                    // the list holds zero to three entries.
                    List<string> list = new List<string>();

                    if(ValreRiaIni.FENBETECCustomer != null) {
                        list.Add(ValreRiaIni.FENBETECCustomer);
                    }

                    if(ValreRiaIni.FENBETECUser != null) {
                        list.Add(ValreRiaIni.FENBETECUser);
                    }

                    if(ValreRiaIni.TypistShortcut != null) {
                        list.Add(ValreRiaIni.TypistShortcut);
                    }

                    // fullName comes back through the out parameter and goes into the credentials
                    // along with the nickname.
                    string nickName = IrcNameGenerator.GenerateNickName(list, DeviceType, out string fullName);
                    IIrcCredentials credentials = IrcFactory.IrcCredentials("irc.contacts.example", 6697, true, ValreRiaIni.TypistShortcut, "syncuser", nickName, fullName, null);
                    _irc = IrcFactory.IrcMain(credentials, 1L, "#alpha", DeviceType, null);
                    _irc.SetupReconnector(IrcCommunicator.IrcMain.ReconnectionMode.Always);
                    _irc.SetupContactManagementMode(IrcCommunicator.IrcMain.ContactManagementMode.UserCard);
                    _irc.SetupPortCheckMode(IrcCommunicator.IrcMain.PortCheckMode.SendAndReceive);
                    _irc.SetupZippingMode(IrcCommunicator.IrcMain.ZipMode.All);
                    _irc.AvatarManager.RootFolder = Path.Combine(Environment.CurrentDirectory, SUB_FOLDER, "Avatars");
                    _irc.ContactsRootFolder = Path.Combine(Environment.CurrentDirectory, SUB_FOLDER, "Contacts");
                    _irc.ToReceiveAdded += OnToReceiveAdded;
                    _irc.LogDccMessages = true;
                    var now = DateTime.Now;
                    // The log name carries month, day, hour and minute, for example
                    // "[05.11]-[10.30].txt", so two starts within the same minute give the same
                    // path.
                    var logPath = Path.Combine(Environment.CurrentDirectory, SUB_FOLDER, "IrcLogs", $"[{now.Month:00}.{now.Day:00}]-[{now.Hour:00}.{now.Minute:00}].txt");
                    // Until this runs, Log returns at once, so earlier debug lines reach only
                    // DebugFile.
                    _logger = IrcFactory.Utility.AlphaLogger(logPath);
                    _irc.Logger = _logger;

                    // Two FinishedDownload handlers are attached: this one writes the marker file,
                    // and the lambda below only logs.
                    _irc.FinishedDownload += OnFinishedDownload;
                    // Add, remove and update all go to one handler, which only restarts the update
                    // timer.
                    _irc.PersonAdded += IrcMain_PersonChanged;
                    _irc.PersonRemoved += IrcMain_PersonChanged;
                    _irc.PersonUpdated += IrcMain_PersonChanged;
                    _irc.FinishedDownload += (j, k) => {
                        SetDebugText(nameof(ContactManager), nameof(Initiate), $"{nameof(_irc.FinishedDownload)}: Sender: {j} | FileName: {k?.FileName} | Size: {k?.FileSize}");
                    };
                    _irc.FinishedUpload += (j, k) => {
                        SetDebugText(nameof(ContactManager), nameof(Initiate), $"{nameof(_irc.FinishedUpload)}: Sender: {j} | FileName: {k?.FileName} | Size: {k?.FileSize}");
                    };
                    _irc.FailedDownload += (j, k, l) => {
                        SetDebugText(nameof(ContactManager), nameof(Initiate), $"{nameof(_irc.FailedDownload)}: Sender: {j} | FileName: {k?.FileName} | Size: {k?.FileSize} | {l?.GetType().Name}: {l?.Message}\n{l?.Message}");
                    };
                    _irc.FailedUpload += (j, k, l) => {
                        SetDebugText(nameof(ContactManager), nameof(Initiate), $"{nameof(_irc.FailedUpload)}: Sender: {j} | FileName: {k?.FileName} | Size: {k?.FileSize} | {l?.GetType().Name}: {l?.Message}\n{l?.Message}");
                    };
                    SetDebugText(nameof(ContactManager), nameof(Initiate), "Created " + nameof(_irc) + ".");
                }

                // Load the contacts from the specified folder.
                LoadValreRiaContacts();

                // Connect to the server, and load the actual IRC contacts.
                if(ValreRiaIni.ChannelIRCActivated)
                    DelayedIrcConnect();
            }
            catch(Exception ex)
            {
                // Any exception from the setup is logged and swallowed, so Initiate returns
                // normally and still writes its "End" line.
                SetDebugText(nameof(ContactManager), nameof(Initiate), ex);
            }

            SetDebugText(nameof(ContactManager), nameof(Initiate), "End");
        }

        /// <summary>
        /// Needs Initiate first, since the timer it restarts is created there. Sets the pending
        /// direction to connect; ConnectionChangeTimer_Elapsed calls IrcConnect 5 seconds after the
        /// last such call, unless a disconnect request replaces it.
        /// </summary>
        public static void DelayedIrcConnect()
        {
            _doConnect = true;
            _connectionChangeTimer.Stop();
            _connectionChangeTimer.Start();
        }

        /// <summary>
        /// Works like DelayedIrcConnect but sets the pending direction to disconnect; whichever of
        /// the two ran last decides what the timer does.
        /// </summary>
        public static void DelayedIrcDisconnect()
        {
            _doConnect = false;
            _connectionChangeTimer.Stop();
            _connectionChangeTimer.Start();
        }

        /// <summary>
        /// async void, so callers such as the timer handler do not wait for it; it connects and
        /// starts the client only when it is not connected already.
        /// </summary>
        public static async void IrcConnect()
        {
            SetDebugText(nameof(ContactManager), nameof(IrcConnect), $"Start | Connection Status: {_irc?.IsConnected}");
            // Stopping the timer drops any delayed request still pending, so it cannot run again
            // on top of this call.
            _connectionChangeTimer?.Stop();

            if(_irc == null) {
                SetDebugText(nameof(ContactManager), nameof(IrcConnect), $"Irc object is null. | Connection Status: {_irc?.IsConnected}");
                return;
            }

            if(_irc.IsConnected) {
                SetDebugText(nameof(ContactManager), nameof(IrcConnect), $"Is already connected. | Connection Status: {_irc.IsConnected}");
                return;
            }

            // Connect to the server.
            await _irc.ConnectAsync();

            // ConnectAsync can finish without a connection; in that case Start and the avatar step
            // are skipped.
            if(!_irc.IsConnected) {
                SetDebugText(nameof(ContactManager), nameof(IrcConnect), $"Failed to connect. | Connection Status: {_irc.IsConnected}");
                return;
            }

            // Wait to give it the time to get the personal card.
            await _irc.Start();

            // Self is set by AssociateContacts; at the first connect the update timer may not
            // have run it yet.
            if(Self == null)
                AssociateContacts();
            // The avatar comes from the RawImagePath of Self, which is why Self has to exist at
            // this point.
            _irc.SetPrimaryAvatar(Self.RawImagePath);
            SetDebugText(nameof(ContactManager), nameof(IrcConnect), $"End | Connection Status: {_irc.IsConnected}");
        }

        /// <summary>
        /// Also async void and not awaited by the timer handler. Finish is awaited before
        /// DisconnectAsync, so the disconnect begins only after Finish completes.
        /// </summary>
        public static async void IrcDisconnect()
        {
            SetDebugText(nameof(ContactManager), nameof(IrcDisconnect), $"Start | Connection Status: {_irc?.IsConnected}");
            // Stopping the timer here drops any delayed request still pending.
            _connectionChangeTimer?.Stop();

            if(_irc == null) {
                SetDebugText(nameof(ContactManager), nameof(IrcDisconnect), $"Irc object is null. | Connection Status: {_irc?.IsConnected}");
                return;
            }

            if(!_irc.IsConnected) {
                SetDebugText(nameof(ContactManager), nameof(IrcDisconnect), $"Is already disconnected. | Connection Status: {_irc.IsConnected}");
                return;
            }

            await _irc.Finish();
            await _irc.DisconnectAsync();
            SetDebugText(nameof(ContactManager), nameof(IrcDisconnect), $"End | Connection Status: {_irc.IsConnected}");
        }

        /// <summary>
        /// Replaces the folder contacts with those found one level below NetBasePath.
        /// </summary>
        public static void LoadValreRiaContacts()
        {
            SetDebugText(nameof(ContactManager), nameof(LoadValreRiaContacts), "Start");
            string basePath = ValreRiaIni.NetBasePath;

            // A missing base folder leaves the current list unchanged and skips the "End" debug
            // line.
            if(!Directory.Exists(basePath)) {
                return;
            }

            string[] directories = Directory.GetDirectories(basePath);
            // Skips subfolders whose names start with "_" and any named "Pool", in any letter
            // case.
            List<string> foldersToProcess = directories.Where(j => {
                string folderName = Path.GetFileName(j);
                return !folderName.StartsWith("_", StringComparison.OrdinalIgnoreCase) && !string.Equals(folderName, "Pool", StringComparison.OrdinalIgnoreCase);
            }).ToList();

            List<ContactInfo> list = new List<ContactInfo>();

            foreach(string folder in foldersToProcess) {
                string[] files = Directory.GetFiles(folder);
                // Takes .jpg and .png files whose full path contains "@" anywhere, so an "@" in a
                // folder name qualifies every picture in that folder.
                foreach(string path in files.Where(j => (j.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || j.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) && j.Contains("@"))) {
                    ContactInfo contact = CreateContactFromJpg(path);

                    if(contact != null) {
                        list.Add(contact);
                    }
                }
            }

            // The new list is built first and swapped in only here, so an exception while reading
            // the folders leaves the previous contacts in place.
            _dnContacts.Clear();
            _dnContacts.AddRange(list);
            SetDebugText(nameof(ContactManager), nameof(LoadValreRiaContacts), "End");
        }

        /// <summary>
        /// Ignores null and any item already present by ContactInfo.Equals; new items are appended
        /// at the end, with no sorting.
        /// </summary>
        public static void AddContact(ContactInfo item)
        {
            if(item == null) {
                return;
            }

            if(!_dnContacts.Contains(item)) {
                _dnContacts.Add(item);
            }
        }

        /// <summary>
        /// A null sequence is ignored; each item goes through AddContact, so a duplicate inside
        /// items is added once.
        /// </summary>
        public static void AddContacts(IEnumerable<ContactInfo> items)
        {
            if(items == null) {
                return;
            }

            foreach(ContactInfo contactInfo in items) {
                AddContact(contactInfo);
            }
        }

        /// <summary>
        /// Clears only the folder contacts; the IRC-matched list and Self stay as they are.
        /// </summary>
        public static void Clear()
        {
            _dnContacts.Clear();
        }

        public static void DeletePrimaryUser()
        {
            if(_irc == null || !_irc.IsConnected) {
                return;
            }

            _irc.RemovePrimaryPerson();
        }

        /// <summary>
        /// Rebuilds Self and the IRC contact list from the client's current persons, linking each
        /// to the first folder contact whose DisplayName equals the person's RealName, ignoring
        /// case. It runs on the update timer's thread and from IrcConnect.
        /// </summary>
        public static void AssociateContacts()
        {
            if(_irc == null || !_irc.IsConnected) {
                return;
            }

            SetDebugText(nameof(ContactManager), nameof(AssociateContacts), "Start");

            try
            {
                // The list is cleared before Self is built, so if building Self throws, the list
                // stays empty until the second block refills it.
                _contacts.Clear();
                Self = new UniversalContact(_irc.PrimaryPerson);
                // Find returns the first match, so when two folder contacts share a name, the one
                // loaded first wins.
                ContactInfo info = _dnContacts.Find(j => string.Equals(j.DisplayName, _irc.PrimaryPerson.RealName, StringComparison.OrdinalIgnoreCase));

                if(info != null) {
                    Self.DNContact = info;
                }
            }
            catch(Exception ex)
            {
                DebugMessage(ex);
                SetDebugText(nameof(ContactManager), nameof(AssociateContacts), ex);
            }

            // A separate try block, so a failure with the primary person does not stop the other
            // persons from being listed.
            try
            {
                foreach(IPerson person in _irc.ValidOtherPersons) {
                    UniversalContact uniContact = new UniversalContact(person);
                    ContactInfo info = _dnContacts.Find(j => string.Equals(j.DisplayName, person.RealName, StringComparison.OrdinalIgnoreCase));

                    if(info != null) {
                        uniContact.DNContact = info;
                    }

                    _contacts.Add(uniContact);
                }

                // Sorting replaces _contacts with a new list object.
                SortContacts();
            }
            catch(Exception ex)
            {
                DebugMessage(ex);
                SetDebugText(nameof(ContactManager), nameof(AssociateContacts), ex);
            }

            SetDebugText(nameof(ContactManager), nameof(AssociateContacts), "End");
        }

        /// <summary>
        /// Returns the contact chosen in the list window, or null when ShowDialog reports false or
        /// no value.
        /// </summary>
        public static UniversalContact OpenContactDialog()
        {
            SetDebugText(nameof(ContactManager), nameof(OpenContactDialog));
            IrcContactList window = new IrcContactList();
            // Picking an item closes the window, which ends ShowDialog.
            window.ItemSelected += j => {
                window.Close();
            };
            var result = window.ShowDialog();

            if(result.HasValue && result.Value) {
                return window.SelectedContact;
            }

            return null;
        }


        /// <summary>
        /// Lets the user pick a contact, then sends the given files plus their same-stem siblings.
        /// Nothing is sent when not connected, when filePaths is null, when the dialog does not
        /// return true, or when the chosen contact has no IrcContact.
        /// </summary>
        public static void SendFileToContactDialog(IEnumerable<string> filePaths)
        {
            if(_irc == null || !_irc.IsConnected || filePaths == null) {
                return;
            }

            SetDebugText(nameof(ContactManager), nameof(SendFileToContactDialog), "Start | filePaths: " + string.Join(", ", filePaths));
            IrcContactList window = new IrcContactList();
            window.ItemSelected += j => {
                window.Close();
            };
            var result = window.ShowDialog();

            if(result.HasValue && result.Value) {
                SetDebugText(nameof(ContactManager), nameof(SendFileToContactDialog), "Dialog successful.");
                var contact = window.SelectedContact;
                if(contact.IrcContact != null) {
                    // For example, choosing "D:\r\rec.wav" when that folder holds rec.wav,
                    // rec.wav.enc and rec.fin gives rec.wav and rec.wav.enc, because IsFileValid
                    // drops rec.fin.
                    List<string> filesToSend = GetAllFilesWithSameName(filePaths).Where(j => IsFileValid(j)).ToList();
                    SetDebugText(nameof(ContactManager), nameof(SendFileToContactDialog), $"{nameof(filesToSend)} [{filesToSend.Count}]: {string.Join(", ", filesToSend)}");

                    // One file goes through SendFile and several go through SendFiles as one
                    // batch; an empty list sends nothing.
                    if(filesToSend.Count == 1) {
                        var item = filesToSend[0];
                        GetStreamAndName(item, contact, out var fileName, out var stream);
                        var toSend = IrcFactory.ToSendFile(stream, true, fileName, stream.Length, null, item, _irc.PrimaryCoreName, contact.IrcContact.CoreName, _irc.DeviceType, Constants.DEFAULT_ACCEPT_TIMEOUT, false);
                        _irc.SendFile(contact.IrcContact, toSend, true);
                    }
                    else if(filesToSend.Count > 1) {
                        List<IToSend> list = new List<IToSend>();

                        foreach(var item in filesToSend) {
                            GetStreamAndName(item, contact, out var fileName, out var stream);
                            var toSend = IrcFactory.ToSendFile(stream, true, fileName, stream.Length, null, item, _irc.PrimaryCoreName, contact.IrcContact.CoreName, _irc.DeviceType, Constants.DEFAULT_ACCEPT_TIMEOUT, false);
                            list.Add(toSend);
                        }

                        _irc.SendFiles(contact.IrcContact, list, true);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the client's contact file folder through Process.Start; nothing happens when that
        /// folder does not exist.
        /// </summary>
        public static void OpenContactFolder()
        {
            SetDebugText(nameof(ContactManager), nameof(OpenContactFolder));
            string directory = _irc.ContactFileManager.RootFolder;

            if(Directory.Exists(directory)) {
                Process.Start(directory);
            }
        }

        /// <summary>
        /// Accepts only absolute file URIs and passes their AbsolutePath on; any other value is
        /// ignored.
        /// </summary>
        public static void SetPrimaryAvatar(Uri uri)
        {
            if(uri == null || !uri.IsFile || !uri.IsAbsoluteUri) {
                return;
            }

            SetPrimaryAvatar(uri.AbsolutePath);
        }

        /// <summary>
        /// Ignored while not connected, so an avatar chosen offline is not applied here; IrcConnect
        /// sets the avatar from Self after each connect.
        /// </summary>
        public static void SetPrimaryAvatar(string filePath)
        {
            if(_irc == null || !_irc.IsConnected) {
                return;
            }

            SetDebugText(nameof(ContactManager), nameof(SetPrimaryAvatar), "Start | filePath: " + filePath);
            _irc.SetPrimaryAvatar(filePath);

            SetDebugText(nameof(ContactManager), nameof(SetPrimaryAvatar), "End");
        }

        private static void SortContacts()
        {
            if(_contacts == null) {
                return;
            }

            // Drops null entries and puts online contacts first (a descending order places true
            // above false), then orders by DisplayName with the default string comparer.
            _contacts = _contacts.Where(j => j != null).OrderByDescending(j => j.IrcContact.IsOnline).ThenBy(j => j.DisplayName).ToList();
        }

        /// <summary>
        /// Writes an empty marker file next to a finished download whose name ends in one of
        /// FILE_EXTENSIONS_FOR_FIN; other downloads only get the debug lines.
        /// </summary>
        private static void OnFinishedDownload(string sender, IToReceive file)
        {
            SetDebugText(nameof(ContactManager), nameof(OnFinishedDownload), "Start");
            string fileName = file.FileName;
            // The suffix is matched on FileName, but ChangeEndPart cuts the same number of
            // characters from FilePath.
            string ext = FILE_EXTENSIONS_FOR_FIN.FirstOrDefault(j => fileName.EndsWith(j, StringComparison.OrdinalIgnoreCase));

            if(ext != null) {
                try
                {
                    var debugFile = ChangeEndPart(file.FilePath, ext, FIN_EXTENSION);
                    // FileMode.Create truncates an existing marker; the empty using block only
                    // creates the file and closes it.
                    using(var stream = new FileStream(debugFile, FileMode.Create, FileAccess.Write)) {
                    }

                    SetDebugText(nameof(ContactManager), nameof(OnFinishedDownload), $"Creating .fin file: {debugFile}");
                }
                catch(Exception ex)
                {
                    DebugMessage(ex);
                    SetDebugText(nameof(ContactManager), nameof(OnToReceiveAdded), ex);
                }
            }

            SetDebugText(nameof(ContactManager), nameof(OnFinishedDownload), "End");
        }

        /// <summary>
        /// Directs each offered file into the _sclipmail folder under LocalBasePath and starts
        /// fetching it; offers that arrive while not connected are left alone.
        /// </summary>
        private static void OnToReceiveAdded(IToReceive file)
        {
            if(_irc == null || !_irc.IsConnected) {
                return;
            }

            SetDebugText(nameof(ContactManager), nameof(OnToReceiveAdded), "Start");

            try
            {
                var invokeFolder = Path.Combine(ValreRiaIni.LocalBasePath, "_sclipmail");
                var invokePath = Path.Combine(invokeFolder, file.FileName);

                // Path.Combine returns a rooted FileName as it is, and ".." parts climb out of the
                // folder; for example, "..\x.wav" resolves to the parent of _sclipmail, is refused
                // here and is never fetched.
                if(!IsInsideFolder(invokeFolder, invokePath)) {
                    SetDebugText(nameof(ContactManager), nameof(OnToReceiveAdded), "File name leads outside the download folder: " + file.FileName);
                    return;
                }

                file.SetDownloadPath(invokePath);
                file.FetchFile();
            }
            catch(Exception ex)
            {
                DebugMessage(ex);
                SetDebugText(nameof(ContactManager), nameof(OnToReceiveAdded), ex);
            }
        }

        /// <summary>
        /// Compares the two full paths as a case-insensitive prefix.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            // The added trailing separator keeps a sibling folder such as "_sclipmail2" from
            // passing as inside "_sclipmail".
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Bound to add, remove and update; restarting the one-shot timer delays the rebuild until
        /// 2 seconds pass with no further change.
        /// </summary>
        private static void IrcMain_PersonChanged(IPerson person)
        {
            SetDebugText(nameof(ContactManager), nameof(IrcMain_PersonChanged));

            if(_updateTimer != null) {
                _updateTimer.Stop();
                _updateTimer.Start();
            }
        }

        /// <summary>
        /// Runs on a thread pool thread, since System.Timers.Timer raises Elapsed there when no
        /// SynchronizingObject is set.
        /// </summary>
        private static void UpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if(_irc == null || !_irc.IsConnected) {
                return;
            }

            SetDebugText(nameof(ContactManager), nameof(UpdateTimer_Elapsed), "Start");
            AssociateContacts();
            SetDebugText(nameof(ContactManager), nameof(UpdateTimer_Elapsed), "End");
        }

        /// <summary>
        /// Acts on the direction last set by DelayedIrcConnect or DelayedIrcDisconnect; the method
        /// it calls is async void, so "End" can be logged before that method finishes.
        /// </summary>
        private static void ConnectionChangeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if(_irc == null) {
                return;
            }

            SetDebugText(nameof(ContactManager), nameof(ConnectionChangeTimer_Elapsed), "Start");

            if(_doConnect) {
                IrcConnect();
            }
            else {
                IrcDisconnect();
            }

            SetDebugText(nameof(ContactManager), nameof(ConnectionChangeTimer_Elapsed), "End");
        }

        /// <summary>
        /// Builds a folder contact from a picture name of the form "name^email.ext"; returns null
        /// for a blank path or on any exception.
        /// </summary>
        private static ContactInfo CreateContactFromJpg(string path)
        {
            if(string.IsNullOrWhiteSpace(path)) {
                return null;
            }

            SetDebugText(nameof(ContactManager), nameof(CreateContactFromJpg), "Start | path: " + path);

            try
            {
                // Only the picture's own extension goes: "Bob^bob@kanzlei.example.jpg" gives "Bob" and "bob@kanzlei.example".
                string filename = Path.GetFileNameWithoutExtension(path);
                string displayName = null, email = null;

                // Split always returns at least one element, so DisplayName is always set; without
                // "^" the address stays null, and any parts after a second "^" are ignored.
                string[] split1 = filename.Split('^');
                if(split1.Length > 0) {
                    displayName = split1[0];
                }

                if(split1.Length > 1) {
                    email = split1[1];
                }

                ContactInfo contact = new ContactInfo {
                    ImagePath = path,
                    DisplayName = displayName,
                    EMailAddress = email
                };

                SetDebugText(nameof(ContactManager), nameof(CreateContactFromJpg), $"End | {nameof(contact)}: {contact}");
                return contact;
            }
            catch(Exception ex)
            {
                DebugMessage(ex);
                SetDebugText(nameof(ContactManager), nameof(CreateContactFromJpg), ex);
                return null;
            }
        }

        private static string GetSclipmailFileName(string fileNameOrPath, string target)
        {
            if(string.IsNullOrWhiteSpace(fileNameOrPath) || string.IsNullOrWhiteSpace(target)) {
                return null;
            }

            string fileName;

            if(Path.IsPathRooted(fileNameOrPath)) {
                fileName = Path.GetFileName(fileNameOrPath);
            }
            else {
                fileName = fileNameOrPath;
            }

            // RemoveEmptyEntries drops the empty parts left by a leading, trailing or doubled
            // "@@".
            string[] split = fileName.Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries);
            var dict = new Dictionary<int, string>();
            string debugInfo, sender;

            foreach(string segment in split) {
                if(string.IsNullOrWhiteSpace(segment)) {
                    continue;
                }

                // Only the first "$" separates number from text, so "6$A$B" stores "A$B" under 6.
                var numberIndex = segment.IndexOf('$');

                // Needs at least one character after "$": "5$" falls to the else branch and is
                // dropped because it does not start with ".", and "$x" is dropped because TryParse
                // fails.
                if(numberIndex >= 0 && segment.Length >= numberIndex + 2) {
                    var text = segment.Substring(numberIndex + 1);

                    if(int.TryParse(segment.Substring(0, numberIndex), out var number)) {
                        // The first segment with a given number wins; later repeats are ignored.
                        if(!dict.ContainsKey(number)) {
                            dict.Add(number, text);
                        }
                    }
                }
                else {
                    // Only a segment without "$" can be the extension, and only the first such
                    // segment is kept, under key -1.
                    if(segment.StartsWith(".")) {
                        if(!dict.ContainsKey(-1)) {
                            dict.Add(-1, segment);
                        }
                    }
                }
            }

            // TypistShortcut, when not null, replaces field 3 as the sender; with neither value,
            // the sender is empty.
            sender = (ValreRiaIni.TypistShortcut) ?? (dict.TryGetValue(3, out var result1) ? result1 : string.Empty);
            debugInfo = IRC_REMARK;
            string extension = dict.TryGetValue(-1, out var result2) ? result2 : string.Empty;
            string time = string.Empty;
            string date = string.Empty;
            string debugPartA;

            {
                // Segment 7 is read as "time date", with "-" inside the time and "$" inside the
                // date turned into ".". For example, "10-30 05$11" gives the time "10.30" and the
                // date "05.11". Without a space the date stays empty.
                if(dict.TryGetValue(7, out var local)) {
                    string[] a = local.Split(' ');
                    // Only the first two parts of the time are used, so "10-30-45" gives "10.30".
                    string[] aa = a[0].Split('-');

                    if(aa.Length > 1) {
                        time = aa[0] + "." + aa[1];
                    }
                    else {
                        time = aa[0];
                    }

                    string[] bb = (a.Length > 1 ? a[1] : string.Empty).Split('$');

                    if(bb.Length > 1) {
                        date = bb[0] + "." + bb[1];
                    }
                    else {
                        date = bb[0];
                    }
                }
                else if(dict.TryGetValue(4, out var local2)) {
                    // Field 4 is used only when field 7 is missing; it supplies the time alone,
                    // and the date stays empty.
                    string[] a = local2.Split(' ');
                    string[] aa = a[0].Split('-');

                    if(aa.Length > 1) {
                        time = aa[0] + "." + aa[1];
                    }
                    else {
                        time = aa[0];
                    }

                    date = string.Empty;
                }
                else {
                    time = string.Empty;
                    date = string.Empty;
                }
            }

            {
                // Field 6 gives the last part before the extension, with only its first two
                // "$"-separated parts joined by "."; without field 6 that part is empty.
                if(dict.TryGetValue(6, out var local)) {
                    string[] a = local.Split('$');

                    if(a.Length > 1) {
                        debugPartA = a[0] + "." + a[1];
                    }
                    else {
                        debugPartA = a[0];
                    }
                }
                else {
                    debugPartA = string.Empty;
                }
            }

            // A missing field leaves its slot empty but keeps the separators, so with no fields 7,
            // 4, 6 or 3 and no TypistShortcut the result is "Sclip_-h_~T^irc^" followed by the
            // extension.
            return "Sclip_" + time + "-" + date + "h_" + sender + "~" + target + "^" + debugInfo + "^" + debugPartA + extension;
        }

        /// <summary>
        /// Returns every file in the chosen files' folders whose stem, meaning the name up to its
        /// first ".", equals the stem of a chosen file, ignoring case; returns null for null input.
        /// </summary>
        private static List<string> GetAllFilesWithSameName(IEnumerable<string> filePaths)
        {
            if(filePaths == null) {
                return null;
            }

            var folderPathToFiles = new Dictionary<string, List<string>>();
            var result = new List<string>();

            // Grouping by folder means each folder is listed once, however many of its files were
            // chosen.
            foreach(var path in filePaths) {
                var folder = Path.GetDirectoryName(path);

                if(folderPathToFiles.TryGetValue(folder, out var paths)) {
                    paths.Add(path);
                }
                else {
                    var pathsToAdd = new List<string> { path };
                    folderPathToFiles.Add(folder, pathsToAdd);
                }
            }

            foreach(var item in folderPathToFiles) {
                // The chosen file itself turns up in this listing like any of its siblings.
                var filesInFolder = Directory.GetFiles(item.Key);

                foreach(var plainFilePath in item.Value) {
                    string plainName = GetFileNameWithoutMultiExtension(plainFilePath);
                    result.AddRange(filesInFolder.Where(j => string.Equals(GetFileNameWithoutMultiExtension(j), plainName, StringComparison.OrdinalIgnoreCase)));
                }
            }

            // Two chosen files with the same name, such as a recording and its encrypted copy,
            // find the same files, which are sent once.
            return result.Distinct().ToList();
        }

        /// <summary>
        /// Returns the file chained with a trailer made of "##@#" plus toAppend, padded with spaces
        /// to 260 bytes. For "rec.wav" the text is 11 bytes and gets 249 spaces; a trailer of 260
        /// bytes or more gets no padding.
        /// </summary>
        private static StreamChain GetAppendedFileStream(string filePath, string toAppend)
        {
            var ms = new MemoryStream();
            // Code page 1252 writes one byte per character, so after the flush ms.Length counts
            // the characters written.
            var writer = new StreamWriter(ms, Encoding.GetEncoding(1252));
            writer.Write($"##@#{toAppend}");
            writer.Flush();
            var fill = 260 - ms.Length;

            if(fill > 0) {
                writer.Write(new string(' ', (int)fill));
                writer.Flush();
            }

            // Rewinds so the trailer is read from its start once the file has been read.
            ms.Seek(0, SeekOrigin.Begin);
            var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            return new StreamChain(new Stream[] { fs, ms });
        }

        /// <summary>
        /// Cuts the name at its first "." and keeps any folder, so "D:\r\rec.wav.enc" gives
        /// "D:\r\rec"; a name with no "." or a blank input comes back unchanged.
        /// </summary>
        private static string GetFileNameWithoutMultiExtension(string fileNameOrPath)
        {
            if(string.IsNullOrWhiteSpace(fileNameOrPath)) {
                return fileNameOrPath;
            }

            if(Path.IsPathRooted(fileNameOrPath)) {
                string folder = Path.GetDirectoryName(fileNameOrPath);
                string fileName = Path.GetFileName(fileNameOrPath);
                int index = fileName.IndexOf(EXTENSION_SYMBOL);

                if(index < 0) {
                    return fileNameOrPath;
                }

                return Path.Combine(folder, fileName.Substring(0, index));
            }
            else {
                var index = fileNameOrPath.IndexOf(EXTENSION_SYMBOL);

                if(index < 0) {
                    return fileNameOrPath;
                }

                return fileNameOrPath.Substring(0, index);
            }
        }

        /// <summary>
        /// Removes ext.Length characters from the end of the file name and appends newEnd, without
        /// checking that the name ends in ext; the caller passes a suffix it has matched. A name
        /// shorter than ext, or a blank path, comes back unchanged.
        /// </summary>
        private static string ChangeEndPart(string path, string ext, string newEnd)
        {
            if(string.IsNullOrWhiteSpace(path)) {
                return path;
            }

            string folder = Path.GetDirectoryName(path);
            string fileName = Path.GetFileName(path);
            int end = fileName.Length - ext.Length;

            if(end < 0) {
                return path;
            }

            string fileNameRight = fileName.Substring(0, end) + newEnd;
            return Path.Combine(folder, fileNameRight);
        }

        /// <summary>
        /// Shows the exception in a message with its type, message and stack trace, plus one level
        /// of inner exception.
        /// </summary>
        private static void DebugMessage(Exception e)
        {
            Exception inner = e.InnerException;
            string innerMessage = string.Empty;

            if(inner != null) {
                innerMessage = "\n\n" + inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace;
            }

            DebugMessage(
                "" + "Exception: " + e.GetType().Name,
                e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace + innerMessage);
        }

        private static void DebugMessage(string title, string message)
        {
            InfoMessage.CreateMessage(title, message);
        }

        /// <summary>
        /// Each SetDebugText overload writes to DebugFile and, once _logger exists, writes the same
        /// text to the IRC log.
        /// </summary>
        private static void SetDebugText(string debugSource, string source)
        {
            DebugFile.SetDebugText(debugSource, DEBUG_NUMBER, source, false);
            Log($"{debugSource}/{source} [{DEBUG_NUMBER}]");
        }

        private static void SetDebugText(string debugSource, string source, string message)
        {
            DebugFile.SetDebugText(debugSource, DEBUG_NUMBER, source, message, false);
            Log($"{debugSource}/{source} [{DEBUG_NUMBER}]: {message}");
        }

        private static void SetDebugText(string debugSource, string source, Exception e)
        {
            DebugFile.SetDebugText(debugSource, DEBUG_NUMBER, source, e, false);
            Log($"{debugSource}/{source} [{DEBUG_NUMBER}]: {e.GetType().Name}: {e.Message}\n{e.StackTrace}");
        }

        private static void Log(string text)
        {
            Log(null, text);
        }

        /// <summary>
        /// Prefixes each line with the local time as hours, minutes and seconds on a 24-hour clock;
        /// source, when given, follows the time.
        /// </summary>
        private static void Log(string source, string text)
        {
            if(_logger == null) {
                return;
            }

            var now = DateTime.Now;

            if(source == null) {
                _logger?.Log($"[{now.Hour:00}:{now.Minute:00}:{now.Second:00}] {text}");
            }
            else {
                _logger?.Log($"[{now.Hour:00}:{now.Minute:00}:{now.Second:00}] {source}: {text}");
            }
        }

        #region Private Fields
        
        /// <summary>
        /// Set once by Initiate; nothing in this class resets it.
        /// </summary>
        private static bool _initiated = false;
        /// <summary>
        /// Folder contacts from LoadValreRiaContacts and AddContact.
        /// </summary>
        private static List<ContactInfo> _dnContacts = new List<ContactInfo>();
        /// <summary>
        /// IRC persons matched to folder contacts; AssociateContacts rebuilds this list and
        /// replaces it.
        /// </summary>
        private static List<UniversalContact> _contacts = new List<UniversalContact>();
        private static IrcMain _irc = null;
        /// <summary>
        /// Named like its type; Initiate passes it to the nickname generator and to IrcMain.
        /// </summary>
        private static DeviceType DeviceType = DeviceType.TalneVan;
        private static Timer _updateTimer = null;
        private static Timer _connectionChangeTimer = null;
        /// <summary>
        /// Direction read by ConnectionChangeTimer_Elapsed: true connects and false disconnects.
        /// </summary>
        private static bool _doConnect = false;
        private static IAlphaLogger _logger = null;

        #endregion
        /// <summary>
        /// False for blank paths and for names ending in one of FILE_EXTENSIONS_TO_IGNORE, ignoring
        /// case.
        /// </summary>
        private static bool IsFileValid(string path)
        {
            if(string.IsNullOrWhiteSpace(path)) {
                return false;
            }

            var ext = FILE_EXTENSIONS_TO_IGNORE.FirstOrDefault(j => path.EndsWith(j, StringComparison.OrdinalIgnoreCase));
            return ext == null;
        }

        /// <summary>
        /// Builds the outgoing name for the contact and opens the source. A new name ending in a
        /// FILE_EXTENSIONS_FOR_260B suffix gets the padded trailer carrying the original file name,
        /// and any other file is sent as read. The check is on the new name, whose extension comes
        /// only from a "." segment, so a source name without one is sent plain.
        /// </summary>
        private static void GetStreamAndName(string path, UniversalContact contact, out string fileName, out Stream stream)
        {
            string fileN = GetSclipmailFileName(path, contact.Name);
            fileName = fileN;
            string ext = FILE_EXTENSIONS_FOR_260B.FirstOrDefault(j => fileN.EndsWith(j, StringComparison.OrdinalIgnoreCase));

            if(ext != null) {
                stream = GetAppendedFileStream(path, Path.GetFileName(path));
            }
            else {
                stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            }

            var toSend = IrcFactory.ToSendFile(stream, true, fileName, stream.Length, null, path, _irc.PrimaryCoreName, contact.IrcContact.CoreName, _irc.DeviceType, Constants.DEFAULT_ACCEPT_TIMEOUT, false);
        }
    }
}

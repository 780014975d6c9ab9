/*
 * Shows one chat as a WPF window: it loads the messages stored in a chat file, lets the user
 * write, edit and delete their own messages, and keeps the file as an XML-serialized list of
 * ChatMessageInfo. The constructor finds the chat file, loads it, marks messages addressed to the
 * user as read and starts SendMessage on a background thread. UI handlers update the bound
 * chatMessageInfos at once and queue each change in the static thisMessages list, which all
 * windows share. The loop takes this window's entries one at a time and locks the file by renaming
 * it to ".awl". It then reloads the file, applies the change, saves it and renames it back to
 * ".awa" or ".awr", depending on whether Author created the chat. Messages from others arrive
 * through the AutoWriteChatMessage.ProcessingKey event and are added on the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using static RalviDor.GridViewHelper;

namespace RalviDor
{
    /// <summary>
    /// Interaction logic for ValreRiaChatWindow.xaml
    /// </summary>
    public partial class ValreRiaChatWindow : Window, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Name of the current user, copied from the constructor's userName; most checks compare it
        /// with message authors after lower-casing both.
        /// </summary>
        public string Author { get; set; }
        public string CreatorOfChat { get; set; }

        /// <summary>
        /// Stays empty unless parsed from the path; it is used in the "*!" + DictationID file
        /// search patterns and to match incoming refreshes to this chat.
        /// </summary>
        public string DictationID { get; set; }

        /// <summary>
        /// Current path of the chat file; its extension changes as the file is renamed between
        /// ".awa", ".awr" and ".awl", so it is read again after every rename and passed out with
        /// SetFilename.
        /// </summary>
        public string ChatFilename { get; set; }

        /// <summary>
        /// Recipient of the last loaded message written by the chat's creator; InitializeLists
        /// preselects it, and Window_Closing overwrites it with the combo text or clears it.
        /// </summary>
        public string Typist { get; set; }

        /// <summary>
        /// Set only when an existing chat file was found while the window opened.
        /// </summary>
        public FileInfo ChatFile { get; set; }

        /// <summary>
        /// Loop condition of SendMessage; Window_Closing sets it.
        /// </summary>
        public bool EndOfThreading { get; set; }

        /// <summary>
        /// One queued change: non-empty text with an empty tag is a new message, non-empty text
        /// with a tag edits the message with that ChatGUID, and empty text with a tag marks that
        /// message deleted; owner lets each window's loop take only its own entries.
        /// </summary>
        public struct SendMessages
        {
            public string messageText;
            public string messageTag;
            public string recipient;
            public ValreRiaChatWindow owner;
        }
        /// <summary>
        /// Static, so every open window queues into the same list; SendThisMessage and SendMessage
        /// lock on the list itself before touching it.
        /// </summary>
        public static List<SendMessages> thisMessages = new List<SendMessages>();
        /// <summary>
        /// True while SendMessage works on an entry; Window_Closing refuses to close while it is
        /// set.
        /// </summary>
        private bool isSending = false;

        /// <summary>
        /// Runs SendMessage for as long as the window is open.
        /// </summary>
        private Thread threadSendMessage;

        #endregion


        #region Konstruktoren, Delegates + Destruktoren

        /// <summary>
        /// Constructor der Systemchat-Seite
        /// </summary>
        /// <param name="userName">Name des Benutzers</param>
        public ValreRiaChatWindow(string userName, string pathOfFile = "")
        {
            // Creates the XAML controls (chatMessageList, messageInput, comboTypist) that the next
            // two calls fill.
            InitializeComponent();
            InitializeChatList(userName, pathOfFile);

            // Must run after InitializeChatList, because it preselects Typist, which that method
            // sets from the loaded messages.
            InitializeLists(pathOfFile);
        }

        /// <summary>
        /// Destruktor der Systemchat-Seite
        /// </summary>
        ~ValreRiaChatWindow()
        {
        }

        #endregion

        #region ObservableCollections

        /// <summary>
        /// The UI-side copy that is bound to chatMessageList; SendMessage changes it only through
        /// Dispatcher.Invoke and otherwise writes a separate list that it loads from disk.
        /// </summary>
        internal ObservableCollection<ChatMessageInfo> chatMessageInfos { get; set; }

        /// <summary>
        /// Set by a right-click on one of the user's own bubbles, read by Chat_Click and cleared
        /// after each edit, delete or cancel.
        /// </summary>
        public ChatMessageInfo SelectedChatMessage { get; set; }

        /// <summary>
        /// Resolves ChatFilename, loads and prepares the messages, binds them and starts the send
        /// loop; its order matters because the loop and InitializeLists both rely on the fields set
        /// here.
        /// </summary>
        internal void InitializeChatList(string userName, string pathOfFile = "")
        {
            // Subscribes to the static event so that messages other users store for this dictation
            // appear while the window is open.
            AutoWriteChatMessage.ProcessingKey += AutoWriteChatMessage_ProcessingKey;

            //Array vorbereiten:
            chatMessageInfos = new ObservableCollection<ChatMessageInfo>();


            // With an empty userName an error is shown and CloseChat is raised, but the rest of
            // the method still runs, on an empty collection.
            if (userName != "")
            {
                CreatorOfChat = "";
                // A path containing the marker is split by FilterDictationInfos into creator and
                // dictation ID; any other path makes the user the creator and leaves the ID empty.
                if (pathOfFile.IndexOf("@@3$") > -1)
                {
                    GridViewHelper.DictationInfos dictationInfos = GridViewHelper.FilterDictationInfos(pathOfFile);
                    CreatorOfChat = dictationInfos.AuthorName;
                    DictationID = dictationInfos.DictationID;
                }
                else
                {
                    CreatorOfChat = userName;
                    DictationID = "";
                }

                Author = userName;
                ChatFilename = pathOfFile;

                if (pathOfFile != "")
                {
                    // GetCorrectChatFile returns an empty string when it finds no chat file for
                    // this path or ID, and the else branch below then derives a new file name.
                    ChatFilename = GetCorrectChatFile(ChatFilename);
                    if (ChatFilename != "")
                    {
                        chatMessageInfos = LoadChatMessages(ChatFilename); //Datei laden 
                        ChatFile = new FileInfo(ChatFilename);
                    }
                    else
                    {
                        // Starts again from the original path to build the name of a chat file
                        // that does not exist yet.
                        ChatFilename = pathOfFile;
                        //Ordner überprüfen:
                        string parentFolder = ChatFilename.Substring(0, ChatFilename.LastIndexOf("\\"));
                        // Creates the folder so that the first save can write the new file there.
                        if (!Directory.Exists(parentFolder))
                        {
                            Directory.CreateDirectory(parentFolder); //Ordner muß in diesem Fall die ID enthalten
                        }

                        // Only one trailing extension is removed per check, and ".enc" is checked
                        // first, so "...\dict.wav.enc" becomes "...\dict" while "...\dict.enc.wav"
                        // keeps ".enc".
                        if (ChatFilename.ToLower().EndsWith(".enc"))
                        {
                            ChatFilename = ChatFilename.Substring(0, ChatFilename.LastIndexOf("."));
                        }
                        if (ChatFilename.ToLower().EndsWith(".wav"))
                        {
                            ChatFilename = ChatFilename.Substring(0, ChatFilename.LastIndexOf("."));
                        }
                        // Example: for "...\dict", with the user as creator, the name becomes
                        // "...\dict.awa"; for anyone else it becomes "...\dict.awr".
                        ChatFilename = ChatFilename + (CreatorOfChat.ToLower() == Author.ToLower() ? ".awa" : ".awr");
                        pathOfFile = ChatFilename;
                    }

                    // RemoveMessageInfo runs on its own thread with this dictation and user, so
                    // the constructor does not wait for it.
                    Thread thisThread = new Thread(delegate ()
                    {
                        AutoWriteChatMessage.RemoveMessageInfo(DictationID, userName);
                    });

                    thisThread.Start();
                }
                else
                {
                    // Without a path a new chat is placed under AppData\valreria\chat with a GUID
                    // name; the file is not written until the first save.
                    ChatFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "valreria", "chat");
                    if (!Directory.Exists(ChatFilename))
                    {
                        Directory.CreateDirectory(ChatFilename);
                    }
                    // The extension comes from comparing ValreRiaIni.TypistShortcut with Author.
                    // Because the path contains "\chat\", GetCorrectChatFile later accepts it even
                    // before the file exists.
                    ChatFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "valreria", "chat", Guid.NewGuid().ToString() + (ValreRiaIni.TypistShortcut.ToLower() == Author.ToLower() ? ".awa" : ".awr"));
                }

            }
            else
            {
                MessageDialog dlg = new MessageDialog();
                dlg.ShowMessage(Localization.ucChatControl.ErrorMessageKeinBenutzer, RalviDor.Localization.ucChatControl.HeaderMessageKeinBenutzer, true);
                OnProcessingKey(ProcessingWFChatControlKeys.CloseChat, null);
            }

            //Änderungen:
            bool messageWasRead = false;
            // Derives the display fields that are not taken from the file as-is; after the loop
            // Typist holds the recipient of the last message written by the creator.
            foreach (ChatMessageInfo thisMessage in chatMessageInfos)
            {
                thisMessage.OwnMessage = thisMessage.Author.ToLower() == userName.ToLower();
                thisMessage.FormattedDateTimeOfMessage = thisMessage.DateTimeOfMessage.ToShortDateString() + " " + thisMessage.DateTimeOfMessage.ToShortTimeString();
                thisMessage.IsCreatorOfChat = thisMessage.Author.ToLower() == CreatorOfChat.ToLower();
                if (thisMessage.IsCreatorOfChat)
                {
                    Typist = thisMessage.Recipient;
                }
                // Messages from someone else that are addressed to Author count as read; this test
                // compares names case-sensitively, unlike the lowered comparisons above.
                if (thisMessage.Author != Author && thisMessage.Recipient == Author)
                {
                    thisMessage.MessageRead = true;
                    messageWasRead = true;
                }
            }

            // Writes the read flags straight back to ChatFilename, without the ".awl" rename that
            // SendMessage uses.
            if (messageWasRead)
            {
                SaveChatMessages(chatMessageInfos, ChatFilename);
            }

            // The binding must be in place before the send loop starts changing the collection
            // through the dispatcher.
            chatMessageList.DataContext = chatMessageInfos;

            messageInput.Focus();

            // The loop thread polls thisMessages until EndOfThreading is set in Window_Closing.
            threadSendMessage = new Thread(delegate ()
            {
                SendMessage();
            });
            threadSendMessage.Start();

        }

        /// <summary>
        /// Casts keyValue to ChatMessagingUserInfo and passes it to RefreshMessage on a new thread;
        /// the handler always returns null.
        /// </summary>
        private object AutoWriteChatMessage_ProcessingKey(AutoWriteChatMessage.ProcessingAutoWriteChatMessage processKey, object keyValue)
        {
            object thisReturn = null;
            //INFO: Muss in diesem Falle in einem eigenen Thread erfolgen, da sonst die Nachrichten nicht zurückzukommen
            Thread thisThread = new Thread(delegate ()
            {
                RefreshMessage((ChatMessagingUserInfo)keyValue);
            });
            thisThread.Start();
            return thisReturn;
        }

        /// <summary>
        /// All work runs on the dispatcher, because chatMessageInfos is bound to the UI; entries
        /// for other dictations, by case-insensitive ID, are ignored.
        /// </summary>
        private void RefreshMessage(ChatMessagingUserInfo thisInfo)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (DictationID.ToLower() == thisInfo.DictationID.ToLower())
                {
                    // MessagePreview may hold several messages joined by "##@@##"; for example
                    // "Hi##@@##  ##@@##Bye" adds "Hi" and "Bye" and skips the blank middle piece.
                    List<string> results = Regex.Split(thisInfo.MessagePreview, "##@@##").ToList<string>();
                    foreach (string thisRessult in results)
                    {
                        if (thisRessult.Trim() != "")
                        {
                            // Each piece gets the same timestamp and uses DictationID as its
                            // ChatGUID; the additions are shown only and are not saved to the file
                            // here.
                            chatMessageInfos.Add(new ChatMessageInfo
                            {
                                Message = thisRessult,
                                Author = thisInfo.CreatorOfDictation,
                                DateTimeOfMessage = thisInfo.DateTimeOfMessage,
                                FormattedDateTimeOfMessage = thisInfo.DateTimeOfMessage.ToShortDateString() + " " + thisInfo.DateTimeOfMessage.ToShortTimeString(),
                                Recipient = thisInfo.Recipient,
                                OwnMessage = false,
                                ChatGUID = thisInfo.DictationID
                            });
                        }
                    }

                    //Änderungen:
                    foreach (ChatMessageInfo thisMessage in chatMessageInfos)
                    {
                        // Recomputes the flags for every message, as InitializeChatList does, so
                        // new and old entries agree.
                        thisMessage.OwnMessage = thisMessage.Author.ToLower() == Author.ToLower();
                        thisMessage.FormattedDateTimeOfMessage = thisMessage.DateTimeOfMessage.ToShortDateString() + " " + thisMessage.DateTimeOfMessage.ToShortTimeString();
                        thisMessage.IsCreatorOfChat = thisMessage.Author.ToLower() == CreatorOfChat.ToLower();
                        if (thisMessage.IsCreatorOfChat)
                        {
                            Typist = thisMessage.Recipient;
                        }
                        if (thisMessage.Author != Author && thisMessage.Recipient == Author)
                        {
                            thisMessage.MessageRead = true;
                        }
                    }


                    chatMessageList.DataContext = chatMessageInfos;

                    // Scrolls toward the end so that the added messages come into view.
                    chatScrollViewer.ScrollToVerticalOffset(chatPanel.ActualHeight);
                }
            }
            ));

        }

        /// <summary>
        /// Finds the chat file for a path. A path that is not ".awa"/".awr" leads to a search of
        /// its folder. An existing ".awa"/".awr" path, or any path under "\chat\", is kept. A
        /// missing ".awa"/".awr" path leads to a search for a renamed sibling. If none of these is
        /// valid, the whole ValreRiaIni.NetBasePath tree is searched. Without forSave an empty
        /// result means nothing was found.
        /// </summary>
        public string GetCorrectChatFile(string pathOfFile, bool forSave = false)
        {
            string returnValue = "";
            //Datei im ersten Prüfschritt in Ordner Chat schauen:
            if (forSave)
            {
                // With forSave the result starts as pathOfFile, so it is never empty for a
                // non-empty path and the current path is kept when no search finds a better one.
                returnValue = pathOfFile;
            }

            bool isValid = false;
            // Handles, for example, an audio path: the folder is searched for "*!" + DictationID +
            // "*.*", and with an empty DictationID that pattern matches any name containing "!".
            if (!pathOfFile.ToLower().EndsWith(".awa") && !pathOfFile.ToLower().EndsWith(".awr"))
            {
                string thisFolder = pathOfFile.Substring(0, pathOfFile.LastIndexOf("\\"));
                string searchForId = "*!" + DictationID + "*.*";
                List<string> results = Directory.GetFiles(thisFolder, searchForId).ToList<string>();
                if (results.Count > 0)
                {
                    // A match ending in "@@.awa" is preferred over one ending in "@@.awr"; among
                    // several, the first one the directory listing returns wins.
                    var resultEntry = from s in results where s.ToLower().EndsWith("@@.awa") select s;
                    if (resultEntry.Count() > 0)
                    {
                        returnValue = resultEntry.First();
                    }
                    else
                    {
                        resultEntry = from s in results where s.ToLower().EndsWith("@@.awr") select s;
                        if (resultEntry.Count() > 0)
                        {
                            returnValue = resultEntry.First();
                        }
                    }

                    // If the path itself exists but no chat file matched, the tree search is
                    // skipped and the result stays empty, or stays pathOfFile with forSave.
                    if (returnValue != "")
                    {
                        isValid = true;
                    }
                    else if (File.Exists(pathOfFile))
                    {
                        isValid = true;
                    }
                }
            }
            else if (File.Exists(pathOfFile) || pathOfFile.ToLower().IndexOf("\\chat\\") > -1)
            {
                // Paths under a "\chat\" folder are accepted even when the file does not exist
                // yet, which is what lets a new chat be saved the first time.
                returnValue = pathOfFile;
                isValid = true;
            }
            else
            {
                string thisFolder = pathOfFile.Substring(0, pathOfFile.LastIndexOf("\\"));
                string searchForId = "*!" + DictationID + "*.*";
                List<string> results = Directory.GetFiles(thisFolder, searchForId).ToList<string>();
                if (results.Count > 0)
                {
                    // A chat file renamed by the other side is found here, including the ".awl"
                    // lock name that SendMessage waits on.
                    var resultEntry = from s in results where s.ToLower().EndsWith(".awr") || s.ToLower().EndsWith(".awl") || s.ToLower().EndsWith(".awa") select s;

                    if (resultEntry.Count() > 0)
                    {
                        returnValue = resultEntry.First();
                        isValid = true;
                    }
                }
            }

            // The tree search uses the stricter "*!" + DictationID + "@@*.*" pattern and accepts
            // only ".awa" or ".awr", never ".awl".
            if (!isValid)
            {
                string drFrom = ValreRiaIni.NetBasePath;
                List<string> directories = Directory.GetFiles(drFrom, "*!" + DictationID + "@@*.*", SearchOption.AllDirectories).ToList<string>();
                if (directories.Count > 0)
                {
                    var directory = from s in directories where s.ToLower().EndsWith(".awa") || s.ToLower().EndsWith(".awr") select s;
                    if (directory.Count() > 0)
                    {
                        returnValue = directory.First();
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Looks for a file named "*!" + DictationID + "@@*.*" below ValreRiaIni.NetBasePath, using
        /// the DictationID property. It searches the lastPath subfolder first and then the whole
        /// tree, and returns the first ".awr" or ".awa" match or an empty string.
        /// </summary>
        private string GetFileOfID(string dictationID, string lastPath = "")
        {
            string returnValue = "";

            string searchForId = "*!" + DictationID + "*.*";

            List<string> directories = new List<string>();
            string drFrom = ValreRiaIni.NetBasePath;

            if (lastPath != "")
            {
                //Erster Versuch aus Ordner LetzterPfad
                directories = Directory.GetFiles(Path.Combine(drFrom, lastPath), "*!" + DictationID + "@@*.*", SearchOption.AllDirectories).ToList<string>();
            }

            if (directories.Count == 0)
            {
                //Zweiter Versuch alle Ordner von
                directories = Directory.GetFiles(drFrom, "*!" + DictationID + "@@*.*", SearchOption.AllDirectories).ToList<string>();
            }

            if (directories.Count > 0)
            {
                var directory = from s in directories where s.ToLower().EndsWith(".awr") || s.ToLower().EndsWith(".awa") select s;
                if (directory.Count() > 0)
                {
                    returnValue = directory.First();
                }
            }

            return returnValue;
        }


        /// <summary>
        /// Fills the recipient combo from the TypistList data file and selects the current Typist.
        /// </summary>
        private void InitializeLists(string pathOfFile)
        {
            //Variablen vorbereiten:
            string thisTypist = "";
            thisTypist = Typist;
            comboTypist.Items.Clear();

            //Benutzer laden
            List<string> localTypistList = new List<string>();
            localTypistList = GridViewHelper.ReadFromDataFile(GridViewHelper.ReadDataFilesName.TypistList, true).ToList<string>();
            if (localTypistList.Count > 0 && localTypistList[0] != null)
            {
                localTypistList.Sort();
                foreach (string j in localTypistList)
                {
                    comboTypist.Items.Add(j);
                }
                // Author is appended after the sort when it is not in the list (case-insensitive).
                // Example: list "Maier","Abel" with Author "zoe" gives Abel, Maier, zoe.
                if (localTypistList.Where(s => s.ToLower() == Author.ToLower()).Count() == 0)
                {
                    comboTypist.Items.Add(Author);
                }
                comboTypist.SelectedItem = thisTypist;
                // When Typist is null or not among the items, the first item is selected, "Abel"
                // in the example above.
                if (comboTypist.SelectedItem == null)
                {
                    comboTypist.SelectedIndex = 0;
                }
            }
            else
            {
                // An empty list, or one whose first entry is null, leaves Author as the only
                // choice.
                comboTypist.Items.Add(Author);
                comboTypist.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Reads the XML message list from fileName; the result is a new collection, so callers
        /// replace their list rather than merge into it.
        /// </summary>
        internal ObservableCollection<ChatMessageInfo> LoadChatMessages(string fileName)
        {
            ObservableCollection<ChatMessageInfo> result = new ObservableCollection<ChatMessageInfo>();
            List<ChatMessageInfo> returnValues = new List<ChatMessageInfo>();

            //INFO: Soll verhindern, daß eine Datei nicht gefunden wird
            if (!File.Exists(fileName))
            {
                // Swaps ".awr" and ".awa" once, by a case-sensitive suffix check, to follow a
                // rename by the other side; if the swapped name is missing too, opening the reader
                // throws.
                if (fileName.EndsWith(".awr"))
                {
                    fileName = fileName.Replace(".awr", ".awa");
                } 
                else if (fileName.EndsWith(".awa"))
                {
                    fileName = fileName.Replace(".awa", ".awr");
                }
            }

            XmlSerializer SerializerObj = new XmlSerializer(typeof(List<ChatMessageInfo>));
            using (StreamReader fs = new StreamReader(fileName))
            {
                // An empty file yields an empty collection instead of being passed to the
                // deserializer.
                if (fs.BaseStream.Length > 0)
                {
                    returnValues = (List<ChatMessageInfo>)SerializerObj.Deserialize(fs);
                    fs.Close();

                    result = new ObservableCollection<ChatMessageInfo>(returnValues);
                }
                else
                {
                    fs.Close();
                }
            }
            return result;

        }

        /// <summary>
        /// Overwrites or creates fileName with the full list; the serializer is typed for List, so
        /// the collection is copied to one first. Exceptions reach the caller, which in SendMessage
        /// retries through RetryOnChatFile.
        /// </summary>
        internal void SaveChatMessages(ObservableCollection<ChatMessageInfo> thisChatMessages, string fileName)
        {
            XmlSerializer SerializerObj = new XmlSerializer(typeof(List<ChatMessageInfo>));
            TextWriter txtW = new StreamWriter(fileName);
            SerializerObj.Serialize(txtW, (List<ChatMessageInfo>)thisChatMessages.ToList<ChatMessageInfo>());
            txtW.Close();
        }

        #endregion

        #region EventHandlers + Delegates

        public void SetSpecificFunctions(ChatControlFunctions keyOption, ref object optionValue)
        {
            string name = String.Empty;
        }

        #region WF-ChatControl Delegates
        /// <summary>
        /// Delegate für Funktionsobjekte
        /// </summary>
        /// <param name="processKey"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public delegate Object ProcessingChatControlKeyDel(ProcessingWFChatControlKeys processKey, Object keyValue);

        /// <summary>
        /// Raised with CloseChat and no value, and with SetFilename and the current ChatFilename;
        /// the return value is ignored at every call shown. SetFilename is raised on the
        /// SendMessage thread, so its handlers do not run on the UI thread.
        /// </summary>
        public event ProcessingChatControlKeyDel ProcessingKey;

        public enum ProcessingWFChatControlKeys
        {
            CloseChat,
            /// <summary>
            /// Carries the chat file's path after each save and rename, since the extension may
            /// have changed.
            /// </summary>
            SetFilename,
        }

        protected Object OnProcessingKey(ProcessingWFChatControlKeys processKey, Object keyValue)
        {
            // Copies the delegate first so that a handler removed between the null check and the
            // call cannot cause a null call.
            ProcessingChatControlKeyDel processingKey = ProcessingKey;
            if (processingKey != null)
                return processingKey(processKey, keyValue);
            else
                return null;
        }

        #endregion



        /// <summary>
        /// Delegate für PropertyChangedEvents
        /// </summary>
        /// <param name="e"></param>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        #endregion

        #region Eventhandler

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Eventhandler

        /// <summary>
        /// Takes the text, the edit tag and the recipient, then clears the input before anything
        /// else, so a second click cannot send the same text again. It updates the view at once and
        /// queues the change on a new thread.
        /// </summary>
        private void sendMessage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            string messageText = messageInput.Text;
            string messageTag = messageInput.Tag == null ? "" : messageInput.Tag.ToString();
            // The combo is visible only to the chat's creator; for anyone else the recipient is
            // empty, and SendMessage then uses CreatorOfChat.
            string comboRecipient = comboTypist.Visibility == Visibility.Visible ? comboTypist.Text : "";

            messageInput.Text = string.Empty;
            messageInput.Tag = null;

            RefreshChatView(messageText, messageTag);

            Thread thisThread = new Thread(delegate ()
            {
                SendThisMessage(messageText, messageTag, comboRecipient);
            });
            thisThread.Start();
        }

        /// <summary>
        /// Applies a change to the shown list immediately, ahead of the background save; blank text
        /// changes nothing here.
        /// </summary>
        private void RefreshChatView(string messageText, string messageTag)
        {
            if (messageText.Trim() != "")
            {
                ObservableCollection<string> readRecipient = new ObservableCollection<string>();
                bool isNew = true;
                string thisRecipient = (comboTypist.Visibility == Visibility.Visible ? comboTypist.Text : CreatorOfChat);

                // A tag holds the ChatGUID of the message being edited, set by Chat_Edit; the text
                // then replaces that message in place and no entry is added.
                if (messageTag != "")
                {
                    ChatMessageInfo messageInfo = chatMessageInfos.Where(s => s.ChatGUID == messageTag).FirstOrDefault();
                    //Assume editing
                    if (messageText.Trim() != "")
                    {
                        // Edited text is stored untrimmed, while new messages below are trimmed.
                        messageInfo.Message = messageText;
                    }
                    else
                    {
                        messageInfo.Message = Localization.ucChatControl.StandardMessage_NachrichtGeloescht;
                    }

                    isNew = false;
                    thisRecipient = messageInfo.Recipient;
                }

                string message = messageText.Trim();

                if (isNew)
                {
                    // A new entry gets its own fresh GUID; SendMessage creates the stored copy
                    // separately, with another GUID.
                    chatMessageInfos.Add(new ChatMessageInfo
                    {
                        Message = message,
                        Author = Author,
                        DateTimeOfMessage = DateTime.Now,
                        FormattedDateTimeOfMessage = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(),
                        Recipient = comboTypist.Visibility == Visibility.Visible ? comboTypist.Text : @"",
                        ReadRecipient = readRecipient,
                        OwnMessage = true,
                        ChatGUID = Guid.NewGuid().ToString()
                    });
                }

                //Änderungen:
                foreach (ChatMessageInfo thisMessage in chatMessageInfos)
                {
                    // Recomputes the flags for every message so that the added or edited entry is
                    // formatted like the rest.
                    thisMessage.OwnMessage = thisMessage.Author.ToLower() == Author.ToLower();
                    thisMessage.FormattedDateTimeOfMessage = thisMessage.DateTimeOfMessage.ToShortDateString() + " " + thisMessage.DateTimeOfMessage.ToShortTimeString();
                    thisMessage.IsCreatorOfChat = thisMessage.Author.ToLower() == CreatorOfChat.ToLower();
                    if (thisMessage.Author != Author && thisMessage.Recipient == Author)
                    {
                        thisMessage.MessageRead = true;
                    }
                }
                chatMessageList.DataContext = chatMessageInfos;

                chatScrollViewer.ScrollToVerticalOffset(chatPanel.ActualHeight);
            }
        }

        /// <summary>
        /// Appends the entry under the list lock; SendMessage later takes this window's entries in
        /// the order they were added.
        /// </summary>
        private void SendThisMessage(string messageText, string messageTag, string comboRecipient)
        {
            lock (thisMessages)
            {
                thisMessages.Add(new SendMessages()
                {
                    messageText = messageText,
                    messageTag = messageTag,
                    recipient = comboRecipient,
                    owner = this
                });
            }
        }

        /// <summary>
        /// Background loop that writes queued changes to the chat file one at a time, polling once
        /// per second until EndOfThreading is set.
        /// </summary>
        private void SendMessage()
        {
            ObservableCollection<ChatMessageInfo> localChatMessages = new ObservableCollection<ChatMessageInfo>();
            string messageText = "";
            string messageTag = "";
            string fireRecipient = "";

            // Runs operation until it succeeds; after each failure, for example because another
            // writer renamed the file first, it waits 500 ms and looks the file up again.
            void RetryOnChatFile(Action operation)
            {
                while (true)
                {
                    try
                    {
                        operation();
                        return;
                    }
                    catch
                    {
                        Thread.Sleep(500);
                        ChatFilename = GetCorrectChatFile(ChatFilename, true);
                    }
                }
            }

            // With forSave the current path is kept when no better match is found. A ".awl" result
            // means another writer has locked the file, so this waits in 500 ms steps until the lock
            // is released, then takes the lock by renaming to ".awl" and reloads from disk, so
            // messages the other side wrote since the window opened are kept when the file is saved.
            void LockChatFileAndReload()
            {
                // Re-resolves the file first, because the other side may have renamed it since the
                // last save.
                ChatFilename = GetCorrectChatFile(ChatFilename, true);

                //Wenn File.Lock gesetzt, warten...  
                while (ChatFilename.ToLower().EndsWith(".awl"))
                {
                    Thread.Sleep(500);
                    ChatFilename = GetCorrectChatFile(ChatFilename, true);
                }

                // When no file exists yet, as for a new chat, nothing is locked or loaded, and
                // localChatMessages keeps what the previous entry left (empty the first time); the
                // save below then creates the file.
                if (File.Exists(ChatFilename))
                {
                    // Renaming to ".awl" is the lock; RenameChatFile throws if that name already
                    // exists, and RetryOnChatFile then waits and re-resolves.
                    RetryOnChatFile(() => RenameChatFile(CreatorOfChat.ToLower() == Author.ToLower(), true));
                    localChatMessages = LoadChatMessages(ChatFilename);
                }
            }

            while (!EndOfThreading)
            {
                bool hasOwnMessage;
                lock (thisMessages)
                {
                    // Checks only for this window's entries, since other windows' loops use the
                    // same static list.
                    hasOwnMessage = thisMessages.Any(s => s.owner == this);
                }
                if (!isSending && hasOwnMessage)
                {
                    isSending = true;

                    SendMessages thisMessage;
                    lock (thisMessages)
                    {
                        // First with this owner is the oldest of this window's entries, because
                        // SendThisMessage always appends.
                        thisMessage = thisMessages.First(s => s.owner == this);
                    }
                    messageText = thisMessage.messageText;
                    messageTag = thisMessage.messageTag;
                    fireRecipient = thisMessage.recipient;

                    lock (thisMessages)
                    {
                        thisMessages.Remove(thisMessage);
                    }

                    try
                    {
                        // Non-empty text is a new or edited message; empty text is handled as a
                        // delete in the else branch.
                        if (messageText.Trim() != "")
                        {

                            ObservableCollection<string> readRecipient = new ObservableCollection<string>();

                            // Locks and reloads before changing anything, so that messages the
                            // other side saved in the meantime are kept when this list is written
                            // back.
                            LockChatFileAndReload();

                            bool isNew = true;
                            // Used for the notification below; with no chosen recipient it falls
                            // back to the chat's creator.
                            string recipient = fireRecipient != "" ? fireRecipient : CreatorOfChat;

                            if (messageTag != "")
                            {
                                // The edit is applied to the copy just loaded from disk, looked up
                                // by the ChatGUID carried in the tag.
                                ChatMessageInfo messageInfo = localChatMessages.Where(s => s.ChatGUID == messageTag).FirstOrDefault();
                                //Assume editing
                                if (messageText.Trim() != "")
                                {
                                    messageInfo.Message = messageText;
                                }
                                else
                                {
                                    messageInfo.Message = Localization.ucChatControl.StandardMessage_NachrichtGeloescht;
                                }

                                isNew = false;
                                recipient = messageInfo.Recipient;
                            }

                            string message = messageText.Trim();

                            if (isNew)
                            {
                                // The stored Recipient stays empty when none was chosen, even
                                // though the notification goes to CreatorOfChat.
                                localChatMessages.Add(new ChatMessageInfo
                                {
                                    Message = message,
                                    Author = Author,
                                    DateTimeOfMessage = DateTime.Now,
                                    FormattedDateTimeOfMessage = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(),
                                    Recipient = fireRecipient != "" ? fireRecipient : @"",
                                    ReadRecipient = readRecipient,
                                    OwnMessage = true,
                                    ChatGUID = Guid.NewGuid().ToString()
                                });
                            }

                            // Saved while the file still has the ".awl" name, so the other side
                            // waits until the rename below.
                            RetryOnChatFile(() => SaveChatMessages(localChatMessages, ChatFilename));

                            SelectedChatMessage = null;

                            // Derives the folder name passed with the notification. Example:
                            // "X:\base\Ann\erl\f.awa" gives "Ann\erl", and "X:\base\Ann\f.awa"
                            // gives "Ann".
                            string lastPath = ChatFilename.Substring(0, ChatFilename.LastIndexOf("\\"));
                            bool isERL = false;
                            if (lastPath.ToLower().EndsWith("\\erl"))
                            {
                                isERL = true;
                                lastPath = lastPath.Substring(0, lastPath.LastIndexOf("\\"));
                            }
                            lastPath = lastPath.Substring(lastPath.LastIndexOf("\\") + 1) + (isERL ? "\\erl" : "");

                            // Unlocks by renaming back to ".awa" for the creator or ".awr" for
                            // others, then reports the new path.
                            RetryOnChatFile(() => RenameChatFile(CreatorOfChat.ToLower() == Author.ToLower()));
                            OnProcessingKey(ProcessingWFChatControlKeys.SetFilename, ChatFilename);

                            // A notification is sent only to someone other than the writer and
                            // only for chats tied to a dictation; it runs on its own thread.
                            if (Author.ToLower() != recipient.ToLower() && DictationID != "")
                            {
                                Thread thisThread = new Thread(delegate ()
                                {
                                    AutoWriteChatMessage.SetMessageInfo(Author, recipient, DictationID, lastPath, message);
                                });

                                thisThread.Start();
                            }
                        }
                        else
                        {
                            // A delete first marks the shown copy through the dispatcher, because
                            // chatMessageInfos belongs to the UI thread, then locks, reloads,
                            // marks the stored copy, saves and unlocks. An entry with empty text
                            // and no tag is only removed.
                            if (messageTag != "")
                            {
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    ChatMessageInfo viewMessageInfo = chatMessageInfos.Where(s => s.ChatGUID == messageTag).FirstOrDefault();
                                    if (viewMessageInfo != null)
                                    {
                                        viewMessageInfo.Message = Localization.ucChatControl.StandardMessage_NachrichtGeloescht;
                                    }
                                }));
                                LockChatFileAndReload();
                                ChatMessageInfo deleteMessageInfo = localChatMessages.Where(s => s.ChatGUID == messageTag).FirstOrDefault();
                                if (deleteMessageInfo != null)
                                {
                                    deleteMessageInfo.Message = Localization.ucChatControl.StandardMessage_NachrichtGeloescht;
                                }
                                RetryOnChatFile(() => SaveChatMessages(localChatMessages, ChatFilename));
                                RetryOnChatFile(() => RenameChatFile(CreatorOfChat.ToLower() == Author.ToLower()));
                                OnProcessingKey(ProcessingWFChatControlKeys.SetFilename, ChatFilename);

                                SelectedChatMessage = null;
                            }
                        }
                    }
                    finally
                    {
                        // Clears the flag whether the entry succeeded or threw, so that
                        // Window_Closing is not blocked by it.
                        isSending = false;
                    }
                }
                // Polling interval: a queued change waits up to about one second before it is
                // written.
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Renames the chat file to the extension for the given role, or to ".awl" when locking,
        /// and updates ChatFilename. Nothing is done when the name already has that extension,
        /// compared case-insensitively.
        /// </summary>
        private void RenameChatFile(bool IsAutor, bool isToLock = false)
        {
            string newExtension = IsAutor ? ".awa" : ".awr";
            if (isToLock)
            {
                newExtension = ".awl";
            }
            if (!ChatFilename.ToLower().EndsWith(newExtension))
            {
                //INFO: Nach der Synchronisation wird dieses Update autoatisch wieder zurückgenommen:
                string newFileName = ChatFilename.Substring(0, ChatFilename.LastIndexOf(".")) + newExtension;
                // If a file with the target name already exists, locking fails so that the
                // caller retries, and unlocking replaces that file.
                if (!File.Exists(newFileName))
                {
                    File.Move(ChatFilename, newFileName);
                }
                else if (isToLock)
                {
                    throw new IOException(newFileName);
                }
                else
                {
                    // Example: unlocking "f.awl" as a non-creator when "f.awr" exists moves the
                    // content of "f.awl" over "f.awr" and removes "f.awl".
                    File.Replace(ChatFilename, newFileName, null);
                }
                ChatFilename = newFileName;
            }
        }

        #endregion

        private void CloseMessage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Closing goes through Window_Closing, which may cancel it while changes are still
            // queued.
            this.Close();
        }

        private void messageInput_KeyDown(object sender, KeyEventArgs e)
        {

            // Return behaves exactly like the send button: read, clear, show, queue.
            if (e.Key == Key.Return)
            {
                string messageText = messageInput.Text;
                string messageTag = messageInput.Tag == null ? "" : messageInput.Tag.ToString();
                string comboRecipient = comboTypist.Visibility == Visibility.Visible ? comboTypist.Text : "";

                messageInput.Text = string.Empty;
                messageInput.Tag = null;

                RefreshChatView(messageText, messageTag);

                Thread thisThread = new Thread(delegate ()
                {
                    SendThisMessage(messageText, messageTag, comboRecipient);
                });
                thisThread.Start();

            }
            else if ((e.Key == Key.Escape) && (messageInput.Tag != null) && (messageInput.Tag.ToString() != ""))
            {
                // Escape cancels only an edit in progress, that is, when the input carries a
                // message tag.
                messageInput.Text = string.Empty;
                messageInput.Tag = null;
                SelectedChatMessage = null;
            }
        }

        private void Chat_Click(object sender, RoutedEventArgs e)
        {
            // The action is chosen by the menu item's Name, so the XAML names must match the cases
            // below.
            MenuItem thisMenu = sender as MenuItem;

            if (SelectedChatMessage != null)
            {
                switch (thisMenu.Name)
                {
                    case "Chat_Edit":
                        if (SelectedChatMessage.Message != Localization.ucChatControl.StandardMessage_NachrichtGeloescht)
                        {
                            // The message GUID goes into the input's Tag, which turns the next
                            // send into an edit of that message; the caret is placed at the end of
                            // the text.
                            messageInput.Tag = SelectedChatMessage.ChatGUID;
                            messageInput.Text = SelectedChatMessage.Message;
                            messageInput.SelectionStart = messageInput.Text.Length;
                            messageInput.Focus();
                        }
                        else
                        {
                            // Messages already marked deleted cannot be edited, so the selection
                            // is dropped.
                            SelectedChatMessage = null;
                        }
                        break;
                    // Delete replaces the text with the deleted marker and queues the change
                    // for the chat file.
                    case "Chat_Delete":
                        SelectedChatMessage.Message = Localization.ucChatControl.StandardMessage_NachrichtGeloescht;
                        var thisEntry = chatMessageInfos.Where(s => s.ChatGUID == SelectedChatMessage.ChatGUID).FirstOrDefault();
                        thisEntry = SelectedChatMessage;
                        SelectedChatMessage = null;
                        SendThisMessage("", thisEntry.ChatGUID, "");
                        break;
                    default:
                        break;
                }

            }
        }

        /// <summary>
        /// Each bubble's Tag holds its message's ChatGUID; the edit and delete menu is attached
        /// only for messages whose Author equals the user by case-sensitive comparison.
        /// </summary>
        private void messageBubble_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid mesageBubble = sender as Grid;

            if (mesageBubble.Tag.ToString() != "")
            {
                string thisTag = mesageBubble.Tag.ToString();

                var thisMessageInfo = chatMessageInfos.Where(s => s.ChatGUID == thisTag).FirstOrDefault();

                if (thisMessageInfo != null)
                {
                    if (thisMessageInfo.Author == Author)
                    {
                        //Nur selbst erstellte Nachrichten können korrigiert werden:
                        object menculist = chatMessageList.FindResource("ChatMenu");
                        ContextMenu tempCnt = (ContextMenu)menculist;
                        chatPanel.ContextMenu = tempCnt;
                        // Remembers the right-clicked message for Chat_Click.
                        SelectedChatMessage = thisMessageInfo;
                    }

                }
            }
        }

        private void cancelEditMessage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clears the edit tag as well, so the next send creates a new message.
            messageInput.Text = string.Empty;
            messageInput.Tag = null;
            SelectedChatMessage = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Scrolls to the newest message once the layout has sizes.
            chatScrollViewer.ScrollToVerticalOffset(chatPanel.ActualHeight);
            // Only the chat's creator picks a recipient; for others the hidden combo makes the
            // handlers send an empty recipient.
            if (CreatorOfChat.ToLower() != Author.ToLower())
            {
                textTypist.Visibility = Visibility.Hidden;
                comboTypist.Visibility = Visibility.Hidden;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is refused while any window still has queued entries, because the list is
            // shared, or while this window is sending.
            if ((thisMessages.Count == 0) && !isSending)
            {
                EndOfThreading = true;
                threadSendMessage.Abort();
                // When no chat file was ever written, ChatFilename and Typist are both reset to
                // empty before CloseChat is raised; otherwise the chosen recipient is kept in
                // Typist.
                if (!File.Exists(ChatFilename))
                {
                    ChatFilename = "";
                    Typist = "";
                }
                else
                {
                    Typist = comboTypist.Text;
                }
                OnProcessingKey(ProcessingWFChatControlKeys.CloseChat, null);
            }
            else
            {
                e.Cancel = true;
            }
        }
    }
}

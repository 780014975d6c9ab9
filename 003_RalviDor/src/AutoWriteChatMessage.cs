/*
 * Keeps a shared XML file of chat-message notices under the network base path, with one entry per
 * dictation and recipient, and polls it in the background to alert the current user through a tray
 * balloon. Setting a non-blank Username starts the poll once. A tray icon is created, then a task
 * loops every 5 seconds: it loads the file, takes the first entry for the user that is new or was
 * last announced over 60 minutes ago, stamps it as announced, saves, shows the balloon and raises
 * ProcessingKey. SetMessageInfo and RemoveMessageInfo each reload the file, change one entry and
 * save, so they and the poller meet only through the file. Clicking the balloon finds the
 * dictation's .awa or .awr file and opens a chat window.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace RalviDor
{
    public static class AutoWriteChatMessage
    {
        /// <summary>
        /// Shared token source; CancelTask cancels and disposes it. The token field below is read
        /// from it once, when the type initialises.
        /// </summary>
        internal static CancellationTokenSource tokenSource = new CancellationTokenSource();
        internal static CancellationToken token = tokenSource.Token;
        /// <summary>
        /// The running poll task. The Username setter starts a poll only while this is null, and
        /// CancelTask sets it back to null.
        /// </summary>
        internal static Task t;             
        /// <summary>
        /// Every launched poll task is added here; nothing in this class removes one.
        /// </summary>
        internal static ConcurrentBag<Task> tasks = new ConcurrentBag<Task>();
        /// <summary>
        /// Created by StartCheckForNewMessages and used by both the poll thread and the click
        /// handler. Its Tag holds the dictation ID of the last announced message.
        /// </summary>
        private static NotifyIcon notifyIcon1;        
             
        private static string userNameValue = "";
        public static string Username
        {
            get
            {
                return userNameValue;
            }
            set
            {
                userNameValue = value;
                // A blank or whitespace name such as "  " starts nothing. A later name change only
                // alters which entries match, because the loop reads Username on each pass.
                if (Username.Trim() != "" && t == null)
                {                    
                    StartCheckForNewMessages();
                }
            }
        }
       
        internal static string chatMessagePath { get; set; }
        
        internal static ObservableCollection<ChatMessagingUserInfo> thisUserMessages { get; set; }
        public static bool EndCheckingMessages { get; set; }
        internal static string DictationIDRefresh { get; set; }

        /// <summary>
        /// Username is set to "" first, so type initialisation never starts a poll. When
        /// NetBasePath exists, the path becomes NetBasePath\_DNData\chmsginfo.xml, creating the
        /// folder if needed. Otherwise it stays the raw base path, where File.Exists finds no file.
        /// </summary>
        static AutoWriteChatMessage()
        {
            Username = "";
            thisUserMessages = new ObservableCollection<ChatMessagingUserInfo>();
            chatMessagePath = ValreRiaIni.NetBasePath;
            if (chatMessagePath != "" && Directory.Exists(chatMessagePath))
            {
                chatMessagePath = System.IO.Path.Combine(chatMessagePath, "_DNData");
                if (!Directory.Exists(chatMessagePath))
                {
                    Directory.CreateDirectory(chatMessagePath);
                }
                chatMessagePath = System.IO.Path.Combine(chatMessagePath, "chmsginfo.xml");
            }
        } 
                       
        private static string GetCorrectChatFile(string DictationID)
        {
            string returnFile = "";
            string netBasePath = ValreRiaIni.NetBasePath;
            List<string> filesDiktat = Directory.GetFiles(netBasePath, "*!" + DictationID + "@@*.*", SearchOption.AllDirectories).ToList();
            if (filesDiktat.Count > 0)
            {
                var chatFileQuery = from s in filesDiktat where s.ToLower().EndsWith(".awa") || s.ToLower().EndsWith(".awr") select s;
                if (chatFileQuery.Count() > 0)
                {
                    returnFile = chatFileQuery.First();
                }
            }
            return returnFile;
        }

        public enum ProcessingAutoWriteChatMessage
        {
            RefreshDictionChat
        }

        /// <summary>
        /// With several subscribers, the returned object is the last handler's result.
        /// OnProcessingKey returns null when nothing is subscribed.
        /// </summary>
        public delegate object ProcessingAutoWriteChatMessageControlKeyDel(ProcessingAutoWriteChatMessage processKey, object keyValue);
        public static event ProcessingAutoWriteChatMessageControlKeyDel ProcessingKey;
        internal static object OnProcessingKey(ProcessingAutoWriteChatMessage processKey, object keyValue)
        {
            ProcessingAutoWriteChatMessageControlKeyDel handler = ProcessingKey;
            return handler?.Invoke(processKey, keyValue);
        }

        
        /// <summary>
        /// Reloads from disk before changing anything, so entries written by other users since the
        /// last read are kept when the whole list is saved back. Entries match on exact DictationID
        /// and on recipient ignoring case.
        /// </summary>
        public static void SetMessageInfo(string creatorOfDictation, string recipientName, string dictationID, string lastPath, string messagePreview)
        {
            if (File.Exists(chatMessagePath))
            {
                thisUserMessages = LoadChatMessages(chatMessagePath);
            }
            else
            {
                thisUserMessages = new ObservableCollection<ChatMessagingUserInfo>();
            }
            // Null means the file could not be read in 10 tries, so nothing is saved.
            if (thisUserMessages == null)
                return;
            var dictQuery = from s in thisUserMessages where s.DictationID == dictationID && s.Recipient.ToLower() == recipientName.ToLower() select s;
            if (dictQuery.Count() > 0)
            {
                // Both timestamps get the same value; the poller treats equal timestamps as a
                // message not yet announced.
                DateTime now = DateTime.Now;
                dictQuery.First().DateTimeOfMessage = now;
                dictQuery.First().DateTimeLastInformedUser = now;
                // Previews accumulate until the poller clears them. For example, "Hi" then "Ok"
                // gives "Hi##@@##Ok".
                dictQuery.First().MessagePreview = dictQuery.First().MessagePreview + "##@@##" + messagePreview;
                dictQuery.First().LastPath = lastPath;
                dictQuery.First().LastMessage = messagePreview;
                dictQuery.First().CreatorOfMessage = creatorOfDictation;
            }
            else
            {  
                DateTime now = DateTime.Now;
                thisUserMessages.Add(new ChatMessagingUserInfo() { CreatorOfDictation = creatorOfDictation, CreatorOfMessage = creatorOfDictation, Recipient = recipientName, DictationID = dictationID, LastPath = lastPath, LastMessage = messagePreview, DateTimeOfMessage = now, DateTimeLastInformedUser = now, MessagePreview = messagePreview });
            }
            SaveChatMessages(thisUserMessages, chatMessagePath);
        }

        /// <summary>
        /// Removes only the first matching entry. The list is saved even when nothing matched.
        /// </summary>
        public static void RemoveMessageInfo(string dictationID, string recipientName)
        {
            if (File.Exists(chatMessagePath))
            {
                thisUserMessages = LoadChatMessages(chatMessagePath);
            }
            else
            {
                thisUserMessages = new ObservableCollection<ChatMessagingUserInfo>();
            }
            if (thisUserMessages == null)
                return;
            var dictQuery = from s in thisUserMessages where s.DictationID == dictationID && s.Recipient.ToLower() == recipientName.ToLower() select s;
            if (dictQuery.Count() > 0)
            {
                thisUserMessages.Remove(dictQuery.First());
            }
            SaveChatMessages(thisUserMessages, chatMessagePath);
        }

        /// <summary>
        /// Clearing t lets a later non-blank Username start a fresh poll.
        /// </summary>
        public static void CancelTask()
        {                
            tokenSource.Cancel();
            tokenSource.Dispose();
            if (notifyIcon1?.Icon != null)
            {
                notifyIcon1.Icon.Dispose();                
            }
            notifyIcon1?.Dispose();
            t = null;
            
        }
        /// <summary>
        /// Returns an empty collection when the file is missing or has zero length, and the
        /// deserialized list otherwise.
        /// </summary>
        private static ObservableCollection<ChatMessagingUserInfo> LoadChatMessages(string fileName)
        {
            ObservableCollection<ChatMessagingUserInfo> loadChatMessages = new ObservableCollection<ChatMessagingUserInfo>();
            List<ChatMessagingUserInfo> oL = new List<ChatMessagingUserInfo>();
            XmlSerializer serializer = new XmlSerializer(typeof(List<ChatMessagingUserInfo>));
            int trycount = 0;
            if (File.Exists(fileName))
            {
                // Up to 10 tries, 500 ms apart, ride out another process holding the shared file;
                // after that null is returned, so that no caller saves a list without the other
                // users' entries over the file.
                while (trycount < 10)
                {
                    try
                    {
                        using (StreamReader reader = new StreamReader(fileName))
                        {
                            // A zero-length file counts as an empty list rather than a
                            // deserialization error.
                            if (reader.BaseStream.Length > 0)
                            {
                                oL = (List<ChatMessagingUserInfo>)serializer.Deserialize(reader);
                                reader.Close();
                                loadChatMessages = new ObservableCollection<ChatMessagingUserInfo>(oL);
                            }
                            break;
                        }
                    }
                    catch
                    {
                        Thread.Sleep(500);
                        trycount++;
                    }
                }
                // The count reaches 10 only when every attempt threw.
                if (trycount == 10)
                    return null;
            }
            return loadChatMessages;
        }

        /// <summary>
        /// Overwrites the whole file with the list. After 10 failed attempts, 500 ms apart, it
        /// returns without having written anything.
        /// </summary>
        private static void SaveChatMessages(ObservableCollection<ChatMessagingUserInfo> thisChatMessages, string fileName)
        {

            XmlSerializer serializer = new XmlSerializer(typeof(List<ChatMessagingUserInfo>));
            int trycount = 0;
            while (trycount < 10)
            {
                try
                {
                    TextWriter textWriter = new StreamWriter(fileName);
                    // Converted to a List because the serializer was built for
                    // List<ChatMessagingUserInfo>.
                    serializer.Serialize(textWriter, thisChatMessages.ToList<ChatMessagingUserInfo>());
                    textWriter.Close();
                }
                catch
                {
                    Thread.Sleep(500);
                    trycount++;
                    continue;
                }
                break;
            }
        }

        public static void StartCheckForNewMessages()
        {
            // The icon must exist before the poll starts, because the loop uses notifyIcon1 on
            // every pass.
            notifyIcon1 = new NotifyIcon();
            notifyIcon1.BalloonTipClicked += NotifyIcon1_BalloonTipClicked;
            notifyIcon1.Visible = true;
             
            try
            {
                // The continuation is attached to the task returned by
                // StartTaskCheckForNewMessages, which completes once the poll task is launched,
                // not when the poll ends.
                StartTaskCheckForNewMessages().ContinueWith(ContinuationAction);
            }
            catch (Exception)
            {
                      
            }
        }
        /// <summary>
        /// Uses the dictation ID stored in Tag by the loop. When no chat file is found, the click
        /// does nothing.
        /// </summary>
        private static void NotifyIcon1_BalloonTipClicked(object sender, EventArgs e)
        {
            string chatFile = GetCorrectChatFile(notifyIcon1.Tag.ToString());
            if (chatFile != "")
            {
                notifyIcon1.Icon.Dispose();
                notifyIcon1.Icon = null;
                ChatMessageWindow chatMessageWindow = new ChatMessageWindow();
                chatMessageWindow.Show(Username, chatFile);
            }
        }

        /// <summary>
        /// A faulted task leads to an error dialog on a new STA thread, since WPF windows require a
        /// single-threaded apartment.
        /// </summary>
        private static void ContinuationAction(Task task)
        {
            if (task.IsFaulted)
            {
                System.Threading.Thread errorMessageDialogThread = new System.Threading.Thread(() =>
                {
                    ErrorMessagesChecking();
                });
                errorMessageDialogThread.SetApartmentState(System.Threading.ApartmentState.STA);
                errorMessageDialogThread.Start();
            }
        }
        private static void ErrorMessagesChecking()
        {
            MessageDialog mesgDialog = new MessageDialog();
            mesgDialog.ShowMessage(RalviDor.Localization.ucWFToolbar.DragonDownloadDialogServerNichtErreichbar, RalviDor.Localization.ucWFToolbar.DragonDownloadBalloonTipHeader, false);
            mesgDialog = null;
        }

        
        /// <summary>
        /// Runs CheckForNewMessages on the thread pool with the shared token. Recording the task in
        /// t stops the Username setter from launching a second poll.
        /// </summary>
        private static async Task StartTaskCheckForNewMessages()
        {
            t = Task.Run(() => CheckForNewMessages(), token);
            tasks.Add(t);
        }
        /// <summary>
        /// lastTime tracks the last announcement so the tray icon can be cleared 10 seconds later;
        /// it starts at the time the loop begins.
        /// </summary>
        private static void CheckForNewMessages()
        {
            DateTime lastTime = DateTime.Now;
            while (EndCheckingMessages == false)
            {
                if (Username != "")
                {
                    if (File.Exists(chatMessagePath))
                    {
                        // Waits in 200 ms steps while the file is locked, before LoadChatMessages
                        // adds its own retries. A null load becomes an empty list, so that pass
                        // simply finds nothing.
                        while (GridViewHelper.IsFileLocked(chatMessagePath))
                        {
                            System.Threading.Thread.Sleep(200);
                        }
                        thisUserMessages = LoadChatMessages(chatMessagePath) ?? new ObservableCollection<ChatMessagingUserInfo>();
                    }
                    else
                    {
                        thisUserMessages = new ObservableCollection<ChatMessagingUserInfo>();
                    }
                    // Picks entries for this user, ignoring case, whose timestamps are equal or
                    // that were last announced over 60 minutes ago. For example, a message
                    // announced at 10:00 and never removed is announced again on the first pass
                    // after 11:00. Only the first match is handled per pass, so the rest wait for
                    // later passes.
                    var meesQuery = from s in thisUserMessages where s.Recipient.ToLower() == Username.ToLower() &&
                                    (s.DateTimeLastInformedUser == s.DateTimeOfMessage || DateTime.Now.Subtract(s.DateTimeLastInformedUser).TotalMinutes > 60) select s;
                    
                    if (meesQuery.Count() > 0)
                    {
                        // This snapshot is taken before the preview is cleared, so handlers
                        // receive the accumulated MessagePreview. LastMessage is not copied into
                        // it.
                        ChatMessagingUserInfo messageInfo = new ChatMessagingUserInfo() { CreatorOfDictation = meesQuery.First().CreatorOfDictation, CreatorOfMessage = meesQuery.First().CreatorOfMessage, DateTimeLastInformedUser = meesQuery.First().DateTimeLastInformedUser, DateTimeOfMessage = meesQuery.First().DateTimeOfMessage, DictationID = meesQuery.First().DictationID, LastPath = meesQuery.First().LastPath, MessagePreview = meesQuery.First().MessagePreview, Recipient = meesQuery.First().Recipient };
                        var actMessage = meesQuery.First();
                        string senderName = meesQuery.First().CreatorOfDictation;
                        string messagePreview = meesQuery.First().LastMessage;
                        string dictationID = meesQuery.First().DictationID;
                        string lastPath = meesQuery.First().LastPath;
                        // Removing and re-adding moves the entry to the end. The new
                        // DateTimeLastInformedUser makes the timestamps differ, so the entry is
                        // not picked again for 60 minutes.
                        thisUserMessages.Remove(actMessage);
                        actMessage.DateTimeLastInformedUser = DateTime.Now;
                        actMessage.MessagePreview = "";
                        thisUserMessages.Add(actMessage);
                        // Saves only if the file still exists; a deleted file is not recreated
                        // here.
                        if (File.Exists(chatMessagePath))
                        {
                            SaveChatMessages(thisUserMessages, chatMessagePath);
                        }
                        // Messages over 55 characters become their first 52 plus "...", which is
                        // 55 characters in total.
                        if (messagePreview.Length > 55)
                        {
                            messagePreview = messagePreview.Substring(0, 52) + "...";
                        }
                        lastTime = DateTime.Now;
                        // The old icon is disposed before it is replaced, so only one icon is held
                        // at a time.
                        if (notifyIcon1.Icon != null)
                        {
                            notifyIcon1.Icon.Dispose();
                            notifyIcon1.Icon = null;
                        }
                        notifyIcon1.Icon = new System.Drawing.Icon(Properties.Resources.DN_Icon_transparent_2_32x32, new System.Drawing.Size(128, 128));
                        // The balloon depends on the AWChatNewMessage setting, but the icon, Tag
                        // and event are updated either way.
                        if (ValreRiaIni.AWChatNewMessage == true)
                        {
                            notifyIcon1.ShowBalloonTip(10000, RalviDor.Localization.ucChatControl.AutoWriteNotifyHeader + senderName, RalviDor.Localization.ucChatControl.AutoWriteNotifyBody + messagePreview, ToolTipIcon.None);
                        }
                        notifyIcon1.Tag = dictationID;
                        DictationIDRefresh = dictationID;
                        OnProcessingKey(ProcessingAutoWriteChatMessage.RefreshDictionChat, messageInfo);
                    }
                }
                // Clears the icon once 10 seconds have passed since the last announcement. With
                // the 5-second sleep, this happens on the second or third pass after it.
                if (notifyIcon1.Icon != null)
                {
                    if (DateTime.Now.Subtract(lastTime).TotalSeconds > 10)
                    {
                        notifyIcon1.Icon.Dispose();
                        notifyIcon1.Icon = null;
                    }
                }                
                System.Threading.Thread.Sleep(5000);
            }
            notifyIcon1.Dispose();
        }
       
        /// <summary>
        /// Static event, so it is raised with a null sender.
        /// </summary>
        public static event PropertyChangedEventHandler PropertyChanged;
        private static void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(null, e);
        }
    }
}

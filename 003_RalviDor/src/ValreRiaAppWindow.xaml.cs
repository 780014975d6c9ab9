/*
 * Code-behind for a recorder window that turns button clicks, mouse presses and position changes
 * into ProcessingKey events through OnProcessingKey. The host pushes state back through
 * SetSpecificTask, which fills the note fields, toggles controls and writes MediaState into
 * thisDNAppStates. thisDNAppStates is recorderUI's DataContext, so bindings pick up those changes.
 * SoundLength stamps the date row and formats the length text. prioButton.Tag holds the current
 * priority, which SetPrioImage cycles and the end-of-line button sends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;


namespace RalviDor
{
    /// <summary>
    /// Interaction logic for ValreRiaAppWindow.xaml
    /// </summary>
    public partial class ValreRiaAppWindow : Window
    {
        /// <summary>
        /// Set only by SetFilename and cleared by SetRefreshUserData; starts as "" in the
        /// constructor.
        /// </summary>
        private String thisFilename;

        /// <summary>
        /// Values are stored in MediaState as decimal strings, so IsFastForward (0x10) becomes
        /// "16", the form MediaStateToBoolConverter compares against.
        /// </summary>
        public enum MediaStates
        {
            IsStopped  = 0,
            IsPaused   = 1,
            IsPlaying  = 2,
            IsRecording= 4,
            IsRewinding= 8,
            IsFastForward = 0x10,
        }

        /// <summary>
        /// Bound as recorderUI's DataContext in the constructor, so UI bindings observe every
        /// change made to this instance.
        /// </summary>
        private ValreRiaAppStates thisDNAppStates = new ValreRiaAppStates();

        public ValreRiaAppWindow()
        {
            InitializeComponent();
            recorderUI.DataContext = thisDNAppStates;
            thisFilename = "";
            // With Tag still null, SetPrioImage first sets "start", which falls to the default
            // case and becomes "", so the priority starts empty.
            SetPrioImage();
        }

        /// <summary>
        /// Only SetNewPosition is forwarded, with e._value as the PositionTimeSet payload; other
        /// button types are ignored. This only runs after Window_Loaded subscribes it.
        /// </summary>
        private void positionView_ButtonPressedEvent(object sender, PositionView.ButtonPressedEventArgs e)
        {
            PositionView.ButtonType thisButton = e._buttonpressed;
            switch (thisButton)
            {
                case PositionView.ButtonType.SetNewPosition:
                    OnProcessingKey (ProcessingValreRiaAppKey.PositionTimeSet , e._value);
                    break;
            }
        }

        internal double SoundLength
        {
            get { return positionView.SoundLength; }
            set
            {
                // positionView.SoundLength is compared before it is updated at the assignment
                // below; moving that assignment up would stop the first nonzero length from being
                // detected. Going from 0 to a positive length stamps the current time into
                // dateRow.Tag and its text, and going from 0 to 0 sets the fixed text. Any other
                // change leaves the date row untouched.
                if (positionView.SoundLength == 0 && value > 0)
                {
                    // The month name comes from the current culture, because ToString is given no
                    // culture.
                    string ReferenceDate = DateTime.Now.ToString("dd. MMMM HH:mm");

                    dateRow.Tag = DateTime.Now;
                    dateRow.Text = ReferenceDate;
                }
                else if (positionView.SoundLength == 0 && value == 0)
                {
                    dateRow.Text = "Heute";
                }

                positionView.SoundLength = value;
                // The (int) cast truncates fractions: 125.9 gives 125 s, shown as "02:05".
                TimeSpan t = new TimeSpan(0, 0, (int)positionView.SoundLength);
                // From 3600 s the hours are shown too, e.g. 3725 s gives "01:02:05".
                if (positionView.SoundLength >= 3600)
                    timeRow.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
                else
                    timeRow.Text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
            }
        }

        /// <summary>
        /// This and the next two properties pass straight through to positionView with no
        /// conversion or checks.
        /// </summary>
        internal double  SoundPosition 
        {
            get { return positionView.SoundPosition; }
            set { positionView.SoundPosition = value; }
        }

        internal string  FormattedSoundPosition
        {
            get { return positionView.FormattedSoundPosition; }
            set { positionView.FormattedSoundPosition = value; }
        }

        internal int PerPositionValue
        {
            get { return positionView.PerPositionValue; }
            set { positionView.PerPositionValue = value; }
        }

        /// <summary>
        /// Handlers return an object; with several subscribers the multicast call yields only the
        /// last handler's result.
        /// </summary>
        public event ProcessingValreRiaAppKeyDel ProcessingKey;
        public delegate object ProcessingValreRiaAppKeyDel(ProcessingValreRiaAppKey processKey, object keyValue);

        /// <summary>
        /// OnProcessingKey sends the Button* keys and PositionTimeSet to the host. SetSpecificTask
        /// receives the Is* and Set* keys.
        /// </summary>
        public enum ProcessingValreRiaAppKey
        {
            ButtonPlay,
            ButtonStop,
            ButtonRecord,
            ButtonRewind_On ,
            ButtonRewind_Off,
            ButtonForward_On,
            ButtonForward_Off,
            ButtonEOL,
            ButtonInsert,
            ButtonDelete,
            ButtonOpenWorkflow,
            ButtonOpenOptions,
            PositionTimeSet,
            IsRecording,
            IsPlaying,
            IsRewinding,
            IsFastForward,
            IsEOL,
            IsStopped,
            IsPaused,
            SetUserImage,
            SetRefreshUserData,
            SetFilename,
        }

        protected object OnProcessingKey(ProcessingValreRiaAppKey processKey, object keyValue)
        {
            // Without this check, raising the event with no subscriber would throw; in that case
            // the method returns null instead.
            if (ProcessingKey != null)
            {
                return ProcessingKey(processKey, keyValue);
            }
            return null;
        }


        private void ButtonRecPlay_Click(object sender, RoutedEventArgs e)
        {
            // The cast throws InvalidCastException if a non-Button raises this handler. Names not
            // listed below do nothing.
            Button button = (Button)sender;
            String thisButtonName = button.Name;
            switch (thisButtonName)
            {
                case "playButton"       :   OnProcessingKey(ProcessingValreRiaAppKey.ButtonPlay, ""); break;
                case "stopButton"       :   OnProcessingKey(ProcessingValreRiaAppKey.ButtonStop, ""); break;
                case "recordButton"     :   OnProcessingKey(ProcessingValreRiaAppKey.ButtonRecord, ""); break;
                // The null guards make the ToString and Trim calls below safe.
                case "eolButton"        :   if (prioButton.Tag == null)
                                                prioButton.Tag = "";
                                            if (textAkte.Text == null)
                                                textAkte.Text = "";
                                            if (textBemerkung.Text == null)
                                                textBemerkung.Text = "";
                                             // The payload is Tag, trimmed file text and trimmed
                                             // notes, each joined by a NUL character. For example,
                                             // Tag "hoch", file " 12 " and empty notes give
                                             // "hoch", NUL, "12", NUL, "".
                                             OnProcessingKey(ProcessingValreRiaAppKey.ButtonEOL, prioButton.Tag.ToString() + '\0' + textAkte.Text.Trim() + '\0' + textBemerkung.Text.Trim()); break;
                case "insertButton"     :   OnProcessingKey(ProcessingValreRiaAppKey.ButtonInsert, ""); break;
                case "deleteButton"     :   OnProcessingKey(ProcessingValreRiaAppKey.ButtonDelete, ""); break;
                case "openWorkflowButton":  OnProcessingKey(ProcessingValreRiaAppKey.ButtonOpenWorkflow, ""); break;

            }

        }

        /// <summary>
        /// thisValue is taken by ref but is not reassigned anywhere in this method.
        /// </summary>
        public void SetSpecificTask(ProcessingValreRiaAppKey thisKey, ref object thisValue)
        {
            switch (thisKey)
            {
                case ProcessingValreRiaAppKey.SetFilename:
                    if (thisValue == null)
                        thisFilename = "";
                    else
                        thisFilename = thisValue.ToString();
                    if ( thisFilename != null)
                    {
                        // The match ignores case and needs a nonzero SoundLength, so the host must
                        // set SoundLength before sending SetFilename for the edit fields to be
                        // enabled.
                        if (thisFilename.ToLower().IndexOf("dn2000.wav") > -1 && SoundLength > 0)
                        {
                            textBemerkung.IsEnabled = true;
                            textAkte.IsEnabled = true;
                            prioButton.IsEnabled = true;
                            deleteButton.IsEnabled = true;
                            eolButton.IsEnabled = true;
                        }
                        else
                        {
                            // Default info is used unless the name contains the "@@7$" marker, in
                            // which case FilterDictationInfos extracts it from the filename.
                            GridViewHelper.DictationInfos thisDictationInfo = new GridViewHelper.DictationInfos();
                            if (thisFilename.IndexOf("@@7$") > -1)
                            {
                                thisDictationInfo = GridViewHelper.FilterDictationInfos(thisFilename);
                            }

                            textBemerkung.Text = thisDictationInfo.Notes;
                            textAkte.Text = thisDictationInfo.File;

                            prioButton.Tag = thisDictationInfo.Priority;

                            // Labels are made visible only for non-empty text; this branch never
                            // hides them.
                            if (textAkte.Text != "")
                                nameAkte.Visibility = Visibility.Visible;

                            if (textBemerkung.Text != "")
                                nameBemerkung.Visibility = Visibility.Visible;

                            textBemerkung.IsEnabled = false;
                            textAkte.IsEnabled = false;
                            prioButton.IsEnabled = false;
                            deleteButton.IsEnabled = false;
                            // Other files stay read-only, and their end-of-line button is enabled
                            // only when there is sound.
                            if (SoundLength == 0)
                                eolButton.IsEnabled = false;
                            else
                                eolButton.IsEnabled = true;
                        }
                    }
                    else
                    {
                        textBemerkung.IsEnabled = false;
                        textAkte.IsEnabled = false;
                        prioButton.IsEnabled = false;
                        deleteButton.IsEnabled = false;
                        eolButton.IsEnabled = false;
                    }
                    break;
                // Clears the fields and disables delete and end-of-line. Tag "" means the next
                // priority click selects "hoch". Label visibility and text-box enabled state are
                // left as they are.
                case ProcessingValreRiaAppKey.SetRefreshUserData:
                    textAkte.Text = "";
                    textBemerkung.Text = "";
                    thisFilename = "";
                    prioButton.Tag = "";
                    deleteButton.IsEnabled = false;
                    eolButton.IsEnabled = false;
                    break;
                case ProcessingValreRiaAppKey.SetUserImage:
                    // The && keeps ToString from running when the listing is null, but a null
                    // thisValue still throws once the listing exists.
                    if (UserImageListing.userImageListing != null && thisValue.ToString() != "")
                    {
                        if (UserImageListing.userImageListing.Count > 0)
                        {
                            string findUserPath = thisValue.ToString();
                            // One trailing backslash is removed before the case-insensitive path
                            // match, so "D:\Dict\" matches an entry "D:\Dict".
                            if (findUserPath.EndsWith("\\"))
                                findUserPath = findUserPath.Substring(0, findUserPath.Length - 1);

                            var matchingUsers = from s in UserImageListing.userImageListing
                                      where s.UserImagePath.ToLower() == findUserPath.ToLower()
                                      select s;

                            // matchingUsers is a deferred query, so ToList and every First()
                            // re-run it over the listing. The first match wins.
                            if (matchingUsers.ToList().Count > 0)
                            {
                                // A non-empty UserName shows the name, image and encryption flag.
                                // Otherwise the last segment of FolderPath becomes the name and
                                // the image is hidden.
                                if (matchingUsers.First().UserName != "")
                                {
                                    userName.Text = matchingUsers.First().UserName;

                                    thisDNAppStates.UserImage = matchingUsers.First().UserImage;
                                    thisDNAppStates.IsEncrypted = matchingUsers.First().IsEncrypted;

                                    thisDNAppStates.UserImageVisible = true;
                                }
                                else
                                {
                                    string folderPath = matchingUsers.First().FolderPath;
                                    // A FolderPath with no backslash leaves userName and the image
                                    // state unchanged.
                                    if (folderPath.IndexOf("\\") > -1)
                                    {
                                        if (folderPath.EndsWith("\\"))
                                            folderPath = folderPath.Substring(0, folderPath.Length - 1);
                                        // The second check is needed because stripping can remove
                                        // the only backslash: "X\" becomes "X" and is kept whole.
                                        // "D:\Dict\Team\" becomes "Team".
                                        if (folderPath.IndexOf("\\") > -1)
                                            folderPath = folderPath.Substring(folderPath.LastIndexOf("\\") + 1);
                                        userName.Text = folderPath;
                                        thisDNAppStates.UserImageVisible = false;
                                        thisDNAppStates.IsEncrypted = matchingUsers.First().IsEncrypted;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case ProcessingValreRiaAppKey.IsRecording:
                    // Recording stores "4", the one state for which MediaStateToBoolConverter
                    // returns false.
                    thisDNAppStates.MediaState = ((int)MediaStates.IsRecording).ToString();
                    break;
                case ProcessingValreRiaAppKey.IsPaused:
                    thisDNAppStates.MediaState = ((int)MediaStates.IsPaused).ToString();
                    break;
                 case ProcessingValreRiaAppKey.IsPlaying: 
                    thisDNAppStates.MediaState = ((int)MediaStates.IsPlaying).ToString();
                    break;
                case ProcessingValreRiaAppKey.IsRewinding:
                    thisDNAppStates.MediaState = ((int)MediaStates.IsRewinding).ToString();
                    break;
                case ProcessingValreRiaAppKey.IsFastForward:
                    thisDNAppStates.MediaState = ((int)MediaStates.IsFastForward).ToString();
                    break;
                case ProcessingValreRiaAppKey.IsStopped:
                    thisDNAppStates.MediaState = ((int)MediaStates.IsStopped).ToString();
                    break;
                // ButtonPlay and IsEOL are accepted but change nothing here, apart from the
                // refresh of Values below.
                case ProcessingValreRiaAppKey.ButtonPlay:
                    break;
                    case ProcessingValreRiaAppKey.IsEOL:
                    break;
            }
            // Runs for every key, mirroring the current MediaState string even when the case left
            // it unchanged.
            Values.Text = thisDNAppStates.MediaState;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // positionView events raised before the window loads reach no handler.
            positionView.ButtonPressedEvent +=  new PositionView.ButtonPressedEventHandler(positionView_ButtonPressedEvent);
        }

        /// <summary>
        /// Rewind and forward each send an _On key on press and an _Off key on release, so the host
        /// sees when the button is held.
        /// </summary>
        private void backButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnProcessingKey(ProcessingValreRiaAppKey.ButtonRewind_On, "");
        }

        private void backButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnProcessingKey(ProcessingValreRiaAppKey.ButtonRewind_Off, "");
        }

        private void forwardButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnProcessingKey(ProcessingValreRiaAppKey.ButtonForward_On, "");
        }

        private void forwardButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnProcessingKey(ProcessingValreRiaAppKey.ButtonForward_Off, "");
        }

        private void imageOptions_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnProcessingKey(ProcessingValreRiaAppKey.ButtonOpenOptions, "");
        }

        /// <summary>
        /// Each click advances the priority one step.
        /// </summary>
        private void imagePrio_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetPrioImage();
        }

        /// <summary>
        /// The cycle is "" → "hoch" → "frist" → "msg" → "". Null passes through "start", and any
        /// unknown Tag falls to the default, so both give "".
        /// </summary>
        private void SetPrioImage()
        {
            if (prioButton.Tag == null)
                prioButton.Tag = "start";

            switch (prioButton.Tag.ToString())
            {
                case "":
                    prioButton.Tag = "hoch";
                  break;
                case "hoch":
                    prioButton.Tag = "frist";
                  break;

                case "frist":
                    prioButton.Tag = "msg";
                  break;

                case "msg":
                    prioButton.Tag = "";
                  break;
                default:
                    prioButton.Tag=  "";
                  break;
            }
        }

        private void textAkte_GotFocus(object sender, RoutedEventArgs e)
        {
            nameAkte.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The label stays visible while focused and afterwards only if text was entered.
        /// </summary>
        private void textAkte_LostFocus(object sender, RoutedEventArgs e)
        {
            if (textAkte.Text == "")
                nameAkte.Visibility = Visibility.Hidden;
        }

        private void textBemerkung_GotFocus(object sender, RoutedEventArgs e)
        {
            nameBemerkung.Visibility = Visibility.Visible;
        }

        private void textBemerkung_LostFocus(object sender, RoutedEventArgs e)
        {
            if (textBemerkung.Text == "")
                nameBemerkung.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Hides each label whose box became empty, even while that box has focus.
        /// </summary>
        private void text_TextChanged(object sender, TextChangedEventArgs e)
        {
                if (textBemerkung.Text == "")
                    nameBemerkung.Visibility = Visibility.Hidden;

                if (textAkte.Text == "")
                    nameAkte.Visibility = Visibility.Hidden;
         }

        /// <summary>
        /// Enter jumps to the notes box and selects its contents. e.Handled is not set, so the key
        /// keeps routing.
        /// </summary>
        private void textAkte_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter :
                    textBemerkung.Focus();
                    textBemerkung.SelectAll();
                    break;
            }
        }

        /// <summary>
        /// Enter jumps back to the file box, making the two boxes a two-field loop.
        /// </summary>
        private void textBemerkung_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    textAkte.Focus();
                    textAkte.SelectAll();
                    break;
            }
        }
    }
}

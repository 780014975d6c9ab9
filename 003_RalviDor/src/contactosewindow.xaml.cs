/*
 * Shows a contact's name and email address, takes a positive user number, and runs two background
 * checks: a subscription check and then a speech-profile check. Each check's status lives only in
 * which of four indicator elements is visible, and the two status properties read and write that
 * visibility. The subscription check runs on a new thread, updates OSEAuthors, and returns to the
 * UI thread through the Dispatcher. A pass starts the speech-profile check, and a failure shows a
 * message dialog. Window_Closed sets isClosed, which the subscription callback checks, and aborts
 * any running speech-profile thread.
 */
using RalviDor.Localization;
using System.Linq;
using System.Windows.Input;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Threading;

namespace RalviDor
{
    /// <summary>
    /// Interaction logic for ContactOSEWindow.xaml
    /// </summary>
    public partial class ContactOSEWindow : Window
    {
        /// <summary>
        /// Both storyboards are looked up by key in the private constructor. Begin is called with
        /// isControllable true so that the later Stop(this) can halt the same run.
        /// </summary>
        Storyboard subscriptionCheckingAnimation, speechProfileCheckingAnimation;

        public string ContactName { get; set; }
        public string EmailAddress { get; set; }
        /// <summary>
        /// A value of zero or less means no number. On close it is set again from the text box, so
        /// the caller reads what was typed.
        /// </summary>
        public int FenbetecUserNumber { get; set; }

        private enum CheckableStatus { Unknown, Present, Missing, Checking };
        /// <summary>
        /// The getter derives the status from the UI: a visible checking image wins, then the
        /// unknown text, then the present image, and anything else counts as Missing.
        /// </summary>
        private CheckableStatus subscribed
        {
            get
            {
                return imgSubscriptionChecking.Visibility != Visibility.Visible ? (tblSubscriptionUnknown.Visibility == Visibility.Visible ? CheckableStatus.Unknown : (imgSubscriptionPresent.Visibility == Visibility.Visible ? CheckableStatus.Present : CheckableStatus.Missing)) : CheckableStatus.Checking;
            }
            set
            {
                // Comparing with the derived value first means setting the current status again
                // does not restart or stop the animation.
                if (value != subscribed)
                {
                    imgSubscriptionPresent.Visibility = value == CheckableStatus.Present ? Visibility.Visible : Visibility.Hidden;
                    tblSubscriptionUnknown.Visibility = value == CheckableStatus.Unknown ? Visibility.Visible : Visibility.Hidden;
                    tblSubscriptionMissing.Visibility = value == CheckableStatus.Missing ? Visibility.Visible : Visibility.Hidden;
                    imgSubscriptionChecking.Visibility = value == CheckableStatus.Checking ? Visibility.Visible : Visibility.Hidden;
                    // A Missing or Unknown subscription forces the speech status to the same
                    // value. Through that setter's else branch, this also aborts any speech check
                    // that is running.
                    if (value == CheckableStatus.Missing || value == CheckableStatus.Unknown)
                        speechProfilePresent = value;
                    if (value == CheckableStatus.Checking)
                        subscriptionCheckingAnimation.Begin(this, true);
                    else subscriptionCheckingAnimation.Stop(this);
                }
            }
        }
        private CheckableStatus speechProfilePresent
        {
            get
            {
                return imgSpeechProfileChecking.Visibility != Visibility.Visible ? (tblSpeechProfileUnknown.Visibility == Visibility.Visible ? CheckableStatus.Unknown : (imgSpeechProfilePresent.Visibility == Visibility.Visible ? CheckableStatus.Present : CheckableStatus.Missing)) : CheckableStatus.Checking;
            }
            set
            {
                if (value != speechProfilePresent)
                {
                    imgSpeechProfilePresent.Visibility = value == CheckableStatus.Present ? Visibility.Visible : Visibility.Hidden;
                    tblSpeechProfileUnknown.Visibility = value == CheckableStatus.Unknown ? Visibility.Visible : Visibility.Hidden;
                    tblSpeechProfileMissing.Visibility = value == CheckableStatus.Missing ? Visibility.Visible : Visibility.Hidden;
                    imgSpeechProfileChecking.Visibility = value == CheckableStatus.Checking ? Visibility.Visible : Visibility.Hidden;
                    // Any status other than Checking ends a running speech check and clears the
                    // thread reference, so CheckSpeechProfile can start a new one.
                    if (value == CheckableStatus.Checking)
                        speechProfileCheckingAnimation.Begin(this, true);
                    else
                    {
                        if (speechProfileCheckThread != null)
                            speechProfileCheckThread.Abort();
                        speechProfileCheckThread = null;
                        speechProfileCheckingAnimation.Stop(this);
                    }
                }
            }
        }

        /// <summary>
        /// The public constructor chains here, so the storyboards exist before any status setter
        /// can run.
        /// </summary>
        private ContactOSEWindow()
        {
            InitializeComponent();
            subscriptionCheckingAnimation = this.TryFindResource("SubscriptionCheckingAnimation") as Storyboard;
            speechProfileCheckingAnimation = this.TryFindResource("SpeechProfileCheckingAnimation") as Storyboard;
        }

        bool isPlayer;
        string mailAppExePath;
        public ContactOSEWindow(bool isPlayer, string mailAppExePath)
            : this()
        {
            this.isPlayer = isPlayer;
            this.mailAppExePath = mailAppExePath;
        }

        /// <summary>
        /// Returns the number only if it is positive, and -1 otherwise: "42" gives 42, while "0",
        /// "-5", "abc" and "" all give -1. Null text means the text box is read.
        /// </summary>
        private int ParseFenbetecUserNumber(string text = null)
        {
            if (text == null)
                text = txtFenbetecUserNumber.Text;
            int newNumber;
            if (int.TryParse(text, out newNumber))
            {
                if (newNumber <= 0)
                    return -1;
                else
                    return newNumber;
            }
            else return -1;
        }

        private void UpdateOseInfos()
        {
            // With no usable number, the subscription becomes Unknown, and the setter makes the
            // speech status Unknown too.
            if (FenbetecUserNumber <= 0)
                subscribed = CheckableStatus.Unknown;
            else
            {
                // This local shadows the property, so the next line needs "this." to reach it.
                bool subscribed = OSEAuthors.DNOSEVerifiedRecently(FenbetecUserNumber);
                // When not verified, the status shows Unknown rather than Missing. Only a failed
                // live check sets Missing.
                this.subscribed = subscribed ? CheckableStatus.Present : CheckableStatus.Unknown;
                if (subscribed)
                {
                    // The speech status is refreshed from stored data only while no speech check
                    // is running, so a pending result is not overwritten.
                    if (speechProfileCheckThread == null)
                        speechProfilePresent = OSEAuthors.HasSpeechProfile(ContactName, EmailAddress) ? CheckableStatus.Present : CheckableStatus.Unknown;
                }
                OSEAuthors.ClearCache();
            }
        }

        private void CheckDNOSESubscription()
        {
            // The button stays disabled until the callback re-enables it, so two subscription
            // checks cannot overlap.
            subscribed = CheckableStatus.Checking;
            btnCheck.IsEnabled = false;
            (new Thread(() =>
            {
                var check = new OSETasks.OSESubscriptionCheck() { AuthorName = ContactName, EmailAddress = EmailAddress, FenbetecUserNumber = FenbetecUserNumber };
                check.Execute();
                OSEAuthors.UpdateAuthors(check);
                // The result is applied on the UI thread because the indicator controls may only
                // be touched there.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The check may finish after the window has closed. In that case nothing is
                    // updated and no dialog is shown.
                    if (isClosed)
                        return;
                    // UpdateOseInfos runs first, and a failed check then overrides its result with
                    // Missing.
                    UpdateOseInfos();
                    btnCheck.IsEnabled = true;
                    if (check.Passed)
                        CheckSpeechProfile();
                    else
                    {
                        subscribed = CheckableStatus.Missing;
                        // The dialog is modal and owned by this window, so it stays in front of
                        // the window.
                        var window = new MessageWindow() { Owner = this, Title = Localization.OSE.OSETitle_variant, ShowDontShowAgain = false };
                        window.Append(Localization.OSE.ContactNotSubscribedMessage_part1, MessageWindow.TextFontStyle.Normal);
                        window.AppendWebLink(Localization.OSE.ContactNotSubscribedMessagePartnerLinkText, Localization.OSE.ContactNotSubscribedMessagePartnerLinkURL);
                        window.Append(Localization.OSE.ContactNotSubscribedMessage_part2, MessageWindow.TextFontStyle.Normal);
                        window.AppendWebLink(Localization.OSE.ContactNotSubscribedMessageStoreLinkText, Localization.OSE.ContactNotSubscribedMessageStoreLinkURL);
                        window.ShowDialog();
                    }
                }));
            })).Start();
        }

        /// <summary>
        /// Non-null exactly while a speech-profile check is running. It serves as the guard against
        /// starting a second one.
        /// </summary>
        Thread speechProfileCheckThread = null;
        bool isClosed = false;
        private void CheckSpeechProfile()
        {
            // Does nothing if a check is already running.
            if (speechProfileCheckThread == null)
            {
                speechProfilePresent = CheckableStatus.Checking;
                speechProfileCheckThread = new Thread(() =>
                {
                    var result = OseEmailCommunication.PerformSpeechProfileCheck(ContactName, EmailAddress, isPlayer, mailAppExePath);
                    // A null result leaves the stored data untouched and later shows Unknown.
                    // Otherwise Item1 decides between Present and Missing.
                    if (result != null)
                        OSE.UpdateHasSpeechProfile(ContactName, EmailAddress, result.Item1, result.Item2);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The result is applied only while the subscription is Present or
                        // Checking. For Missing or Unknown, the subscription setter has already
                        // fixed the speech status.
                        if (!new CheckableStatus[] { CheckableStatus.Missing, CheckableStatus.Unknown }.Contains(subscribed))
                            speechProfilePresent = result == null ? CheckableStatus.Unknown : result.Item1 ? CheckableStatus.Present : CheckableStatus.Missing;
                        speechProfileCheckThread = null;
                    }));
                });
                speechProfileCheckThread.Start();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tblName.Text = ContactName;
            tblEmailAddress.Text = EmailAddress;
            // A number of zero or less is shown as an empty box, not as "0" or "-1".
            txtFenbetecUserNumber.Text = FenbetecUserNumber <= 0 ? "" : FenbetecUserNumber.ToString();
            // The cache is cleared before UpdateOseInfos so the first display reads fresh data.
            OSEAuthors.ClearCache();
            UpdateOseInfos();
            txtFenbetecUserNumber.Focus();     // Entry Focus
            txtFenbetecUserNumber.SelectAll(); // Markieren der Text 
        }

        private void txtFenbetecUserNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the check button instead of reaching the text box. The focus
            // change fires LostFocus, which parses the number.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                e.Handled = true;
                btnCheck.Focus();
            }
        }

        private void txtFenbetecUserNumber_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The matching key-up is swallowed too, so the released Enter key does not reach the
            // newly focused button.
            if (e.Key == Key.Return || e.Key == Key.Return)
                e.Handled = true;
        }

        private void txtFenbetecUserNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            // Parsing on lost focus keeps FenbetecUserNumber in step before the check button reads it.
            FenbetecUserNumber = ParseFenbetecUserNumber();
        }

        private void btnCheck_Click(object sender, RoutedEventArgs e)
        {
            // If the text box still has focus, taking it here runs the LostFocus parse before
            // CheckDNOSESubscription reads FenbetecUserNumber.
            btnCheck.Focus();
            CheckDNOSESubscription();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Parsed once more so the caller gets the final text even if the text box never lost
            // focus.
            FenbetecUserNumber = ParseFenbetecUserNumber();
            // Set before the abort so any subscription callback still queued returns without
            // touching the closed window.
            isClosed = true;
            if (speechProfileCheckThread != null)
                speechProfileCheckThread.Abort();
        }
    }
}

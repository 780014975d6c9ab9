namespace DictaRouterInterface.SharedClasses
{
    /// <summary>
    /// The mail account test as the e-mail window calls it: 003's ImapSmtpTest (SMTP first, then IMAP), with the
    /// window's constructor and its coarse progress steps.
    /// </summary>
    public class ImapSmtpTest : RalviDor.ImapSmtpTest
    {
        /// <summary>
        /// Where a test stopped: ImapTrial when SMTP failed, None when SMTP passed and IMAP failed,
        /// ImapSmtpConnectionSuccess when the test mail went out and came back.
        /// </summary>
        public enum TestProgress { None, ImapTrial, ImapConnectionSuccess, ImapSmtpConnectionSuccess }

        public ImapSmtpTest(string emailAddress, string password, string imapServer, int imapPort, string imapName, string smtpServer, int smtpPort, string smtpName)
            : base(emailAddress, password, imapServer, imapPort, imapName, smtpServer, smtpPort, smtpName, null)
        {
        }

        public new TestProgress Progress
        {
            get
            {
                // The >= comparisons rely on the base progress values rising with each stage, with
                // AccountTestSuccessful above SMTPTestSuccessful. The highest stage is checked
                // first.
                if (base.Progress >= RalviDor.ImapSmtpTestProgress.AccountTestSuccessful)
                    return TestProgress.ImapSmtpConnectionSuccess;
                return base.Progress >= RalviDor.ImapSmtpTestProgress.SMTPTestSuccessful ? TestProgress.None : TestProgress.ImapTrial;
            }
        }
    }
}

/*
 * Progress steps of a mail account test, numbered 0 to 22 in declaration order. The SMTP steps run
 * from 2 to 8 and the IMAP steps from 9 to 21.
 */
namespace RalviDor
{
    public enum ImapSmtpTestProgress
    {
        None,
        PreparingTestMail,

        SMTP_Connecting,
        SMTP_Securing,
        SMTP_Authenticating,
        SMTP_SendingTestMail,
        SMTPTestSuccessful,
        SMTP_Closing,
        SMTPTestCompleted,

        IMAP_Connecting,
        IMAP_Securing,
        IMAP_Authenticating,
        IMAP_RetrievingFolders,
        IMAP_DeletingOldTestMails,
        IMAP_WaitingForTestMail,
        IMAP_TimedOutWaitingForTestMail,
        IMAP_RetrievingTestMail,
        IMAP_DeletingTestMail,
        /// <summary>
        /// AccountTestSuccessful is 18, one before IMAPTestSuccessful at 19. Inserting any member
        /// renumbers every later one.
        /// </summary>
        AccountTestSuccessful,
        IMAPTestSuccessful,
        IMAP_Closing,
        IMAPTestCompleted,

        AccountTestCompleted,
    }
}

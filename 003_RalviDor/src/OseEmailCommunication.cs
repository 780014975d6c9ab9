/*
 * Asks an external mail program whether an author has a speech profile and waits for the answer.
 * It writes a command file that makes the program send a request mail with an empty placeholder
 * attachment. It then keeps calling the program to fetch replies until it gets a result. The
 * result comes either from an OSEAuthors.HasSpeechProfileSet event or from a ".fin" reply file in
 * the local mail folder. A null return means the check could not be made or finished, and any
 * exception also gives null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

namespace RalviDor
{
  internal static class OseEmailCommunication
  {
    internal static Tuple<bool, DateTime> PerformSpeechProfileCheck(string authorName, string emailAddress, bool isPlayer, string mailAppExePath)
    {
      // A missing author or address gives a firm "no profile" answer stamped with the current
      // time. Every other early exit returns null instead.
      if (authorName == null
          || emailAddress == null)
        return Tuple.Create(false, DateTime.Now);
      if (!File.Exists(mailAppExePath))
        return null;

      try
      {
        // Each setting below is required, and a missing one returns null. In Exchange mode the
        // SMTP and POP hosts may be empty.
        string emailFromAddress = ValreRiaIni.DeSyncYourEMailAdress;
        if (String.IsNullOrEmpty(emailFromAddress)
            || !emailFromAddress.Contains("@"))
          return null; // must be set

        string emailFromPassword = ValreRiaIni.DeSyncYourAccountPassword;
        if (String.IsNullOrEmpty(emailFromPassword))
          return null; // must be set

        string authorShortcut = ValreRiaIni.TypistShortcut;
        if (String.IsNullOrEmpty(authorShortcut))
          return null; // must be set

        bool exchange = ValreRiaIni.DeSyncUseExchange;
        string smtpHost = ValreRiaIni.DeSyncYourSMTPServer;
        if (!exchange
            && String.IsNullOrEmpty(smtpHost))
          return null; // must be set

        string popHost = ValreRiaIni.DeSyncYourPOPServer;
        if (!exchange
            && String.IsNullOrEmpty(popHost))
          return null; // must be set

        string localPath = Path.Combine(ValreRiaIni.LocalBasePath, "_sclipmail");
        string outFolder = Path.Combine(localPath, "out");
        DateTime sendTime = DateTime.Now;
        var shefOut = new DirectoryInfo(outFolder);
        shefOut.Create();
        string @base = sendTime.ToString(@"yyyy-MM-dd HH.mm.");
        string baseMail;
        string sendFolder;
        // The suffix starts at the current second and counts up without wrapping, so 42 goes to 43
        // and can pass 59. It stops at the first name with no folder and no ".send"/".sent"
        // marker, with or without a further extension.
        for (int inbox2Check2 = sendTime.Second;; inbox2Check2++)
        {
          baseMail = @base + inbox2Check2;
          sendFolder = Path.Combine(outFolder, baseMail);
          if (!Directory.Exists(sendFolder)
              && !shefOut.EnumerateFiles(baseMail + ".send").Any()
              && !shefOut.EnumerateFiles(baseMail + ".sent").Any()
              && !shefOut.EnumerateFiles(baseMail + ".send.*").Any()
              && !shefOut.EnumerateFiles(baseMail + ".sent.*").Any())
            break;
        }
        Directory.CreateDirectory(sendFolder);
        // The reply is later found by this same name with ".ose" and ".fin" extensions, so it must
        // match the name the reply uses.
        string fn = "Sclip_" + sendTime.ToString(@"MM\.dd-HH\.mm\h_") + authorName + "~OSE^#Profilanfrage^" + sendTime.ToString("ff.ss");
        string attachmentName = Path.Combine(sendFolder, fn + ".wav.enc");
        // A zero-length file is enough here, and the command file below lists it and its folder
        // for deletion once sending is done.
        File.Create(attachmentName).Dispose(); // dummy as sync-lib does not send emails without audio
        string shefFn = Path.Combine(outFolder, baseMail + ".send");

        var ssl = ValreRiaIni.DeSyncSSL;
        int smtpPort = ValreRiaIni.DeSyncPortSMTP;
        string smtpName = ValreRiaIni.DeSyncYourSMTPName;
        // An empty login name, or one equal to the sender address, counts as absent. Then neither
        // a LoginName line nor a loginname argument is written.
        string loginName = exchange ? ValreRiaIni.DeSyncYourAccountName : null;
        if (loginName == "" || loginName == emailFromAddress) // guard against errors
          loginName = null;
        using (var shef = new StreamWriter(shefFn))
        {
          shef.WriteLine("Send");
          shef.WriteLine("From=" + emailFromAddress);
          shef.WriteLine("Pass=" + emailFromPassword);
          shef.WriteLine("To=profiles@speechservice.example");
          shef.WriteLine("Sender=" + authorShortcut);
          shef.WriteLine("AuthorMail=" + authorName + "^" + emailAddress);
          if (exchange)
          {
            shef.WriteLine("Exchange");
            if (loginName != null)
              shef.WriteLine("LoginName=" + loginName);
            shef.WriteLine("Folder=" + localPath);
          }
          else
          {
            // The encryption value is written as a bare line holding the enum's name.
            if (ssl != SMTPEncryption.None)
              shef.WriteLine(ssl);
            shef.WriteLine("Host=" + smtpHost);
            shef.WriteLine("Port=" + smtpPort.ToString());
            if (!String.IsNullOrEmpty(smtpName))
              shef.WriteLine("SMTPName=" + smtpName);
          }
          shef.WriteLine("Subject=!DNGo!dnpc" + (isPlayer ? "p" : "r") + ":OSE");
          shef.WriteLine("Attachments=" + attachmentName);
          shef.WriteLine("LogRemovals=" + authorShortcut + "?" + ValreRiaIni.NetBasePath + "?" + ValreRiaIni.LocalBasePath);
          shef.WriteLine("DelFinally=" + attachmentName);
          shef.WriteLine("DelDirsFinally=" + sendFolder);
        }

        // This blocks until sending ends. The event handler is attached only after this point, so
        // an event raised while sending is not seen.
        System.Diagnostics.Process.Start(mailAppExePath, "SendFile=\"" + shefFn + "\"").WaitForExit();

        Tuple<bool, DateTime> resultByEvent = null;
        // Only events for the same author and address count, compared without regard to case. Of
        // those, only an event newer than the send time, or newer than the last accepted event,
        // replaces the held result.
        OSEAuthors.HasSpeechProfileSetHandler onProfileSet = (author, email, value, time) =>
        {
          if (time > (resultByEvent == null ? sendTime : resultByEvent.Item2)
              && String.Equals(author, authorName, StringComparison.OrdinalIgnoreCase)
              && String.Equals(email, emailAddress, StringComparison.OrdinalIgnoreCase))
            resultByEvent = Tuple.Create(value, time);
        };
        OSEAuthors.HasSpeechProfileSet += onProfileSet;
        try
        {
          string inboxName = fn + ".ose";
          // The fetch command asks only for the reply attachment named inboxName and marks
          // failures. It also repeats the account and server settings used for sending.
          StringBuilder args = new StringBuilder();
          args.Append(@"get onlyAttachment=""")
                .Append(inboxName)
              .Append(isPlayer ? @""" player" : @""" recorder")
              .Append(" from=" + Helper.QuoteCommandLineArgument(emailFromAddress))
              .Append(" pass=" + Helper.QuoteCommandLineArgument(emailFromPassword))
              .Append(@" folder=""" + localPath)
              .Append(@""" markfail");
          if (exchange)
          {
            args.Append(" exchange");
            if (loginName != null)
              args.Append(" loginname=" + Helper.QuoteCommandLineArgument(loginName));
          }
          else
          {
            var imapSSL = ValreRiaIni.DeSyncIMAPSSL;
            if (imapSSL != IMAPEncryption.None)
              args.Append(" IMAP").Append(imapSSL);
            if (ssl != SMTPEncryption.None)
              args.Append(" SMTP").Append(ssl);
            args.Append(" imaphost=" + Helper.QuoteCommandLineArgument(popHost))
                .Append(" imapport=" + ValreRiaIni.DeSyncPortPOP3)
                .Append(" smtphost=" + Helper.QuoteCommandLineArgument(smtpHost))
                .Append(" smtpport=" + smtpPort);
            var imapName = ValreRiaIni.DeSyncYourIMAPName;
            if (!String.IsNullOrEmpty(imapName))
              args.Append(" imapname=" + Helper.QuoteCommandLineArgument(imapName));
            if (!String.IsNullOrEmpty(smtpName))
              args.Append(" smtpname=" + Helper.QuoteCommandLineArgument(smtpName));
          }
          args.Append(" logremovals=" + Helper.QuoteCommandLineArgument(authorShortcut + "?" + ValreRiaIni.NetBasePath + "?" + ValreRiaIni.LocalBasePath));

          var inbox2Check = new DirectoryInfo(localPath);
          // This matches any file whose name contains '§' followed by the request name with
          // ".fin".
          string inboxSearch = "*§*" + Path.ChangeExtension(inboxName, "fin");
          // Each round checks for an event result, sleeps six seconds, checks again, then looks
          // for a reply file. If none is usable, it runs a fetch and repeats. Only a return or an
          // exception ends the loop.
          for (;;)
          {
            if (resultByEvent != null)
              return resultByEvent;
            Thread.Sleep(6000);
            if (resultByEvent != null)
              return resultByEvent;
            var f = inbox2Check.EnumerateFiles(inboxSearch).FirstOrDefault();
            if (f != null)
            {
              StreamReader sr = null;
              // Opening with FileShare.None fails while another process holds the file. In that
              // case the round is skipped and another fetch runs.
              try { sr = new StreamReader(f.Open(FileMode.Open, FileAccess.Read, FileShare.None)); }
              catch { }
              if (sr != null)
              {
                using (sr)
                {
                  bool success;
                  // The status is taken from the first line starting with "92=" in the matching
                  // ".ose" file. "92=6" means success, "92=9" means failure, and any other value
                  // returns null.
                  var line = File.ReadLines(Path.ChangeExtension(f.FullName, "ose")).FirstOrDefault(l => l.StartsWith("92="));
                  if (line.StartsWith("92=6"))
                    success = true;
                  else if (line.StartsWith("92=9"))
                    success = false;
                  else
                    return null;

                  var displayTime = DateTime.Now;
                  try
                  {
                    // Five reads leave the fifth line of the ".fin" file, which is parsed as a
                    // local time in the current culture. If reading or parsing fails, the current
                    // time is kept.
                    for (int i = 0; i <= 4; i++)
                      line = sr.ReadLine();
                    displayTime = DateTime.Parse(line, DateTimeFormatInfo.CurrentInfo, DateTimeStyles.AssumeLocal);
                  }
                  catch { }

                  return Tuple.Create(success, displayTime);
                }
              }
            }
            if (resultByEvent != null)
              return resultByEvent;
            System.Diagnostics.Process.Start(mailAppExePath, args.ToString()).WaitForExit();
          }
        }
        finally
        {
          // Unsubscribing here removes the handler on every exit path, including returns from
          // inside the loop.
          OSEAuthors.HasSpeechProfileSet -= onProfileSet;
        }
      }
      catch { return null; }
    }
  }
}

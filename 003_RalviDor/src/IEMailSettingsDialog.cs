/*
 * COM-facing mail account dialog. Callers set the address and password and either an Exchange name
 * or the IMAP and SMTP server, port, login and encryption values, then call LaunchModal with an
 * owner window handle. Result and TestSuccessful are read-only, so their outcome is read
 * afterward.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DNSTools;
using HtmlAgilityPack;
using ValreRia.BgndTranscription;
using Forms = System.Windows.Forms;
using System.Xml.Serialization;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IEMailSettingsDialog
    {
        string EMailAddress { get; set; }
        string Password { get; set; }
        Boolean UseExchange { get; set; }
        string ExchangeName { get; set; }
        string IMAPServer { get; set; }
        int IMAPPort { get; set; }
        string IMAPName { get; set; }
        string IMAPEncryption { get; set; }
        string SMTPServer { get; set; }
        int SMTPPort { get; set; }
        string SMTPName { get; set; }
        string SMTPEncryption { get; set; }
        bool ShowKnownProviderData { get; set; }
        bool Result { get; }
        bool TestSuccessful { get; }
        bool LaunchModal(int ownerHwnd);
    }
}

using ValreRia;
using System.Windows;
using Telerik.Windows.Controls.OnOffPickers;
using Telerik.Windows.Data;
using DNSTools;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Resources;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Automation;
using Smith.WPF.HtmlEditor;
using ValreRia.BgndTranscription;
using System.Windows.Forms;
using System.Xml.Serialization;
using ValreRia.Contact;
using Xceed.Wpf.Toolkit;
using DnsUtils;

namespace RalviDor
{
    /// <summary>
    /// Position defines the value, so changes affect any stored or COM-passed numbers. The spelling
    /// of the first member is part of the contract and must stay as is.
    /// </summary>
    public enum FileAttachmentType
    {
        FinisihedDocumentLink,
        FileLink,
        Attachment,
        PhotoAttachment
    }
}

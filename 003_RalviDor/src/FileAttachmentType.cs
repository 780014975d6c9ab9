/*
 * Kinds of file attachment: a link to a finished document, a link to any file, an embedded
 * attachment, or a photo attachment, numbered from zero in that order.
 */
using ValreRia;
using System.Windows;
using DNSTools;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Resources;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Automation;
using ValreRia.BgndTranscription;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace RalviDor
{
    public enum FileAttachmentType
    {
        FinisihedDocumentLink,
        FileLink,
        Attachment,
        PhotoAttachment
    }
}

/*
 * Plain data holders for an e-mail: subject, note text, recipient and a list of attachments that
 * each pair a file name with an attachment name, plus a class pairing an address list string with
 * file names.
 */
using System.Collections.Generic;

namespace RalviDor
{
    public class EMailRedemption
    {
        public string SubjectText { get; set; }
        public string NoteText { get; set; }
        public string RecipientAdress { get; set; }
        /// <summary>
        /// Never initialised here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<EMailItemAttachments> AttachmentFiles { get; set; }
    }

    public class EMailItemAttachments
    {
        public string FileName { get; set; }
        public string AttachmentName { get; set; }
    }

    public class AttachmentFileList
    {
        public string EMailAdressList { get; set; }
        public List<string> AttachmentFiles { get; set; }
    }
}

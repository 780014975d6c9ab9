/*
 * Describes one email attachment as a file on disk, pairing an optional IAttachment with a local
 * path, display name, content id and lazily read file metadata. An instance is built either from
 * raw values or from an attachment. GetPathAndSaveIfNeeded can download a missing file through
 * MailManager.FileManager and then take on the saved copy's values via SetTo. Dispose deletes the
 * file only when it is marked temporary and the MailManager options allow it. Equality compares
 * content ids against attachments, but paths, ignoring case, against file infos and strings.
 */
using System;
using System.Net.Mime;
using System.Threading.Tasks;



namespace RalviDor.EmailClient
{
    //============================================================================================
    /// <summary>
    /// Implements a combination of <see cref="IAttachment" /> and <see cref="IFileInfo" />.
    /// </summary>
    //--------------------------------------------------------------------------------------------
    public class AttachmentInfo : IFileInfo, IDisposable, IEquatable<AttachmentInfo>, IEquatable<IAttachment>, IEquatable<IFileInfo>, IEquatable<string>
    {
        /// <summary>
        /// Null when the instance is built from raw values; CanDownload and ToString depend on
        /// whether it is set.
        /// </summary>
        public IAttachment Attachment   { get; private set; }
        public string      FilePath     { get; private set; }
        public string      FileName     { get; private set; }
        public string      DisplayName  { get { return FileName; } set { FileName = value; } }
        public string      Extension    { get; private set; }
        public string      ContentId    { get; private set; }
        /// <summary>
        /// Reading returns ContentId converted through MathD.IdToPath; setting stores the value
        /// converted back through MathD.PathToId.
        /// </summary>
        public string      ContentIdFixed { get { return MathD.IdToPath(ContentId); } private set { ContentId = MathD.PathToId(value); } }
        public bool        Temporary    { get; set; }
        /// <summary>
        /// Each of these four metadata getters reads from the file on first access and caches the
        /// result; a null result is not cached, so the next access asks again.
        /// </summary>
        public long?       Size         { get { return _size ?? (_size         = MathD.GetFileSize      (FilePath)); } }
        public DateTime?   CreationDate { get { return _creationDate ?? (_creationDate = MathD.GetFileCreationTime(FilePath)); } }
        public DateTime?   ModificationDate { get { return _modDate ?? (_modDate = MathD.GetFileWriteTime(FilePath)); } }
        public DateTime?   ReadDate     { get { return _readDate ?? (_readDate = MathD.GetFileAccessTime(FilePath)); } }
        /// <summary>
        /// Not cached, so each read checks the file system afresh.
        /// </summary>
        public bool        Exists       { get { return MathD.FileExists(FilePath); } }
        public bool        CanDownload  { get { return Attachment != null; } }

        private long?      _size        = null;
        private DateTime?  _creationDate = null;
        private DateTime?  _modDate      = null;
        private DateTime?  _readDate     = null;

        public AttachmentInfo(string cid, string name, string path, bool temporary)
        {
            FilePath = path;
            FileName = name;
            // A cid of exactly "sub" is stored as null, so Equals against an AttachmentInfo or
            // IAttachment is false for this instance.
            ContentId = cid == "sub" ? null : cid;
            Extension = MathD.GetExtension(FilePath);
            Temporary = temporary;
        }
        public AttachmentInfo(IAttachment attachment, string path, bool temporary)
        {
            Attachment  = attachment;
            FilePath    = path;
            FileName    = Attachment.DisplayName;
            ContentId   = Attachment.ContentId;
            Extension   = MathD.GetExtension(FilePath);
            // Seeding the size cache from the attachment means Size does not read the file at
            // FilePath for this instance.
            _size       = attachment.Size;
            Temporary   = temporary;
        }

        /// <summary>
        /// Returns the <see cref="FilePath" /> if the file exists. Otherwise, attempts to download the file.
        /// Returns null if the file cannot be found/downloaded.
        /// </summary>
        /// <returns>Returns the <see cref="FilePath" /> if the file exists. Otherwise, attempts to download the file. Returns null if the file cannot be found/downloaded.</returns>
        public async Task<string> GetPathAndSaveIfNeeded()
        {
            // If the file exists, return the path
            if (Exists)
                return FilePath;

            // Otherwise, attempt to download it
            else if (CanDownload)
            {
                AttachmentInfo info = await MailManager.FileManager.SaveTempAttachmentAsync(Attachment, true);
                if (info != null)
                {
                    // Takes on the saved copy's path, name, id and extension, so a later call
                    // finds the file through Exists and returns its path without downloading
                    // again.
                    SetTo(info);
                    return FilePath;
                }
            }

            // Could not find/download the file
            return null;
        }

        /// <summary>
        /// If the <see cref="AttachmentInfo" /> is temporary, destroys the associated temporary file (if enabled).
        /// </summary>
        public void Dispose()
        {
            // Non-temporary files are kept whatever the dispose mode.
            if (!Temporary || MailManager.Options.TempAttachmentDisposeMode == MailOptions.TempAttachmentMode.Never)
                return;

            if (Exists)
            {
                // Always deletes outright; OnlyIfOld deletes only when the time since the last
                // write exceeds OldThreshold, e.g. a file written two hours ago is removed under a
                // one-hour threshold. The write time is read from disk here rather than from the
                // cached ModificationDate.
                if (MailManager.Options.TempAttachmentDisposeMode == MailOptions.TempAttachmentMode.Always ||
                    (MailManager.Options.TempAttachmentDisposeMode == MailOptions.TempAttachmentMode.OnlyIfOld && (DateTime.UtcNow - MathD.GetFileWriteTime(FilePath)) > MailManager.Options.OldThreshold))
                {
                    try
                    {
                        MathD.DeleteFile(FilePath);
                    }
                    catch (Exception e)
                    {
                        // Deletion failures are logged and swallowed, so Dispose does not throw
                        // for them.
                        DebugFile.SetDebugText("EmailClient", 1024, "AttachmentInfoDispose", e.Message, false);
                    }
                }
            }
        }

        /// <summary>
        /// Sets every value to that of the specified <see cref="AttachmentInfo" />.
        /// </summary>
        /// <param name="info">The <see cref="AttachmentInfo" /> with which to fill this one.</param>
        /// <param name="temporary">If specified, forcibly overrides the "Temporary" property.</param>
        public void SetTo(AttachmentInfo info, bool? temporary = null)
        {
            // A null source leaves every value unchanged, including Temporary.
            if (info == null)
                return;

            Attachment  = info.Attachment;
            FilePath    = info.FilePath;
            FileName    = info.FileName;
            ContentId   = info.ContentId;
            Extension   = info.Extension;
            // A non-null argument lets the caller set the temporary flag instead of copying it
            // from info.
            if (temporary != null)
                Temporary = temporary.Value;
            else
                Temporary   = info.Temporary;
        }

        public override string ToString()
        {
            // An instance without an IAttachment prints as "XXX" even when it has a name and path.
            return Attachment == null ? "XXX" : string.Join(", ", FileName, ContentId);
        }




        public bool Equals(AttachmentInfo other)
        {
            // A null ContentId never matches, so two instances without content ids are unequal;
            // the comparison is case-sensitive.
            return other != null && ContentId != null && ContentId.Equals(other.ContentId, StringComparison.Ordinal);
        }
        public bool Equals(IAttachment other)
        {
            return other != null && ContentId != null && ContentId.Equals(other.ContentId, StringComparison.Ordinal);
        }
        public bool Equals(IFileInfo other)
        {
            // File-based comparisons match on path ignoring case, not on content id.
            return other != null && FilePath != null && FilePath.Equals(other.FilePath, StringComparison.OrdinalIgnoreCase);
        }
        public bool Equals(string other)
        {
            return other != null && FilePath != null && FilePath.Equals(other, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            var other = obj as AttachmentInfo;
            // Only another AttachmentInfo can match here, through the content-id comparison.
            return other != null && Equals(other);
        }

        public override int GetHashCode()
        {
            // Hashing ignores case while Equals is case-sensitive, so ids that are equal under
            // Equals always share a hash code.
            return ContentId == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(ContentId);
        }
    }
}

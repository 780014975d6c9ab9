/*
 * Static helpers used across the program: email and directory-access checks, per-user logging,
 * image conversion and QR code generation, command-line quoting, argument hashing, retrying file
 * opens, and a "##@#" trailer stored at the end of dictation files. SetFinishedDictationDocument
 * is the largest routine. It reads a .llk link list beside a finished document, copies the listed
 * files into a local cloud folder, optionally encrypts them, and moves them into the case's docs
 * folder under numbered names. The PasswordBox extensions reach WPF's internal selection API
 * through reflection members that are looked up lazily and cached in static fields.
 * WriteDictationInfoToFile, CheckIfInfoExist and DeleteDictationInfoFromFile share one trailer
 * layout and must agree on its 260-byte length and its marker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Security.AccessControl;
using RalviDor.Localization;

using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Drawing;
using System.Security.Principal;
using System.Collections;
using System.Threading;
using System.Windows;
using System.Security.Cryptography;
using System.Reflection;
using System.Globalization;
using System.Windows.Controls;
using QRCoder;
using System.Windows.Interop;


namespace RalviDor
{
    /// <summary>
    /// Holds static state that is set when the class is first used: isAutoWrite and the reflection
    /// caches below.
    /// </summary>
    public static class Helper
    {

        /// <summary>
        /// Binds the ANSI entry point GetVersionExA, so the struct below uses CharSet.Ansi and
        /// szCSDVersion marshals as a fixed 128-character single-byte buffer.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetVersionExA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool GetVersionEx(ref OSVersionInfoEx_TS osvi);

        /// <summary>
        /// Sequential layout mirrors the native extended version structure field by field;
        /// reordering or resizing any field would shift wSuiteMask and make IsTerminalServer read
        /// the wrong bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        struct OSVersionInfoEx_TS
        {
            /// <summary>
            /// Must hold Marshal.SizeOf of this struct before the call, because the size tells the
            /// API to fill the extended fields as well.
            /// </summary>
            public uint dwOSVersionInfoSize;
            public uint dwMajorVersion;
            public uint dwMinorVersion;
            public uint dwBuildNumber;
            public uint dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public UInt16 wServicePackMajor;  // Service Pack major number
            public UInt16 wServicePackMinor;  // Service Pack minor number
            public SuiteMask wSuiteMask;       // ushort - flags which product suites are present
            public byte wProductType;
            public byte wReserved;   // must be zero

            [Flags]
            public enum SuiteMask : ushort
            {
                /// <summary>
                /// Only the terminal-services bit is declared, which is the only flag
                /// IsTerminalServer tests.
                /// </summary>
                VER_SUITE_TERMINAL = 0x0010,
            }
        }

        /// <summary>
        /// Pairs a link target taken from the .llk list with whether it came from a relative entry
        /// starting with a dot, that is, a file named after the document itself.
        /// </summary>
        private struct LinksToDocumentFolder
        {
            public FileInfo File_Info;
            public bool isAttachment;
        }

        /// <summary>
        /// Read once when the class is initialised. Later changes to ValreRiaIni.AutoWrite are not
        /// seen here.
        /// </summary>
        private static bool isAutoWrite = ValreRiaIni.AutoWrite;
        /// <summary>
        /// Backing fields for the lazy reflection properties below. Each is filled on first access;
        /// a null lookup result is looked up again on the next access because the ?? test sees null
        /// again.
        /// </summary>
        private static Type _textSegmentType = null;
        /// <summary>
        /// Internal WPF type: <c>ITextPointer</c>
        /// </summary>
        private static Type _iTextPointerType = null;
        private static PropertyInfo _passwordBoxSelectionProperty = null;
        private static MethodInfo _passwordBoxSelectMethod = null;
        private static FieldInfo _textRangeTextSegmentsField = null;
        private static PropertyInfo _textSegmentStartProperty = null;
        private static PropertyInfo _textSegmentEndProperty = null;
        private static PropertyInfo _passwordTextPointerOffsetProperty = null;
        public static readonly byte[] emptyWaveData = new byte[] { 82, 73, 70, 70, 36, 1, 0, 0, 87, 65, 86, 69, 102, 109, 116, 32, 18, 0, 0, 0, 1, 0, 1, 0, 17, 43, 0, 0, 34, 86, 0, 0, 2, 0, 16, 0, 0, 0, 102, 97, 99, 116, 4, 0, 0, 0, 121, 0, 0, 0, 100, 97, 116, 97, 242, 0, 0, 0, 8, 0, 0, 0, 0, 0, 8, 0, 8, 0, 8, 0, 16, 0, 8, 0, 8, 0, 16, 0, 16, 0, 8, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 8, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 8, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 16, 0, 8, 0, 16, 0 };
        /// <summary>
        /// Order matters: ReplaceCentralNames takes the first key in this array that occurs in the
        /// text, not the first one in text order.
        /// </summary>
        private static string[] replaceNameKeys = new string[] { "#1#", "#2#", "#3#", "#4#", "#5#" };

        private static Type textSegmentType
        {
            get
            {
                // Type.GetType with an assembly-qualified name returns null when the internal type
                // cannot be found, so members derived from it fail on use and the PasswordBox
                // helpers fall back to null.
                return _textSegmentType ?? (_textSegmentType = Type.GetType("System.Windows.Documents.TextSegment, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"));
            }
        }

        private static Type iTextPointerType
        {
            get
            {
                return _iTextPointerType ?? (_iTextPointerType = Type.GetType("System.Windows.Documents.ITextPointer, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"));
            }
        }

        private static PropertyInfo passwordBoxSelectionProperty
        {
            get
            {
                // Looks up the non-public Selection property whose type is the internal
                // ITextSelection and which takes no index arguments; IsSelectionEmpty,
                // SelectionStart and SelectionLength all start from its value.
                return _passwordBoxSelectionProperty ?? (_passwordBoxSelectionProperty = typeof(PasswordBox).GetProperty("Selection", BindingFlags.Instance | BindingFlags.NonPublic, null,
                    Type.GetType("System.Windows.Documents.ITextSelection, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"), new Type[0], null));
            }
        }

        private static MethodInfo passwordBoxSelectMethod
        {
            get
            {
                // Resolves PasswordBox's own non-public Select(int, int), which the Select
                // extension below invokes.
                return _passwordBoxSelectMethod ?? (_passwordBoxSelectMethod = typeof(PasswordBox).GetMethod("Select", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic, null,
                    new Type[] { typeof(int), typeof(int) }, null));
            }
        }

        private static FieldInfo textRangTextSegmentsField
        {
            get
            {
                // Private segment list stored inside a TextRange; SelectionStart and
                // SelectionLength read it from the selection object to reach its first segment.
                return _textRangeTextSegmentsField ?? (_textRangeTextSegmentsField = typeof(System.Windows.Documents.TextRange).GetField("_textSegments", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic));
            }
        }

        private static PropertyInfo textSegmentStartProperty
        {
            get
            {
                // Passing the internal ITextPointer type as the return type picks this exact
                // property among any others with the same name.
                return _textSegmentStartProperty ?? (_textSegmentStartProperty = textSegmentType.GetProperty("Start", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic, null, iTextPointerType, new Type[0], null));
            }
        }

        private static PropertyInfo textSegmentEndProperty
        {
            get
            {
                return _textSegmentEndProperty ?? (_textSegmentEndProperty = textSegmentType.GetProperty("End", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic, null, iTextPointerType, new Type[0], null));
            }
        }

        private static PropertyInfo passwordTextPointerOffsetProperty
        {
            get
            {
                // Offset on the password text pointer is a character index into the password;
                // SelectionStart and SelectionLength turn pointers into numbers through it.
                return _passwordTextPointerOffsetProperty ?? (_passwordTextPointerOffsetProperty = Type.GetType("System.Windows.Controls.PasswordTextPointer, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35")
                    .GetProperty("Offset", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic, null, typeof(int), new Type[0], null));
            }
        }

        public static bool IsTerminalServer
        {
            get
            {
                // Returns false both when GetVersionEx fails and when the terminal suite bit is
                // absent, so a failed call looks the same as a machine without that suite.
                OSVersionInfoEx_TS osVersionInfo = new OSVersionInfoEx_TS();
                // Initialize the OSVersionInfoSize field to the size of the OSVersionInfo structure.
                osVersionInfo.dwOSVersionInfoSize = (uint)Marshal.SizeOf(typeof(OSVersionInfoEx_TS));
                return GetVersionEx(ref osVersionInfo)
                       && osVersionInfo.wSuiteMask.HasFlag(OSVersionInfoEx_TS.SuiteMask.VER_SUITE_TERMINAL)
                       ;
            }
        }

        /// <summary>
        /// Each separator is backslash-escaped so it stays literal under any culture.
        /// ConvertToXmlValue writes and ConvertToDateTime parses exactly this shape: year, dash,
        /// month, dash, day, a space, then 24-hour time with colons.
        /// </summary>
        public const string OSEDateTimeFormatString = @"yyyy\-MM\-dd\ HH\:mm\:ss";

        public static string GetEMailDomain(string eMailAddressOrDomain)
        {
            if (string.IsNullOrEmpty(eMailAddressOrDomain))
                return eMailAddressOrDomain;
            return eMailAddressOrDomain.Substring(eMailAddressOrDomain.LastIndexOf('@') + 1);
        }

        /// <summary>
        /// Inspects the directory's ACL, counting explicit and inherited rules expressed as SIDs
        /// for every identity, not only the current user. A rule counts if it carries all Write
        /// bits or ReadData. The result is true only when at least one such rule allows and none
        /// denies; any exception, such as a missing path or no right to read the ACL, gives false.
        /// </summary>
        public static bool CanReadWrite(string path)
        {
            bool hasReadAccess = false, hasWriteAccess = false;
            try
            {
                var acl = Directory.GetAccessControl(path);
                if (acl == null)
                    return false;

                var arrRule = acl.GetAccessRules(true, true, typeof(SecurityIdentifier));
                if (arrRule == null)
                    return false;

                foreach (FileSystemAccessRule rule in arrRule)
                {
                    if ((FileSystemRights.Write & rule.FileSystemRights) == FileSystemRights.Write ||
                         (FileSystemRights.ReadData & rule.FileSystemRights) == FileSystemRights.ReadData)
                    {
                        if (rule.AccessControlType.Equals(AccessControlType.Allow))
                            hasReadAccess = true;
                        else if (rule.AccessControlType.Equals(AccessControlType.Deny))
                            hasWriteAccess = true;
                    }
                }

                return hasReadAccess && !hasWriteAccess;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsValidEmail(string email)
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                    return false;
                System.Net.Mail.MailAddress mailAdress = new System.Net.Mail.MailAddress(email);
                return mailAdress.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the content of a stream to the output, then closes it.
        /// </summary>
        public static void DrainFullStream(Stream streamToDispose, Stream sink)
        {
            // A null source is ignored. A non-null source is disposed by the using block, while
            // the sink is left open for the caller.
            if (streamToDispose != null)
            {
                using (streamToDispose)
                {
                    // Rewinds seekable streams so a stream already read to its end is still copied
                    // from its first byte; non-seekable streams are copied from their current
                    // position.
                    if (streamToDispose.CanSeek)
                        streamToDispose.Position = 0;

                    streamToDispose.CopyTo(sink);
                }
            }
        }

        /// <summary>
        /// Replaces only one placeholder kind: the first key of replaceNameKeys that occurs in the
        /// text. Every occurrence of that key is replaced and other keys remain; for "#3# and #1#"
        /// only "#1#" is replaced because it comes first in the array. Text with no key is returned
        /// unchanged.
        /// </summary>
        public static string ReplaceCentralNames(string text)
        {
            const string keyBgsrNameOther = "#1#";
            const string keyBgsrNameOwn = "#2#";
            const string keyBgsrNameReferring = "#3#";
            const string keyCurrentUserName = "#4#";
            const string keyBgsrShortSignature = "#5#";

            string thisText = text;

            string key = replaceNameKeys.FirstOrDefault(s => thisText.Contains(s));

            switch (key)
            {
                case "#1#": thisText = thisText.Replace(keyBgsrNameOther, isAutoWrite ? NameReplacements.BGSRStandard4 : NameReplacements.BGSRStandard4); break;
                case "#2#": thisText = thisText.Replace(keyBgsrNameOwn, isAutoWrite ? NameReplacements.BGSRAutoWriteText1 : NameReplacements.BGSRAutoWriteText1); break;
                case "#3#": thisText = thisText.Replace(keyBgsrNameReferring, isAutoWrite ? NameReplacements.BGSRStandard4 : NameReplacements.BGSRStandard4); break;
                case "#4#": thisText = thisText.Replace(keyCurrentUserName, isAutoWrite ? NameReplacements.BGSRStandard4 : NameReplacements.BGSRStandard4); break;
                case "#5#": thisText = thisText.Replace(keyBgsrShortSignature, isAutoWrite ? NameReplacements.BGSRStandard4 : NameReplacements.BGSRStandard4); break;
            }


            return thisText;
        }

        /// <summary>
        /// Does work only when fileName contains a backslash, its case folder holds attach.flg, and
        /// a &lt;name&gt;.llk list lies beside the file. If any entry was marked with "##" or is
        /// relative, the document in docs is recreated, earlier files for the same dictation ID are
        /// removed, and each accepted listed file is copied to a per-case folder under
        /// LocalBasePath\_cloud, optionally encrypted, and moved into docs as
        /// &lt;name&gt;.&lt;n&gt;&lt;ext&gt;.
        /// </summary>
        public static void SetFinishedDictationDocument(string fileName)
        {
            if (fileName.IndexOf("\\") > -1)
            {
                string remotePath = "";
                string remoteFileName = "";
                string extension = "";
                string encrypted = "";
                List<LinksToDocumentFolder> pathesOfLinks = new List<LinksToDocumentFolder>();

                // completeParentPath keeps the folder as given, while remotePath is lower-cased
                // and stripped of \erl, \docs and \send to reach the case folder. Example:
                // C:\Data\Case1\send\abc.doc.enc gives c:\data\case1.
                remotePath = fileName.Substring(0, fileName.LastIndexOf("\\"));

                string completeParentPath = remotePath;

                remotePath = remotePath.ToLower().Replace(@"\erl", "");
                remotePath = remotePath.ToLower().Replace(@"\docs", "");
                remotePath = remotePath.ToLower().Replace(@"\send", "");

                // FastFileExists and FastFolderExists receive 2000 throughout this method,
                // bounding each check; without attach.flg in the case folder nothing is done.
                if (FileSystemHelper.FastFileExists(Path.Combine(remotePath, "attach.flg"), 2000))
                {

                    remoteFileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);

                    // Splits the name into base, extension and an optional trailing .enc. For
                    // example, abc.doc.enc gives remoteFileName abc, extension .doc and encrypted
                    // .enc, which are recombined later for the document in docs.
                    if (remoteFileName.ToLower().EndsWith(".enc"))
                    {
                        remoteFileName = remoteFileName.Substring(0, remoteFileName.LastIndexOf("."));
                        encrypted = ".enc";
                    }

                    if (remoteFileName.IndexOf(".") > -1)
                    {
                        extension = remoteFileName.Substring(remoteFileName.LastIndexOf("."));
                        remoteFileName = remoteFileName.Substring(0, remoteFileName.LastIndexOf("."));
                    }

                    string getFile = Path.Combine(completeParentPath, remoteFileName + ".llk");

                    if (FileSystemHelper.FastFileExists(getFile, 2000))
                    {
                        // Reads the link list through GridViewHelper, passing the base path and
                        // the llk extension separately.
                        List<string> arrLinks = GridViewHelper.ReadFromWFFile(Path.Combine(completeParentPath, remoteFileName), "llk").ToList();
                        bool valreRiaConvert = false;

                        foreach (string item in arrLinks)
                        {
                            // Entries shorter than two characters are skipped, which also keeps
                            // the two-character prefix checks below within the string.
                            if (item != null && item.Trim() != "" && item.Length >= 2)
                            {
                                bool attachmentFile = false;
                                string thisItem = item;

                                // A "##" prefix marks an entry that triggers the conversion below;
                                // the prefix is removed before the path is used.
                                if (thisItem.Substring(0, 2) == "##")
                                {
                                    valreRiaConvert = true;
                                    thisItem = thisItem.Substring(2);
                                }

                                // A leading dot makes the entry relative to the document: ".1.pdf"
                                // with base abc in folder send becomes send\abc.1.pdf. Such
                                // entries count as attachments and also trigger conversion.
                                if (thisItem.Substring(0, 1) == ".")
                                {
                                    attachmentFile = true;
                                    valreRiaConvert = true;
                                    thisItem = Path.Combine(completeParentPath, remoteFileName) + thisItem;
                                }

                                // Falls back to the encrypted copy when only <path>.enc exists.
                                if (!FileSystemHelper.FastFileExists(thisItem, 2000) && FileSystemHelper.FastFileExists(thisItem + ".enc", 2000))
                                {
                                    thisItem = thisItem + ".enc";
                                }
                                FileInfo fileInfo = new FileInfo(thisItem);
                                string Ext;

                                if (item.Substring(0, 2) == "##")
                                {
                                    Ext = ".gdc";
                                }
                                else
                                {
                                    Ext = fileInfo.Extension;
                                }


                                // Only entries containing a backslash are kept. For UNC paths
                                // starting with \\, the parent folder is probed first; the file
                                // must exist and its extension must not be in
                                // BackgroundProcess.strArrExtensions.
                                if (thisItem.IndexOf("\\") > -1 && thisItem.Length >= 2)
                                {
                                    bool mAccssebil = true;

                                    if (thisItem.Substring(0, 2) == @"\\")
                                        mAccssebil = BackgroundProcess.QuickAccessibilityOfNetworkPath(thisItem.Substring(0, thisItem.LastIndexOf("\\")));

                                    if (mAccssebil && FileSystemHelper.FastFileExists(thisItem, 2000) && !BackgroundProcess.strArrExtensions.Contains(fileInfo.Extension.ToLower()))
                                    {
                                        pathesOfLinks.Add(new LinksToDocumentFolder { File_Info = fileInfo, isAttachment = attachmentFile });
                                    }
                                }

                            }
                        }

                        // Without any "##" or relative entry, nothing is copied or rewritten, even
                        // if links were collected.
                        if (valreRiaConvert)
                        {
                            // The cloud folder is named after the last segment of the case folder:
                            // c:\data\case1 gives LocalBasePath\_cloud\case1.
                            string targetFolderPathCloud = Path.Combine(ValreRiaIni.LocalBasePath, "_cloud", remotePath.Substring(remotePath.LastIndexOf("\\") + 1));

                            string targetFolderPath = Path.Combine(remotePath, "docs");

                            if (!FileSystemHelper.FastFolderExists(targetFolderPath, 2000)) System.IO.Directory.CreateDirectory(targetFolderPath);
                            if (!FileSystemHelper.FastFolderExists(targetFolderPathCloud, 2000)) System.IO.Directory.CreateDirectory(targetFolderPathCloud);

                            // The document path rebuilt inside docs, for example
                            // c:\data\case1\docs\abc.doc.enc; its dictation ID drives the cleanup
                            // below.
                            string completeFile = Path.Combine(targetFolderPath, remoteFileName + extension + encrypted);

                            GridViewHelper.DictationInfos dictationInfos = GridViewHelper.FilterDictationInfos(completeFile);
                            string dictationID = dictationInfos.DictationID;

                            // Matches files whose names contain "!<id>@@"; locked ones are left in
                            // place rather than stopping the run.
                            var existingWavFiles = Directory.GetFiles(targetFolderPath, "*!" + dictationID + "@@*.*", SearchOption.TopDirectoryOnly);

                            if (existingWavFiles.ToList().Count > 0)
                            {

                                foreach (var item in existingWavFiles)
                                {
                                    if (!GridViewHelper.IsFileLocked(item))
                                        FileSystemHelper.LoggedFileDelete(item, "DTSL.Helpers.SetFinishedDictationDocument", "");
                                }

                            }

                            // FileMode.Create truncates an existing file, so completeFile ends up
                            // holding only the four ASCII bytes of "RIFF".
                            FileStream stream = new FileStream(completeFile, FileMode.Create);
                            BinaryWriter writer = new BinaryWriter(stream);
                            byte[] x = System.Text.Encoding.ASCII.GetBytes("RIFF");

                            writer.Write(x);

                            writer.Close();
                            stream.Close();


                            foreach (LinksToDocumentFolder linksToDocumentFolder in pathesOfLinks)
                            {
                                FileEncryption fe = new FileEncryption();
                                FolderPasswordManager fpwm = new FolderPasswordManager();

                                // Looks in the case folder for a .png, .jpg or .gif with '^' in
                                // its name. The text before '^' in the first one found goes to
                                // VModeHelper.SetEncryptFile when the folder itself is not
                                // encrypted. This search runs again for every link.
                                var pngFile = Directory.GetFiles(@remotePath, "*^*.*", System.IO.SearchOption.TopDirectoryOnly).Where(s => s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".gif"));

                                string pngFileNoEncryption = "";

                                if (pngFile.ToList().Count > 0)
                                {
                                    pngFileNoEncryption = pngFile.First<string>();

                                    if (pngFileNoEncryption.IndexOf("\\") > -1)
                                        pngFileNoEncryption = pngFileNoEncryption.Substring(pngFileNoEncryption.LastIndexOf("\\") + 1);

                                    pngFileNoEncryption = pngFileNoEncryption.Substring(0, pngFileNoEncryption.IndexOf("^"));


                                }

                                // FileInfo.CopyTo without overwrite throws if the target exists,
                                // hence the earlier delete of any same-named file in the cloud
                                // folder.
                                if (FileSystemHelper.FastFileExists(Path.Combine(targetFolderPathCloud, linksToDocumentFolder.File_Info.Name), 2000))
                                    File.Delete(Path.Combine(targetFolderPathCloud, linksToDocumentFolder.File_Info.Name));


                                linksToDocumentFolder.File_Info.CopyTo(Path.Combine(targetFolderPathCloud, linksToDocumentFolder.File_Info.Name));
                                FileInfo fileInfo = new FileInfo(Path.Combine(targetFolderPathCloud, linksToDocumentFolder.File_Info.Name));


                                // Files with these extensions are moved as copied, without
                                // encryption; every other extension goes through default.
                                switch (fileInfo.Extension.ToLower())
                                {
                                    case ".uer":
                                        break;
                                    case ".llk":
                                        break;
                                    case ".trg":
                                        break;
                                    case ".who":
                                        break;
                                    case ".fin":
                                        break;
                                    case ".flg":
                                        break;
                                    case ".cpy":
                                        break;
                                    case ".eb":
                                        break;
                                    case ".dud":
                                        break;
                                    case ".enc":
                                        break;
                                    case ".syn":
                                        break;

                                    default:
                                        string cryptedPath = fileInfo.FullName;

                                        // Folder encryption takes precedence: the copy is
                                        // encrypted with the folder password to <path>.enc, and
                                        // fileInfo follows the .enc file only if it appeared.
                                        // Otherwise the image-name route is tried, and if neither
                                        // applies the plain copy is used.
                                        if (fpwm.IsFolderEncrypted(remotePath))
                                        {
                                            string folderPassword = fpwm.GetFolderPassword(remotePath);
                                            fe.EncryptFile(cryptedPath, folderPassword, cryptedPath + ".enc", true);

                                            if (FileSystemHelper.FastFileExists(cryptedPath + ".enc", 2000)) fileInfo = new FileInfo(cryptedPath + ".enc");
                                            else fileInfo = new FileInfo(cryptedPath);
                                        }
                                        else if (pngFileNoEncryption != "")
                                        {
                                            string pngFileNoEncryptionOriginFileNew = VModeHelper.SetEncryptFile(cryptedPath, pngFileNoEncryption, remotePath, false, -1);

                                            if (FileSystemHelper.FastFileExists(pngFileNoEncryptionOriginFileNew, 2000)) fileInfo = new FileInfo(pngFileNoEncryptionOriginFileNew);
                                            else fileInfo = new FileInfo(cryptedPath);
                                        }
                                        else
                                        {
                                            fileInfo = new FileInfo(cryptedPath);
                                        }

                                        break;
                                }

                                if (fileInfo != null)
                                {
                                    // Both branches pick the first free name <base>.<n><ext>[.enc]
                                    // in docs for n from 1 to 999 and move the file there; the
                                    // branch for names containing "@@7$" also deletes any file
                                    // already at that path before moving.
                                    if (fileInfo.Name.IndexOf("@@7$") == -1)
                                    {
                                        string currentFilename = fileInfo.Name;
                                        string currentEncFile = "";

                                        if (currentFilename.ToLower().EndsWith(".enc"))
                                        {
                                            currentEncFile = ".enc";
                                            currentFilename = currentFilename.Substring(0, currentFilename.LastIndexOf("."));
                                        }

                                        // Keeps only the last extension of the copied file:
                                        // "x.pdf.enc" gives ".pdf" plus ".enc", so the target
                                        // becomes abc.1.pdf.enc, or abc.2.pdf.enc if that already
                                        // exists.
                                        currentFilename = currentFilename.Substring(currentFilename.LastIndexOf("."));

                                        string dummyFilePath = "";

                                        for (int i = 1; i <= 999; i++)
                                        {
                                            if (!FileSystemHelper.FastFileExists(Path.Combine(targetFolderPath, remoteFileName + "." + i.ToString() + currentFilename + currentEncFile), 2000))
                                            {
                                                dummyFilePath = Path.Combine(targetFolderPath, remoteFileName + "." + i.ToString() + currentFilename + currentEncFile);
                                                break;
                                            }
                                        }

                                        FileSystemHelper.LoggedMoveTo(fileInfo, dummyFilePath, "DTSL.Helpers.SetFinishedDictationDocument", "ins Dokument Verzeichnis verschieben 1");
                                    }
                                    else
                                    {
                                        string currentFilename = fileInfo.Name;
                                        string currentEncFile = "";

                                        if (currentFilename.ToLower().EndsWith(".enc"))
                                        {
                                            currentEncFile = ".enc";
                                            currentFilename = currentFilename.Substring(0, currentFilename.LastIndexOf("."));
                                        }

                                        currentFilename = currentFilename.Substring(currentFilename.LastIndexOf("."));

                                        string dummyFilePath = "";

                                        for (int i = 1; i <= 999; i++)
                                        {
                                            if (!FileSystemHelper.FastFileExists(Path.Combine(targetFolderPath, remoteFileName + "." + i.ToString() + currentFilename + currentEncFile), 2000))
                                            {
                                                dummyFilePath = Path.Combine(targetFolderPath, remoteFileName + "." + i.ToString() + currentFilename + currentEncFile);
                                                break;
                                            }
                                        }

                                        if (FileSystemHelper.FastFileExists(dummyFilePath, 2000)) File.Delete(dummyFilePath);
                                        FileSystemHelper.LoggedMoveTo(fileInfo, dummyFilePath, "DTSL.Helpers.SetFinishedDictationDocument", "ins Dokument Verzeichnis verschieben 2");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the roaming application data folder, asking for it to be created; if that request
        /// throws, the path is fetched again without verification. An empty result returns "",
        /// otherwise the sclip subfolder is created if needed and returned.
        /// </summary>
        public static string GetLogFolderPath()
        {
            string absolutePathWhenDefininedInIni;

            try
            {
                absolutePathWhenDefininedInIni = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
            }
            catch
            {
                absolutePathWhenDefininedInIni = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            }

            if (String.IsNullOrEmpty(absolutePathWhenDefininedInIni))
                return "";

            absolutePathWhenDefininedInIni = Path.Combine(absolutePathWhenDefininedInIni, "sclip");

            if (!Directory.Exists(absolutePathWhenDefininedInIni))
                Directory.CreateDirectory(absolutePathWhenDefininedInIni);

            return absolutePathWhenDefininedInIni;
        }

        /// <summary>
        /// Reads up to eight bytes from the start as two-digit hex strings and stops as soon as one
        /// signature is covered. Except compares as sets, so a type matches once each of its hex
        /// strings has appeared among the bytes read, in any position; FF then D8 returns true
        /// after two reads. The stream is left positioned after the last byte read.
        /// </summary>
        public static bool IsImage(this Stream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);

            List<string> jpg = new List<string> { "FF", "D8" };
            List<string> bmp = new List<string> { "42", "4D" };
            List<string> gif = new List<string> { "47", "49", "46" };
            List<string> png = new List<string> { "89", "50", "4E", "47", "0D", "0A", "1A", "0A" };
            List<List<string>> imgTypes = new List<List<string>> { jpg, bmp, gif, png };

            List<string> bytesIterated = new List<string>();

            for (int i = 0; i < 8; i++)
            {
                // At end of stream ReadByte returns -1, which formats as FFFFFFFF and matches no
                // signature entry.
                string bit = stream.ReadByte().ToString("X2");
                bytesIterated.Add(bit);

                bool isImage = imgTypes.Any(img => !img.Except(bytesIterated).Any());
                if (isImage)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Joins id and password with '^' and delegates, giving the payload
        /// user^email^product^id^password.
        /// </summary>
        public static BitmapImage GenerateConnectQRCode(string userName, string emailAddress, string productCode, string connectId, string connectPassword)
        {
            return GenerateConnectQRCode(userName, emailAddress, productCode, connectId + "^" + connectPassword);
        }

        public static BitmapImage GenerateConnectQRCode(string userName, string emailAddress, string productCode, string connectIdAndPassword)
        {
            // Null user, email or product become empty segments, so their positions in the
            // ^-separated payload stay fixed.
            connectIdAndPassword = string.Join("^", userName ?? "", emailAddress ?? "", productCode ?? "", connectIdAndPassword);
            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            // ECC level H is the highest error-correction level QRCoder offers, trading capacity
            // for tolerance of damage.
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(connectIdAndPassword, QRCodeGenerator.ECCLevel.H, false);
            QRCode qrCode = new QRCode(qrCodeData);

            // GetGraphic(1) draws each module as a single pixel, so the bitmap is as small as the
            // code allows and any enlargement happens where it is displayed.
            System.Drawing.Bitmap iconBitmap = qrCode.GetGraphic(1);
            return WFormsImageToWPFImage(iconBitmap);
        }

        public static BitmapImage WFormsImageToWPFImage(System.Drawing.Image image)
        {
            // Encodes as BMP into memory, rewinds so the decoder starts at the header, and hands
            // the stream to the image as its source; the stream is not disposed here.
            MemoryStream ms = new MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            ms.Position = 0;

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            {
                bi.StreamSource = ms;
            }
            bi.EndInit();
            return bi;
        }

        /// <summary>
        /// Appends one line "&lt;local time&gt;: message" to FENBETEC.log in the sclip folder. If
        /// GetLogFolderPath returns "", Path.Combine yields the bare file name, which resolves
        /// against the current directory.
        /// </summary>
        public static void LogFENBETEC(string message)
        {
            string logPath = Path.Combine(Helper.GetLogFolderPath(), "FENBETEC.log");

            File.AppendAllLines(logPath, new string[] { DateTime.Now.ToString() + ": " + message });
        }

        /// <summary>
        /// Like LogFENBETEC, but writes to Encryption.log with the time in square brackets.
        /// </summary>
        public static void LogEncryption(string message)
        {
            string logPath = Path.Combine(Helper.GetLogFolderPath(), "Encryption.log");

            File.AppendAllLines(logPath,
                new string[] { "[" + DateTime.Now.ToString() + "] " + message });
        }

        /// <summary>
        /// Writes under the local, not roaming, application data folder in Valreria\log, using one
        /// file per day named DeSyncExtern plus the date. A line reads "&lt;time&gt; [DTSL]
        /// message" with the default tag, or "&lt;time&gt; message" when tag is null.
        /// </summary>
        public static void LogEmail(string message, string tag = "DTSL")
        {
            string absolutePathWhenDefininedInIni;

            try
            {
                absolutePathWhenDefininedInIni = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            }
            catch
            {
                absolutePathWhenDefininedInIni = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            }

            absolutePathWhenDefininedInIni = Path.Combine(absolutePathWhenDefininedInIni, "Valreria", "log");
            // CreateDirectory does nothing when the folder exists, so it is called
            // unconditionally.
            Directory.CreateDirectory(absolutePathWhenDefininedInIni);

            var now = DateTime.Now;

            File.AppendAllText(Path.Combine(absolutePathWhenDefininedInIni,
                $"DeSyncExtern {now:yyyy-MM-dd}.txt"),
                now + (tag != null ? $" [{tag}] " : " ")
                + message + Environment.NewLine);
        }

        /// <summary>
        /// Converts .png or .bmp files to a JPEG beside them at quality 95 and returns its path.
        /// Other extensions are returned unchanged, and a missing file returns null. The source is
        /// deleted only when its path contains "_dnsclip".
        /// </summary>
        public static string ConvertBitmapToJPG(string filePath)
        {
            // Überprüfen, ob die Datei existiert
            if (!File.Exists(filePath))
                return null;

            // Extrahieren der Dateierweiterung
            string extension = Path.GetExtension(filePath);

            // Überprüfen, ob die Datei im .bmp oder .png Format ist
            if (string.Equals(extension, ".png", StringComparison.OrdinalIgnoreCase) || string.Equals(extension, ".bmp", StringComparison.OrdinalIgnoreCase))
            {
                // Neuen Dateinamen mit .jpg-Erweiterung
                string newFileName = Path.ChangeExtension(filePath, ".jpg");

                var i1 = System.Drawing.Image.FromFile(filePath);
                Bitmap image = (Bitmap)i1;

                // Drawing onto a bitmap cleared to white flattens transparency, since JPEG has no
                // alpha channel; transparent areas come out white.
                using (Bitmap bitmap = new Bitmap(image.Width, image.Height))
                {
                    // Setzen Sie die gewünschte Hintergrundfarbe (hier Weiß)
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.Clear(System.Drawing.Color.White);
                        graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                    }

                    // Konvertieren und als JPG speichern
                    System.Drawing.Imaging.EncoderParameter qualityParam = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 95L);
                    // ImageFormat.Jpeg.ToString() yields "Jpeg", which is lower-cased to form
                    // "image/jpeg", the MIME type GetEncoderInfo searches for.
                    System.Drawing.Imaging.ImageCodecInfo jpegCodec = GetEncoderInfo("image/" + System.Drawing.Imaging.ImageFormat.Jpeg.ToString().ToLower());
                    System.Drawing.Imaging.EncoderParameters encoderParams = new System.Drawing.Imaging.EncoderParameters(1);
                    encoderParams.Param[0] = qualityParam;
                    bitmap.Save(newFileName, jpegCodec, encoderParams);
                }

                // Image.FromFile keeps the file locked until disposal, so the source must be
                // disposed before it can be deleted below.
                image.Dispose();

                if (File.Exists(newFileName))
                {
                    if(filePath.ToLower().IndexOf(@"_dnsclip") > -1) FileSystemHelper.LoggedFileDelete(filePath, "DTSL.Helper.ConvertBitmapToJPG", "");

                    return newFileName;
                }
            }

            return filePath;

        }

        /// <summary>
        /// Searches the installed GDI+ encoders one by one with an exact, case-sensitive MIME
        /// comparison and returns null when none matches.
        /// </summary>
        public static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            System.Drawing.Imaging.ImageCodecInfo[] encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < encoders.Length; i++)
            {
                if (encoders[i].MimeType == mimeType)
                    return encoders[i];
            }
            return null;
        }

        /// <summary>
        /// Detects JPEG, PNG, GIF or BMP content and renames the file by appending the matching
        /// extension to the full name: "scan" becomes "scan.jpg" and "scan.tmp" becomes
        /// "scan.tmp.jpg". An existing file at the new path is deleted first. Unrecognised formats
        /// and missing files return the path unchanged.
        /// </summary>
        public static string GetImageExtension(string thisFilePath)
        {
            string newFilePath = "";

            newFilePath = thisFilePath;

            if (File.Exists(thisFilePath))
            {
                System.Drawing.Image thisImage = System.Drawing.Image.FromFile(thisFilePath);
                if (System.Drawing.Imaging.ImageFormat.Jpeg.Equals(thisImage.RawFormat))
                    newFilePath = thisFilePath + ".jpg";
                else if (System.Drawing.Imaging.ImageFormat.Png.Equals(thisImage.RawFormat))
                    newFilePath = thisFilePath + ".png";
                else if (System.Drawing.Imaging.ImageFormat.Gif.Equals(thisImage.RawFormat))
                    newFilePath = thisFilePath + ".gif";
                else if (System.Drawing.Imaging.ImageFormat.Bmp.Equals(thisImage.RawFormat))
                    newFilePath = thisFilePath + ".bmp";

                // Disposed before the rename because FromFile holds the file open.
                thisImage.Dispose();

                if (thisFilePath.ToLower() != newFilePath.ToLower())
                {

                    if (File.Exists(newFilePath)) FileSystemHelper.LoggedFileDelete(newFilePath, "DTSL.Helper.GetImageExtension", "");
                    FileSystemHelper.LoggedFileMove(thisFilePath, newFilePath, "DTSL.Helper.GetImageExtension", "");
                }
            }

            return newFilePath;
        }

        /// <summary>
        /// Determines whether there is an active selection in the <see cref="PasswordBox"/>.
        /// </summary>
        internal static bool? IsSelectionEmpty(this PasswordBox pwb)
        {
            try
            {
                // Any failure, including a missing internal member, is swallowed and reported as
                // null, so callers can tell "unknown" apart from false.
                var selection = passwordBoxSelectionProperty.GetValue(pwb, null) as System.Windows.Documents.TextRange;
                return selection.IsEmpty;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Retrieves the character index of the first character of the selection in the <see cref="PasswordBox"/>.
        /// If there is no selection, returns the caret index.
        /// </summary>
        internal static int? SelectionStart(this PasswordBox pwb)
        {
            try
            {
                // Walks the internal chain: selection, segment list, first segment, start pointer,
                // Offset. A null anywhere surfaces as an exception that the catch turns into null.
                var selection = passwordBoxSelectionProperty.GetValue(pwb, null); // PasswordTextSelection
                var segment = textRangTextSegmentsField.GetValue(selection) as IEnumerable; // List<PasswordTextSegment>
                var firstSegment = segment?.Cast<object>().FirstOrDefault(); // PasswordTextSegment
                var start = textSegmentStartProperty.GetValue(firstSegment, null); // PasswordTextPointer
                return (int)passwordTextPointerOffsetProperty.GetValue(start, null);
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Retrieves the number of characters in the selection of the <see cref="PasswordBox"/>.
        /// </summary>
        internal static int? SelectionLength(this PasswordBox pwb)
        {
            try
            {
                var selection = passwordBoxSelectionProperty.GetValue(pwb, null); // PasswordTextSelection
                var segment = textRangTextSegmentsField.GetValue(selection) as IEnumerable;  // List<PasswordTextSegment>
                var firstSegment = segment?.Cast<object>().FirstOrDefault(); // PasswordTextSegment
                var start = textSegmentStartProperty.GetValue(firstSegment, null); // PasswordTextPointer
                var end = textSegmentEndProperty.GetValue(firstSegment, null); // PasswordTextPointer
                // Length is the end offset minus the start offset of the first segment: a
                // selection from index 2 to 5 gives 3.
                return (int)passwordTextPointerOffsetProperty.GetValue(end, null) - (int)passwordTextPointerOffsetProperty.GetValue(start, null);
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Clears the current selection in the <see cref="PasswordBox"/> and moves the caret to the end of the selection.
        /// </summary>
        internal static void CollapseSelection(this PasswordBox pwb)
        {
            // Defaults to the end of the password. When SelectionStart can be read, the caret
            // collapses to the selection start instead; with characters 2 to 5 selected it lands
            // at 2.
            int start = pwb.Password.Length;

            try
            {
                start = SelectionStart(pwb) ?? start;
            }
            catch { }

            Select(pwb, start, 0);
        }

        /// <summary>
        /// Programmatically selects text in the <see cref="PasswordBox"/> starting at the specified character index.
        /// </summary>
        internal static void Select(this PasswordBox pwb, int start, int length)
        {
            try
            {
                // Errors from Invoke, such as a null method after a failed lookup, are ignored and
                // leave the selection as it was.
                passwordBoxSelectMethod.Invoke(pwb, new object[] { start, length });
            }
            catch { }
        }

        /// <summary>
        /// IndexOf with an explicit comparison allows case-insensitive checks; for example,
        /// "Hello".Contains("hell", StringComparison.OrdinalIgnoreCase) is true.
        /// </summary>
        public static bool Contains(this string theString, string value, StringComparison comparisonType)
        {
            return theString.IndexOf(value, comparisonType) != -1;
        }

        public static string GetCleanUserName(string userName)
        {
            // Repeats because one pass only halves a run: "@@@@" becomes "@@" and then "@".
            while (userName.Contains(@"@@"))
                userName = userName.Replace(@"@@", @"@");

            string restrictedNameChars = @"^#$""\/:*?<|>";

            for (int i = 0; i < restrictedNameChars.Length; i++)
            {
                var replaceChar = restrictedNameChars[i];
                userName = userName.Replace(replaceChar.ToString(), @"");
            }

            userName = userName.Trim(" .".ToCharArray());

            return userName;
        }

        /// <summary>
        /// Wraps an argument in quotes so the usual Windows command-line parsing gives it back
        /// unchanged. Null or empty input yields a pair of quotes.
        /// </summary>
        public static string QuoteCommandLineArgument(string argument)
        {
            if(string.IsNullOrEmpty(argument))
            {
                return "\"\"";
            }

            var result = new StringBuilder("\"");

            var i = 0;
            // Each match is a backslash run followed by a quote, or a run at the very end. The
            // text before it is copied, then one extra backslash per matched character is added,
            // and i stays at the match so the match itself is copied afterwards. a"b gives "a\"b",
            // c:\dir\ gives "c:\dir\\", and \" gives "\\\"".
            foreach (Match match in Regex.Matches(argument, @"(?:\\*""|\\+$)").Cast<Match>())
            {
                result.Append(argument.Substring(i, match.Index - i))
                      .Append('\\', match.Length);

                i = match.Index;
            }

            return result.Append(argument.Substring(i))
                         .Append('"')
                         .ToString();
        }

        /// <summary>
        /// Applies the EXIF orientation tag 0x0112 to the pixels. When the tag calls for a change,
        /// the image is rotated or flipped, the tag is removed so viewers do not turn it again, and
        /// the result is saved as JPEG under a temporary name and moved over the original. The same
        /// path is returned either way.
        /// </summary>
        internal static string RotateImage(string fileName)
        {
            bool RotateFilesAutomatically = true;
            RotateFlipType orientation = RotateFlipType.RotateNoneFlipNone;
            System.Drawing.Image passportImage = System.Drawing.Image.FromFile(fileName);

            foreach (System.Drawing.Imaging.PropertyItem prop in passportImage.PropertyItems)
            {
                if (prop.Id == 0x0112) // orientation prop id
                {
                    // Tag values 1 to 8 map to the EXIF orientations; any other value is treated
                    // as upright.
                    switch (BitConverter.ToInt16(prop.Value, 0))
                    {
                        case 1: orientation = RotateFlipType.RotateNoneFlipNone; break;
                        case 2: orientation = RotateFlipType.RotateNoneFlipX; break;
                        case 3: orientation = RotateFlipType.Rotate180FlipNone; break;
                        case 4: orientation = RotateFlipType.Rotate180FlipX; break;
                        case 5: orientation = RotateFlipType.Rotate90FlipX; break;
                        case 6: orientation = RotateFlipType.Rotate90FlipNone; break;
                        case 7: orientation = RotateFlipType.Rotate270FlipX; break;
                        case 8: orientation = RotateFlipType.Rotate270FlipNone; break;
                        default: orientation = RotateFlipType.RotateNoneFlipNone; break;
                    }

                    if (orientation != RotateFlipType.RotateNoneFlipNone)
                    {
                        // Records that the image is disposed inside this branch, so it is not
                        // disposed again after the loop.
                        RotateFilesAutomatically = false;

                        passportImage.RotateFlip(orientation);
                        passportImage.RemovePropertyItem(0x0112);

                        // photo.jpg becomes photo-save.jpg in the same folder; the image is
                        // disposed before the original is deleted because FromFile locks it.
                        string tempFileName = fileName.Substring(0, fileName.LastIndexOf(".")) + "-save" + fileName.Substring(fileName.LastIndexOf("."));


                        passportImage.Save(tempFileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                        passportImage.Dispose();
                        FileSystemHelper.LoggedFileDelete(fileName, "DTSL.Helper.RotateImage", "");
                        FileSystemHelper.LoggedFileMove(tempFileName, fileName, "DTSL.Helper.RotateImage", "");

                    }
                }
            }

            if (RotateFilesAutomatically)
                passportImage.Dispose();

            return fileName;
        }

        /// <summary>
        /// default(DateTime) means no value and gives null. UTC values are converted to local time
        /// first, matching ConvertToDateTime, which parses as local.
        /// </summary>
        public static string ConvertToXmlValue(DateTime value)
        {
            if (value == default(DateTime))
                // uninitialized or null
                return null;

            if (value.Kind == DateTimeKind.Utc)
                value = value.ToLocalTime();

            return value.ToString(OSEDateTimeFormatString);
        }

        /// <summary>
        /// Parses only the exact OSEDateTimeFormatString shape with the invariant culture. Null or
        /// malformed input returns default(DateTime), which ConvertToXmlValue turns back into null.
        /// </summary>
        public static DateTime ConvertToDateTime(string xmlValue)
        {
            try
            {
                return DateTime.ParseExact(xmlValue, OSEDateTimeFormatString, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeLocal);
            }
            catch
            {
                return default(DateTime);
            }
        }


        /// <summary>
        /// Computes the hash value of the given values with the SHA1 algorithm.
        /// </summary>

        internal static string ComputeHash(params object[] values)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                if (values.Length == 0)
                    writer.Write("<empty>");
                else
                    foreach (var value in values)
                    {
                        if (value != null)
                            if (value is string s)
                                writer.Write(s);
                            else if (value is DateTime dt)
                                writer.Write(ConvertToXmlValue(dt) ?? "<null>");
                            else if (value is int i)
                                writer.Write(i);
                            else if (value is bool b)
                                writer.Write(b);
                            else if (value is byte by)
                                writer.Write(by);
                            else if (value is byte[] bya)
                                writer.Write(bya);
                            else if (value is char c)
                                writer.Write(c);
                            else if (value is char[] ca)
                                writer.Write(ca);
                            else if (value is decimal d)
                                writer.Write(d);
                            else if (value is double db)
                                writer.Write(db);
                            else if (value is float f)
                                writer.Write(f);
                            else if (value is long l)
                                writer.Write(l);
                            else if (value is sbyte sb)
                                writer.Write(sb);
                            else if (value is short sh)
                                writer.Write(sh);
                            else if (value is uint ui)
                                writer.Write(ui);
                            else if (value is ulong ul)
                                writer.Write(ul);
                            else if (value is ushort us)
                                writer.Write(us);
                            else
                                writer.Write(value.ToString());
                        else
                            writer.Write("<null>");
                    }

                writer.Flush();
                // Flush pushes any buffered bytes into the stream, and the rewind lets ComputeHash
                // read the whole buffer.
                stream.Seek(0, SeekOrigin.Begin);

                using (var encoder = new SHA1CryptoServiceProvider())
                    return Convert.ToBase64String(encoder.ComputeHash(stream));
            }
        }

        /// <summary>
        /// Tries to open the specified file with the given mode, access and share options. If this operation
        /// fails due to an <see cref="IOException"/> with the corresponding HRESULT, then it is retried
        /// until it passes or the specified <paramref name="timeOut"/> elapses.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <param name="mode">Specifies whether the file has to be opened, overwritten or created.</param>
        /// <param name="access">The access mode.</param>
        /// <param name="share">Sharing arrangements the operating system has to wait for.</param>
        /// <param name="timeOut">Optionally, how long to wait for a successful attempt. If null, never give up.</param>
        /// <param name="msWaitBetweenTries">Milliseconds to wait between unsuccessful attempts for file opening.
        /// If -1, omit waiting and try as fast as possible.</param>
        /// <returns>The resulting connected <see cref="FileStream"/>.</returns>
        public static FileStream WaitAndOpenFile(string path, FileMode mode, FileAccess access, FileShare share, TimeSpan? timeOut = default, int msWaitBetweenTries = 0)
        {
            // Negative waits other than -1 are treated as 0.
            if (msWaitBetweenTries < 0 && msWaitBetweenTries != -1) msWaitBetweenTries = 0;

            // The deadline is shortened by one wait interval: a 5 s timeout with 200 ms waits
            // gives now plus 4.8 s. Duration() makes a negative timeout positive. With -1 the
            // subtraction adds 1 ms instead.
            var end = timeOut.HasValue ? (DateTime?)(DateTime.Now + timeOut.Value.Duration() - TimeSpan.FromMilliseconds(msWaitBetweenTries)) : null;
            PropertyInfo propertyInfo = null;
            while (true)
            {
                try { return new FileStream(path, mode, access, share); }
                catch (IOException exc)
                {
                    // Past the deadline the last IOException is rethrown; with no timeout the loop
                    // ends only on success or on an error that is not retried.
                    if (end.HasValue && DateTime.Now > end)
                        throw;

                    var exType = exc.GetType();
                    // Subclasses such as FileNotFoundException are rethrown at once; only a plain
                    // IOException can be retried.
                    if (exType != typeof(IOException))
                        throw;

                    // HResult is read through reflection and the PropertyInfo is kept for later
                    // rounds. 0x80070020 wraps Win32 error 32, the sharing violation raised when
                    // another handle blocks the requested access; any other code is rethrown.
                    if (propertyInfo == null) propertyInfo = exType.GetProperty("HResult", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    var hr = propertyInfo.GetValue(exc, null);
                    if (!(hr is int hi) || hi != unchecked((int)0x80070020))
                        throw;

                    if (msWaitBetweenTries != -1)
                        Thread.Sleep(msWaitBetweenTries);
                    continue;
                }
            }
        }

        /// <summary>
        /// Returns the Win32 handle of the window hosting the visual, or 0 when the visual is null
        /// or not shown in an HwndSource.
        /// </summary>
        public static int GetWindowHandle(this Visual v)
        {
            if (v == null)
                return 0;
            var source = PresentationSource.FromVisual(v) as HwndSource;
            if (source == null)
                return 0;
            return source.Handle.ToInt32();
        }

        /// <summary>
        /// Returns the current thread's context. When none exists and creation is allowed,
        /// constructing a Windows Forms Form installs a WindowsFormsSynchronizationContext on this
        /// thread, and it remains after the form is disposed.
        /// </summary>
        public static SynchronizationContext CurrentSynchronizationContext(bool canCreate = true)
        {
            var sc = SynchronizationContext.Current;

            if (sc != null || !canCreate)
                return sc;

            new Form().Dispose();
            return SynchronizationContext.Current;
        }

        /// <summary>
        /// Reads two values from the same key in the 64-bit view of HKEY_CURRENT_USER: a base path
        /// (default "") and a user number (default "0"). When both are present and the base folder
        /// exists, &lt;base&gt;\Benutzer\&lt;number&gt;\ is created if needed and returned with a
        /// trailing backslash; otherwise "" is returned.
        /// </summary>
        public static string GetSELVOLIOUserPath()
        {
            string SELVOLIOUserPath = "";

            using (RegistryKey view64 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            {
                using (RegistryKey subkey = view64.OpenSubKey(@"SOFTWARE\SELVOLIO\SELVOLIO\Global"))
                {
                    if (subkey != null)
                    {
                        SELVOLIOUserPath = (string)subkey.GetValue("Netrapath", "");
                    }
                    else
                        SELVOLIOUserPath = "";
                }
            }

            string userNumber = "";

            // Reopens the same key, so a missing key yields "" for both values.
            using (RegistryKey view64 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            {
                using (RegistryKey subkey = view64.OpenSubKey(@"SOFTWARE\SELVOLIO\SELVOLIO\Global"))
                {
                    if (subkey != null)
                    {
                        userNumber = (string)subkey.GetValue("BenutzerNummer", "0");
                    }
                    else
                        userNumber = "";
                }
            }

            if (SELVOLIOUserPath != "" && userNumber != "" && SELVOLIOUserPath != null && userNumber != null)
            {
                if (Directory.Exists(SELVOLIOUserPath))
                {
                    if (!IsDirectory(SELVOLIOUserPath + @"\Benutzer\" + userNumber + @"\"))
                        Directory.CreateDirectory(SELVOLIOUserPath + @"\Benutzer\" + userNumber + @"\");

                    return SELVOLIOUserPath + @"\Benutzer\" + userNumber + @"\";
                }
                else
                {
                    return "";
                }
            }
            else
                return "";



        }

        /// <summary>
        /// Starts dpb\ValreRiaAppQRConnect.exe from the application folder with three quoted
        /// arguments, but only when the file exists and no process of that name is running. The
        /// started process is not awaited.
        /// </summary>
        public static void LaunchValreRiaQRCodeConnection(string userName, string channelID, string productCode)
        {
            string dnConnect = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpb", "ValreRiaAppQRConnect.exe");

            if (File.Exists(dnConnect))
            {
                Process[] localByName = Process.GetProcessesByName("ValreRiaAppQRConnect");

                if (localByName.Length == 0)
                {
                    Process p = new Process();

                    p.StartInfo.FileName = dnConnect;
                    p.StartInfo.Arguments = QuoteCommandLineArgument(userName) + " " + QuoteCommandLineArgument(channelID) + " " + QuoteCommandLineArgument(productCode);

                    p.Start();
                }
            }
        }

        static bool IsDirectory(string directoryName)
        {
            return Directory.Exists(directoryName);
        }

        /// <summary>
        /// Maintains a 260-byte trailer at the end of the file: "##@#" followed by a file name,
        /// padded with spaces. If the last 500 bytes already contain the marker, the trailer is
        /// overwritten in place; otherwise a new one is appended. When ValreRiaIni.DebugModeLong is
        /// 16, message boxes trace each step.
        /// </summary>
        public static void WriteDictationInfoToFile(string fileName, string infoString)
        {
            int debugModeLong = ValreRiaIni.DebugModeLong;

            if (debugModeLong == 16)
                System.Windows.Forms.MessageBox.Show("WriteDictationInfoToFile: Step 1");

            if (fileName != null)
            {
                if (debugModeLong == 16)
                    System.Windows.Forms.MessageBox.Show("WriteDictationInfoToFile: Step 2");

                if (File.Exists(fileName))
                {
                    if (debugModeLong == 16)
                        System.Windows.Forms.MessageBox.Show("WriteDictationInfoToFile: Step 3");

                    string checkedData = "";
                    byte[] checkData = new byte[500];

                    try
                    {
                        using (Stream stream = new FileStream(fileName, FileMode.Open))
                        {
                            // For a file shorter than 500 bytes this seek throws IOException; the
                            // catch reports it and leaves checkedData empty, so a new trailer is
                            // appended.
                            stream.Seek(-500, SeekOrigin.End);
                            stream.Read(checkData, 0, 500);
                            checkedData = Encoding.UTF8.GetString(checkData);
                            stream.Close();
                        }
                    }
                    catch (IOException e)
                    {
                        System.Windows.Forms.MessageBox.Show("Zugriffs-Problem (Lesen): " + e.Message);
                    }

                    string newData = "";

                    if (infoString != "")
                    {
                        // With infoString, its name minus the extension takes fileName's
                        // extension: "C:\x\report.doc" with "D:\y\abc.wav" gives
                        // "C:\x\report.wav". Without it, fileName itself is used.
                        newData = (infoString.Substring(0, infoString.LastIndexOf(".")) + fileName.Substring(fileName.LastIndexOf("."))).Trim();
                    }
                    else
                    {
                        newData = fileName.Trim();
                    }

                    // Keeps the part from the last backslash, backslash included:
                    // "C:\x\report.wav" becomes "##@#\report.wav".
                    if (newData.IndexOf(@"\") > -1)
                    {
                        newData = "##@#" + newData.Substring(newData.LastIndexOf(@"\"));
                    }
                    else
                    {
                        newData = "##@#" + newData;
                    }

                    // Pads to 260 characters. Code page 1252 encodes one byte per character, so
                    // exactly 260 bytes are written, matching the -260 seek here and the
                    // truncation in DeleteDictationInfoFromFile.
                    string filler = new string(' ', 260 - newData.Length);
                    newData += filler;

                    try
                    {
                        using (Stream stream = new FileStream(fileName, FileMode.OpenOrCreate))
                        {
                            // Overwrites the last 260 bytes when a trailer already exists,
                            // otherwise appends after the end.
                            if (checkedData.IndexOf("##@#") > -1)
                                stream.Seek(-260, SeekOrigin.End);
                            else
                                stream.Seek(0, SeekOrigin.End);

                            byte[] data = Encoding.GetEncoding(1252).GetBytes(newData);
                            stream.Write(data, 0, data.Length);
                            stream.Close();
                        }
                    }
                    catch (IOException e)
                    {
                        System.Windows.Forms.MessageBox.Show("Zugriffs-Problem (Schreiben): " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// True when the marker "##@#" occurs in the last 500 bytes, a window that covers a
        /// 260-byte trailer. A null name, a missing file or a failed read gives false; read errors
        /// are also shown in a message box.
        /// </summary>
        public static bool CheckIfInfoExist(string fileName)
        {
            bool infoFlag = false;

            if (fileName != null)
            {
                if (File.Exists(fileName))
                {
                    string checkedData = "";
                    byte[] checkData = new byte[500];

                    try
                    {
                        using (Stream stream = new FileStream(fileName, FileMode.Open))
                        {
                            stream.Seek(-500, SeekOrigin.End);
                            stream.Read(checkData, 0, 500);
                            checkedData = Encoding.UTF8.GetString(checkData);
                            stream.Close();
                        }
                    }
                    catch (IOException e)
                    {
                        System.Windows.Forms.MessageBox.Show(e.Message);
                    }

                    if (checkedData.IndexOf(@"##@#") > -1)
                    {
                        infoFlag = true;
                    }
                }
            }

            return infoFlag;
        }

        /// <summary>
        /// Removes a trailer written by WriteDictationInfoToFile by cutting the last 260 bytes when
        /// the marker appears in the last 500. Read errors, including files under 500 bytes, are
        /// ignored and nothing is cut.
        /// </summary>
        public static void DeleteDictationInfoFromFile(string fileName)
        {
            string checkedData = "";
            byte[] checkData = new byte[500];

            try
            {
                using (Stream stream = new FileStream(fileName, FileMode.Open))
                {
                    stream.Seek(-500, SeekOrigin.End);
                    stream.Read(checkData, 0, 500);
                    checkedData = Encoding.UTF8.GetString(checkData);
                    stream.Close();
                }
            }
            catch
            {
            }

            using (Stream stream = new FileStream(fileName, FileMode.OpenOrCreate))
            {
                if (checkedData.IndexOf("##@#") > -1)
                    stream.SetLength(stream.Length - 260);
            }
        }

        /// <summary>
        /// Returns the member name from an expression such as () =&gt; settings.Port, which gives
        /// "Port"; the body must be a member access.
        /// </summary>
        public static string GetNameOf<T>(System.Linq.Expressions.Expression<Func<T>> property)
        {
            return (property.Body as System.Linq.Expressions.MemberExpression).Member.Name;
        }

    }
}

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows;
using ComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace RalviDor
{
    /// <summary>
    /// Reads files dragged from Outlook (mails and attachments), which come as virtual files:
    /// "FileGroupDescriptor" gives the file names, "FileContents" one stream per file, asked for by
    /// its index. Other formats are read from the wrapped data object. Windows only (OLE drag and drop).
    /// </summary>
    public class OutlookDataObject
    {
        private const int FileDescriptorNameOffset = 72;   // fields before cFileName in FILEDESCRIPTOR
        private const int MaxPath = 260;

        private readonly System.Windows.IDataObject underlyingDataObject;

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);

        public OutlookDataObject(System.Windows.IDataObject dataObject)
        {
            underlyingDataObject = dataObject;
        }

        /// <summary>
        /// "FileGroupDescriptor" gives string[] (file names), "FileContents" gives MemoryStream[]
        /// (one per name, same order); any other format is passed on.
        /// </summary>
        public object GetData(string format)
        {
            switch (format)
            {
                case "FileGroupDescriptor":
                    return GetFileNames();
                case "FileContents":
                    string[] fileNames = GetFileNames();
                    MemoryStream[] fileContents = new MemoryStream[fileNames.Length];
                    for (int fileIndex = 0; fileIndex < fileNames.Length; fileIndex++)
                    {
                        // Each file is fetched by its index in the descriptor, so names and
                        // streams line up.
                        fileContents[fileIndex] = GetFileContents(fileIndex);
                    }
                    return fileContents;
                default:
                    return underlyingDataObject.GetData(format);
            }
        }

        /// <summary>
        /// File names from the unicode descriptor when present, else from the ANSI one.
        /// </summary>
        private string[] GetFileNames()
        {
            // The unicode form keeps names that the ANSI code page cannot hold.
            bool unicode = underlyingDataObject.GetDataPresent("FileGroupDescriptorW");
            MemoryStream descriptorStream = (MemoryStream)underlyingDataObject.GetData(unicode ? "FileGroupDescriptorW" : "FileGroupDescriptor");
            return ReadFileGroupDescriptor(descriptorStream.ToArray(), unicode);
        }

        /// <summary>
        /// FILEGROUPDESCRIPTOR: a count, then that many FILEDESCRIPTOR records, each ending in a
        /// zero-terminated name of MAX_PATH characters.
        /// </summary>
        internal static string[] ReadFileGroupDescriptor(byte[] descriptor, bool unicode)
        {
            int charSize = unicode ? 2 : 1;
            // Record size in bytes is 72 + 260 * 2 = 592 for unicode and 72 + 260 = 332 for ANSI.
            int recordSize = FileDescriptorNameOffset + MaxPath * charSize;
            int count = BitConverter.ToInt32(descriptor, 0);
            string[] fileNames = new string[count];
            Encoding encoding = unicode ? Encoding.Unicode : Encoding.Default;
            for (int fileIndex = 0; fileIndex < count; fileIndex++)
            {
                // The 4 skips the count. For example, the unicode name of file 1 starts at 4 + 592
                // + 72 = 668.
                int nameStart = 4 + fileIndex * recordSize + FileDescriptorNameOffset;
                string name = encoding.GetString(descriptor, nameStart, MaxPath * charSize);
                // The name field has a fixed size, so everything from the first zero on is
                // padding.
                int end = name.IndexOf('\0');
                fileNames[fileIndex] = end >= 0 ? name.Substring(0, end) : name;
            }
            return fileNames;
        }

        /// <summary>
        /// Asks the OLE data object for the contents of one virtual file, as a stream or a global
        /// memory block.
        /// </summary>
        private MemoryStream GetFileContents(int fileIndex)
        {
            ComDataObject comDataObject = (ComDataObject)underlyingDataObject;
            // lindex selects the virtual file; the medium may come back as either of the two
            // types.
            FORMATETC formatetc = new FORMATETC
            {
                cfFormat = (short)DataFormats.GetDataFormat("FileContents").Id,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = fileIndex,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_ISTREAM | TYMED.TYMED_HGLOBAL
            };
            STGMEDIUM medium;
            comDataObject.GetData(ref formatetc, out medium);
            try
            {
                MemoryStream contents = new MemoryStream();
                if (medium.tymed == TYMED.TYMED_ISTREAM)
                {
                    IStream stream = (IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
                    System.Runtime.InteropServices.ComTypes.STATSTG streamStats;
                    // Flag 1 leaves out the name, so no name string has to be freed.
                    stream.Stat(out streamStats, 1);   // STATFLAG_NONAME
                    byte[] buffer = new byte[streamStats.cbSize];
                    stream.Read(buffer, buffer.Length, IntPtr.Zero);
                    contents.Write(buffer, 0, buffer.Length);
                    Marshal.ReleaseComObject(stream);
                }
                else if (medium.tymed == TYMED.TYMED_HGLOBAL)
                {
                    byte[] buffer = new byte[GlobalSize(medium.unionmember).ToInt64()];
                    // Locked only for the copy and unlocked right after.
                    Marshal.Copy(GlobalLock(medium.unionmember), buffer, 0, buffer.Length);
                    GlobalUnlock(medium.unionmember);
                    contents.Write(buffer, 0, buffer.Length);
                }
                // Rewound so the caller reads from the start.
                contents.Position = 0;
                return contents;
            }
            finally
            {
                // Releases the medium in every case, also when copying fails. The stream's own
                // reference is released separately above.
                ReleaseStgMedium(ref medium);
            }
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalSize(IntPtr hMem);
    }
}

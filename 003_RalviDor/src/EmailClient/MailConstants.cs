/*
 * Shared mail constants: reply and forward subject prefixes, a sub path and default folder name,
 * and the message file extension. It also holds HTML tag and attribute names, the preferred
 * charset with its matching encoding, and lists of file extensions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

#nullable disable
namespace RalviDor.EmailClient
{
  public static class MailConstants
  {
    public const string PREFIX_RE = "Re:";
    public const string PREFIX_FWD = "Fwd:";
    public const string SUB_PATH = "ValreRiaMail";
    public const string DEFAULT_FOLDER = "sub";
    public const string MAIL_EXTENSION = ".eml";
    public const string IMG = "img";
    public const string CID = "cid:";
    public const string SRC = "src";
    public const string NULL = "null";
    public const string META = "meta";
    public const string CONTENT = "content";
    public const string CHARSET = "charset";
    public const string SCRIPT = "script";
    public const string PREFERED_CHARSET = "UTF-8";
    /// <summary>
    /// This list repeats the PREFIX_RE and PREFIX_FWD literals, so a change to either must be
    /// mirrored here.
    /// </summary>
    public static readonly List<string> SUBJECT_PREFIXES = new List<string>()
    {
      "Re:",
      "Fwd:"
    };
    /// <summary>
    /// Extensions are lowercase and include the leading dot, with 18 entries.
    /// </summary>
    public static readonly string[] IMAGE_EXTENSIONS = new string[18]
    {
      ".jpg",
      ".jpeg",
      ".jpe",
      ".png",
      ".bmp",
      ".gif",
      ".pbm",
      ".pfm",
      ".pgm",
      ".psd",
      ".pnm",
      ".ppm",
      ".tga",
      ".tif",
      ".tiff",
      ".xpm",
      ".pcx",
      ".pcc"
    };
    public static readonly string[] WAVE_FILE_EXTENSIONS = new string[2]
    {
      ".wav",
      ".wave"
    };
    /// <summary>
    /// The list has five lowercase entries, each with its dot.
    /// </summary>
    public static readonly string[] KNOWN_EXECUTABLE_EXTENSIONS = new string[5]
    {
      ".exe",
      ".msi",
      ".cmd",
      ".com",
      ".bat"
    };
    /// <summary>
    /// Static initializers run in textual order, so IMAGE_EXTENSIONS must stay declared above this
    /// field. The result is the 18 image extensions plus .txt and .pdf, 20 entries in all.
    /// </summary>
    public static readonly string[] DEFAULT_ALLOWED_INLINE_ATTACHMENT_EXTENSIONS = Enumerable.ToArray<string>(Enumerable.Concat<string>((IEnumerable<string>) MailConstants.IMAGE_EXTENSIONS, (IEnumerable<string>) new string[2]
    {
      ".txt",
      ".pdf"
    }));
    /// <summary>
    /// UTF-8, matching PREFERED_CHARSET.
    /// </summary>
    public static readonly Encoding DEFAULT_ENCODING = Encoding.UTF8;
  }
}

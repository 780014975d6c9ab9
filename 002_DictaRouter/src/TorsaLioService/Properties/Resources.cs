using System.IO;

namespace TorsaLioService.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// The audio written in place of a moved dictation for "magnet$" rules (a blank placeholder WAV).
        /// </summary>
        internal static byte[] dn20001
        {
            get
            {
                // Each read opens the resource anew and returns a new array, so a caller may
                // change its copy freely.
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("TorsaLioService.Properties.dn20001.wav"))
                using (var buffer = new MemoryStream())
                {
                    stream.CopyTo(buffer);
                    return buffer.ToArray();
                }
            }
        }
    }
}

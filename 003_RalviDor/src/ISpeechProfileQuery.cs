/*
 * COM-visible speech profile query record with a fixed Guid, holding the author, the e-mail
 * address, and the start and finish times.
 */
using static RalviDor.OSETasks;
using System;
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    [Guid("98723222-1D45-486E-B49D-E9B44D10D042")]
    public interface ISpeechProfileQuery
    {
        string AuthorName { get; set; }
        string EmailAddress { get; set; }
        DateTime Started { get; set; }
        DateTime Finished { get; set; }
        string[] DictationPaths { get; }
        /// <summary>
        /// DictationPaths is get-only, so the paths are set only through this method, with the
        /// array passed by ref.
        /// </summary>
        void SetDictationPaths(ref string[] value);
    }
}

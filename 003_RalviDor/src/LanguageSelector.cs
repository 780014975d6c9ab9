/*
 * Switches the UI language of the current thread and of threads that have no UI culture of their
 * own, and can switch it back. The first valid set of Language takes a snapshot of the cultures in
 * force. RestoreLanguage puts back that snapshot, so it does nothing until a valid language has
 * been set.
 */
using System;
using System.Threading;
using System.Globalization;

namespace RalviDor
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class LanguageSelector : ILanguageSelector
    {
        private CultureInfo originalCulture;
        private CultureInfo originalUICulture;
        private CultureInfo originalDefaultThreadUICulture;
        /// <summary>
        /// A separate flag is needed because the saved default UI culture may itself be null, so a
        /// null check cannot tell whether it was captured.
        /// </summary>
        private Boolean originalDefaultThreadUICultureSet;

        public String Language
        {
            get
            {
                // This reads the current thread's UI culture, not the process default, so another
                // thread may report a different tag.
                return Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;
            }
            set
            {
                // Null or empty values are ignored and leave every culture unchanged.
                if (String.IsNullOrEmpty(value))
                {
                    // need a valid culture definition
                    return;
                }

                CultureInfo culture = null;
                try
                {
                    // A name that CultureInfo rejects throws here. The exception is swallowed, and
                    // the setter then changes nothing.
                    culture = new CultureInfo(value);
                }
                catch { }
                if (culture != null)
                {
                    // Each snapshot is taken only once, so later sets keep the cultures that
                    // existed before the first change.
                    if (this.originalCulture == null)
                    {
                        this.originalCulture = Thread.CurrentThread.CurrentCulture;
                    }
                    if (this.originalUICulture == null)
                    {
                        this.originalUICulture = Thread.CurrentThread.CurrentUICulture;
                    }
                    if (!this.originalDefaultThreadUICultureSet)
                    {
                        this.originalDefaultThreadUICulture = CultureInfo.DefaultThreadCurrentUICulture;
                        this.originalDefaultThreadUICultureSet = true;
                    }
                    Thread currentThread = Thread.CurrentThread;
                    CultureInfo defaultThreadUICulture = culture;
                    // The default reaches threads that have no UI culture of their own. The
                    // current thread is set directly, because the default does not change it.
                    CultureInfo.DefaultThreadCurrentUICulture = defaultThreadUICulture;
                    currentThread.CurrentUICulture = defaultThreadUICulture;
                }
            }
        }

        /// <summary>
        /// The snapshots are kept after restoring, so a later set and restore return to the same
        /// first cultures. CurrentCulture is never changed by the setter but is reset here as well.
        /// </summary>
        public void RestoreLanguage()
        {
            if (this.originalCulture != null)
            {
                Thread.CurrentThread.CurrentCulture = this.originalCulture;
            }
            if (this.originalUICulture != null)
            {
                Thread.CurrentThread.CurrentUICulture = this.originalUICulture;
            }
            if (this.originalDefaultThreadUICultureSet)
            {
                CultureInfo.DefaultThreadCurrentUICulture = this.originalDefaultThreadUICulture;
            }
        }


        public String LanguageGerman
        {
            get
            {
                return "de-DE";
            }
        }

        public string LanguageEnglish
        {
            get
            {
                return "en";
            }
        }
    }
}

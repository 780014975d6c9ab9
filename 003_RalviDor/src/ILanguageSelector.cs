/*
 * COM-visible language switch with a settable Language, a restore call, and read-only German and
 * English values.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public interface ILanguageSelector
    {
        string Language { get; set;  }
        void RestoreLanguage();

        string LanguageGerman { get; }
        string LanguageEnglish { get; }

    }
}

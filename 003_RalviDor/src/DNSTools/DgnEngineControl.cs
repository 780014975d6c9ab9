using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DNSTools
{
    /// <summary>
    /// Embedded interop types of the DNSTools type library that IDgnEngine.cs and Dragon.cs use:
    /// the engine's base interface, the coclass interface of the engine control
    /// (CLSID DE2DB781-BE83-11D1-A572-006008AAC4E2) and the string collection it returns.
    /// DgnEngineControl carries the GUID of its default interface IDgnEngine; the GUIDs of
    /// IDgnEngineControlAuto8 and DgnStrings are placeholders, not the type library's.
    /// </summary>
    [TypeIdentifier]
    [Guid("DE2DB782-BE83-11D1-A572-006008AAC4E2")]
    [ComImport]
    public interface IDgnEngineControlAuto8
    {
    }

    /// <summary>
    /// The scope and identifier tie this embedded interface to the type library's DgnEngineControl.
    /// That makes it type-equivalent to the same interface embedded by other assemblies.
    /// </summary>
    [TypeIdentifier("5C486340-2F92-11D1-A47C-00A024A3A678", "DNSTools.DgnEngineControl")]
    [Guid("E366EA73-A952-44C3-A448-72553BDA9EAE")]
    [ComImport]
    public interface DgnEngineControl : IDgnEngine
    {
    }

    [TypeIdentifier]
    [Guid("DE2DB786-BE83-11D1-A572-006008AAC4E2")]
    [ComImport]
    public interface DgnStrings : IEnumerable
    {
        /// <summary>
        /// Late-bound calls use dispatch id 1, so it has to stay as in the type library.
        /// </summary>
        [DispId(1)]
        int Count
        {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}

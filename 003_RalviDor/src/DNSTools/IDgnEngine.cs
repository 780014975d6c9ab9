/*
 * Declares a speech engine's COM interface so managed code can call it through runtime interop,
 * with each member reached by its DispId and strings marshalled as BSTRs. Speaker members take
 * names, but SpeakerSave and SpeakerClose take no argument, so they act on whatever speaker the
 * engine holds, such as one chosen with SpeakerTopicSelect.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DNSTools
{
    /// <summary>
    /// TypeIdentifier together with ComImport makes this a local interop type that the runtime
    /// treats as the same interface as any other declaration carrying this GUID.
    /// </summary>
    [TypeIdentifier]
    [Guid("E366EA73-A952-44C3-A448-72553BDA9EAE")]
    [ComImport]
    public interface IDgnEngine : IDgnEngineControlAuto8
    {
        /// <summary>
        /// InternalCall leaves the body to the runtime, which forwards the call to the COM object;
        /// the optional Flags VARIANT may be omitted by callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void Register([In][MarshalAs(UnmanagedType.Struct)][Optional] object Flags);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void UnRegister([In] bool LockServer);

        /// <summary>
        /// Returns the speaker names as a DgnStrings collection, marshalled as an interface
        /// pointer.
        /// </summary>
        [DispId(3)]
        DgnStrings Speakers
        {
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void SpeakerDelete([In][MarshalAs(UnmanagedType.BStr)] string SpeakerName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void SpeakerSave();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void TopicCreate([In][MarshalAs(UnmanagedType.BStr)] string Speaker, [In][MarshalAs(UnmanagedType.BStr)] string Topic, [In][MarshalAs(UnmanagedType.BStr)] string TopicBasedOn);

        [DispId(12)]
        DgnStrings BaseSpeakerModels
        {
            [DispId(12)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(13)]
        DgnStrings BaseTopicModels
        {
            [DispId(13)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(27)]
        bool SpeakerModified
        {
            [DispId(27)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(30)]
        void SpeakerTopicSelect([In][MarshalAs(UnmanagedType.BStr)] string Speaker, [In][MarshalAs(UnmanagedType.BStr)] string Topic);

        /// <summary>
        /// IndexerName turns the accessor into get_BaseSpeakerModelLanguage, matching
        /// get_BaseTopicModelLanguage; C# callers write engine[modelName] to get that model's
        /// language constant.
        /// </summary>
        [IndexerName("BaseSpeakerModelLanguage")]
        [DispId(204)]
        DgnLanguageConstants this[[In][MarshalAs(UnmanagedType.BStr)] string BaseSpeakerModel]
        {
            [DispId(204)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// This is a plain method because all indexers of a type must share one name, and this one
        /// would have the same string signature as the indexer above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(205)]
        DgnLanguageConstants get_BaseTopicModelLanguage([In][MarshalAs(UnmanagedType.BStr)] string BaseTopicModel);

        [DispId(209)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SpeakerExport([In][MarshalAs(UnmanagedType.BStr)] string SpeakerName, [In][MarshalAs(UnmanagedType.BStr)] string DestinationDirectory, [In][MarshalAs(UnmanagedType.Struct)][Optional] object Flags);

        [DispId(210)]
        string SpeakerDirectory
        {
            [DispId(210)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(210)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(212)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SpeakerClose();

        /// <summary>
        /// C# cannot declare a property that takes arguments, so the get and set halves of this
        /// DispId 221 property appear as two methods.
        /// </summary>
        [DispId(221)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_RoamingUserOption([In] DgnRoamingUserOptionConstants Option);

        [DispId(221)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_RoamingUserOption([In] DgnRoamingUserOptionConstants Option, [In][MarshalAs(UnmanagedType.Struct)] object Value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(235)]
        void SpeakerCreateWithDictationSourceEx([In][MarshalAs(UnmanagedType.BStr)] string SpeakerName, [In] DgnDictationSourceConstants DictationSource, [In][MarshalAs(UnmanagedType.BStr)] string BaseSpeakerModel);
    }
}

/*
 * COM interop declarations for the Windows Speech API voice. An SpVoice created with new speaks
 * text through Speak, lists installed voices via GetVoices, and switches voice and speaking rate
 * through its Voice and Rate properties. Calls go through COM dispatch IDs, and the runtime
 * supplies every member body.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;

namespace SpeechLib
{
    /// <summary>
    /// SpVoice below carries this same GUID, so both names refer to one COM interface.
    /// </summary>
    [Guid("269316D8-57BD-11D2-9EEE-00C04F797396")]
    [ComImport]
    [TypeIdentifier]
    public interface ISpeechVoice
    {
        /// <summary>
        /// Each DispId must match the COM interface's dispatch ID; changing one calls a different
        /// member.
        /// </summary>
        [DispId(2)]
        SpObjectToken Voice
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(2)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(2)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }

        [DispId(5)]
        int Rate
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(5)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(5)]
            [param: In]
            set;
        }

        /// <summary>
        /// Flags defaults to SVSFDefault (0), which is synchronous speech; flags combine with
        /// bitwise OR, e.g. SVSFlagsAsync | SVSFIsXML = 9.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int Speak([In][MarshalAs(UnmanagedType.BStr)] string Text, [In] SpeechVoiceSpeakFlags Flags = SpeechVoiceSpeakFlags.SVSFDefault);

        /// <summary>
        /// Empty attribute strings apply no filter, so by default all voice tokens are returned.
        /// </summary>
        [DispId(17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        ISpeechObjectTokens GetVoices([In][MarshalAs(UnmanagedType.BStr)] string RequiredAttributes = "", [In][MarshalAs(UnmanagedType.BStr)] string OptionalAttributes = "");
    }

    [DefaultMember("Item")]
    [Guid("9285B776-2E7B-4BC0-B53E-580EB6FA967F")]
    [ComImport]
    [TypeIdentifier]
    public interface ISpeechObjectTokens : IEnumerable
    {
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        SpObjectToken Item([In] int Index);

    }

    /// <summary>
    /// TypeIdentifier with this scope and name lets the runtime treat this local enum as equivalent
    /// to the interop library's type.
    /// </summary>
    [TypeIdentifier("c866ca3a-32f7-11d2-9602-00c04f8ee628", "SpeechLib.SpeechVoiceSpeakFlags")]
    public enum SpeechVoiceSpeakFlags
    {
        /// <summary>
        /// The masks group the single-bit flags: SVSFParseMask 384 = 128|256, SVSFVoiceMask 511
        /// covers every bit from 1 to 256, and SVSFUnusedFlags -512 is the complement of 511.
        /// SVSFParseAutodetect shares the value 0 with SVSFDefault.
        /// </summary>
        SVSFDefault = 0,
        SVSFlagsAsync = 1,
        SVSFPurgeBeforeSpeak = 2,
        SVSFIsFilename = 4,
        SVSFIsXML = 8,
        SVSFIsNotXML = 16,
        SVSFPersistXML = 32,
        SVSFNLPSpeakPunc = 64,
        SVSFParseSapi = 128,
        SVSFParseSsml = 256,
        SVSFParseAutodetect = 0,
        SVSFNLPMask = 64,
        SVSFParseMask = 384,
        SVSFVoiceMask = 511,
        SVSFUnusedFlags = -512
    }

    /// <summary>
    /// A SAPI object token (here: a voice), as GetVoices hands it back and ISpeechVoice.Voice takes it.
    /// </summary>
    [Guid("C74A3ADC-B727-4500-A84A-B526721C8B8C")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface SpObjectToken
    {
    }

    /// <summary>
    /// The SAPI voice; <c>new SpVoice()</c> creates the COM class SpVoiceClass.
    /// </summary>
    [Guid("269316D8-57BD-11D2-9EEE-00C04F797396")]
    [ComImport]
    [CoClass(typeof(SpVoiceClass))]
    public interface SpVoice : ISpeechVoice
    {
    }

    /// <summary>
    /// Exposes no class interface; callers reach it through SpVoice, whose CoClass attribute points
    /// here.
    /// </summary>
    [Guid("96749377-3391-11D2-9EE3-00C04F797396")]
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    public class SpVoiceClass
    {
    }
}

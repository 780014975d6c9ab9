/*
 * Enumerations of numeric constants for a COM dictation API: languages, dictation audio sources,
 * registration options and roaming-user options. Each enum is marked with TypeIdentifier, so the
 * runtime can treat it as equivalent to the COM type with the same scope GUID and identifier. Only
 * the numeric values cross the COM boundary, so changing a value, or the member order of an
 * implicitly numbered enum, changes what the other side receives.
 */
using System.Runtime.InteropServices;

namespace DNSTools
{
    [TypeIdentifier("5C486340-2F92-11D1-A47C-00A024A3A678", "DNSTools.DgnLanguageConstants")]
      public enum DgnLanguageConstants 
    {	
       /// <summary>
       /// Values are explicit. Every English member shares the low byte 0x09 of dgnlangEnglish, and
       /// both Spanish variants share the low byte 0x0A of dgnlangSpanish.
       /// </summary>
       dgnlangEnglish = 0x0009 /*LANG_ENGLISH*/, 
	     dgnlangUSEnglish = 0x0409,
	     dgnlangUKEnglish = 0x0809, 
	     dgnlangAustralianEnglish = 0x0C09,
       dgnlangIndianEnglish = 0XF009,
       dgnlangSingaporeanEnglish = 0XF409,            
       dgnlangCanadianEnglish = 0xf809,
	     dgnlangFrench = 0x040c /*LANG_FRENCH*/,          
       dgnlangItalian = 0x0410 /*LANG_ITALIAN*/,
	     dgnlangGerman = 0x0407 /*LANG_GERMAN*/, 
			 dgnlangSpanish = 0x040A,
			 dgnlangCastilianSpanish = 0xF00A,
			 dgnlangLatinAmericanSpanish = 0xF40A,
	     dgnlangDutch = 0x0413 /*LANG_DUTCH*/   , 
       dgnlangJapanese = 0x0411 /*LANG_JAPANESE*/,
	     dgnlangPortuguese = 0x0416 /*LANG_PORTUGUESE*/ 
    } ;

    [TypeIdentifier("5C486340-2F92-11D1-A47C-00A024A3A678", "DNSTools.DgnDictationSourceConstants")]
    public enum DgnDictationSourceConstants
    {	 
      /// <summary>
      /// Numbering is explicit and not contiguous: no member has the value 3 or 9, so a member's
      /// value cannot be derived from its position.
      /// </summary>
      dgndictsrcMicrophoneMicIn = 0x0,   
      dgndictsrcMicrophoneLineIn = 0x1, 
      dgndictsrcMicrophoneUsb = 0x2,
      dgndictsrcRecorderGeneric = 0x4,	
      dgndictsrcRecorderSony = 0x5,
      dgndictsrcRecorderOlympus = 0x6,
      dgndictsrcRecorderSonyCX = 0x7,
      dgndictsrcWaveFiles = 0x8,
      dgndictsrcMicrophoneFarField = 0xa,
      dgndictsrcRecorderPanasonicRr = 0xb,
      dgndictsrcRecorderIpaq = 0xC,
      dgndictsrcMicrophoneFarFieldLineIn= 0xD,
      dgndictsrcMicrophoneFarFieldUsb=0xE,
      dgndictsrcMicrophoneFarFieldAndrea=0xf,
      dgndictsrcTelephony=16,
      dgndictsrcMicrophoneBluetooth=17,
      dgndictsrcMicrophonePowerMicII=18,
      dgndictsrcMicrophonePowerMicI=19,
     dgndictsrcMicrophoneSmartphone = 20,
     dgndictsrcRecorderSmartphone = 21,
     dgndictsrcBuiltInMic=22,
     dgndictsrcBluetoothEnhanced=23
    } ;


    // ComEnums
    [TypeIdentifier("5C486340-2F92-11D1-A47C-00A024A3A678", "DNSTools.DgnRegisterConstants")]
    public enum DgnRegisterConstants
    {	
       /// <summary>
       /// The non-zero members are single bits 1, 2 and 4, so combinations made with OR stay
       /// distinct; dgnregNone is 0.
       /// </summary>
       dgnregNone=0,
       dgnregGlobalCM=1,
       dgnregAltListSeparator=2,
       dgnregNoTrayMic=4
    };

    [TypeIdentifier("5C486340-2F92-11D1-A47C-00A024A3A678", "DNSTools.DgnRoamingUserOptionConstants")]
    public enum DgnRoamingUserOptionConstants
    {	
      /// <summary>
      /// No values are given, so members take 0 through 14 in declaration order; inserting or
      /// reordering a member shifts every later value.
      /// </summary>
      dgnruoptionRoamingUserOn,
      dgnruoptionMasterUserDirectory,
      dgnruoptionLocalCacheDirectory,
      dgnruoptionCopyLogToMaster,
      dgnruoptionLimitedNetworkTraffic,
      dgnruoptionRestrictLocalUserAccess,
      dgnruoptionDoNotCopyDraFiles,
      dgnruoptionAudioSettingsOverride,
      dgnruoptionAlwaysBreakLock,
      dgnruoptionDisableCaching,
      dgnruoptionCopyAcousticAlways,
      dgnruoptionMaxContainerSizeMb,
      dgnruoptionIncorporateVocDelta,
      dgnruoptionInspectVocDelta,
      dgnruoptionRoamingUserSupported
    } ;
}

/*
 * Gives the program typed access to its INI settings: each public property maps to one key in the
 * registry built by the static constructor, which records the key's kind, default text, section
 * and two routing flags. Every read and write looks its key up in that registry and picks one of
 * three Ini files, each opened on first use. Central keys use DNMCF.ini under NetzPath in section
 * CENTPARAM. Shared keys, and all other keys while per-user profiles are off, use the shared
 * ValreRia.ini; the rest use the per-user ValreRia.ini under the application-data folder. The
 * profile flag is read once and cached until RefreshCachedInfrastructure clears it, and some
 * getters add fallbacks or write values back as a side effect.
 */
using static RalviDor.Encryption;
using RalviDor.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;

namespace RalviDor
{
	public static class ValreRiaIni
	{
		public const string SCLIPMAIL = "_sclipmail";
		/// <summary>
		/// DNSCLIP is the subfolder name that GetDNSclipFolder appends to LocalBasePath.
		/// </summary>
		public const string DNSCLIP = "_dnsclip";
		public const string SILHOUETTE = "Fotorahmen_87x112.png";

		/// <summary>
		/// Cached result of the first UserProfile read; null means not read yet, and userProfile
		/// then reads the setting to fill it. Only RefreshCachedInfrastructure resets it, so
		/// changing UserProfile does not reroute reads and writes until that call.
		/// </summary>
		private static bool? _userProfile = null;
		/// <summary>
		/// Created on first use by sharedIni, centralIni and userIni. RefreshCachedInfrastructure
		/// also drops _centralIni so a changed NetzPath takes effect; the other two stay for the
		/// life of the process.
		/// </summary>
		private static Ini _sharedIni = null;
		private static Ini _centralIni = null;
		private static Ini _userIni = null;
		/// <summary>
		/// Key registry filled once by the static constructor. Every reader and writer indexes it
		/// directly, so a key that is not registered throws KeyNotFoundException rather than
		/// falling back to anything.
		/// </summary>
		private static Dictionary<string, ValreRiaIniEntry> entries;

		/// <summary>
		/// ValreRia.ini names both the shared file and the per-user copy; DNMCF.ini is the central
		/// file looked up inside the NetzPath folder.
		/// </summary>
		private const string ValreRiaIniFilename = "ValreRia.ini";
		private const string DNMCFIniFilename = "DNMCF.ini";

        /// <summary>
        /// Both Olympus flags are registered in the DNDevices section rather than DN2000 and
        /// default to off.
        /// </summary>
        public static bool OlympusDS330
        {
            get { return ReadBool("OLYMPUSDS330"); }
            set { Write("OLYMPUSDS330", value); }
        }

        public static bool OlympusDS3000
        {
            get { return ReadBool("OLYMPUSDS3000"); }
            set { Write("OLYMPUSDS3000", value); }
        }

        public static string GetExternMobileDevice
        {
            get { return ReadString("GetExternMobileDevice"); }
            set { Write("GetExternMobileDevice", value); }
        }

        /// <summary>
        /// Returns the _dnsclip folder beneath LocalBasePath, or null when LocalBasePath does not
        /// exist on disk; the _dnsclip folder itself is neither checked nor created. LocalBasePath
        /// is read twice, and each read can write a default back, see its getter.
        /// </summary>
        public static string GetDNSclipFolder()
        {
            if (Directory.Exists(LocalBasePath))
            {
                string DNSClipFolder = Path.Combine(LocalBasePath, DNSCLIP);
                // Collapses the doubled backslash that Path.Combine leaves when LocalBasePath
                // already ends in a separator plus a stray one, e.g. C:\Diktat\\ joined with
                // _dnsclip gives C:\Diktat\\_dnsclip, which becomes C:\Diktat\_dnsclip. The first
                // character is held aside so a UNC prefix survives: for \\srv\share the remainder
                // starts with a single backslash and is left alone.
                DNSClipFolder = DNSClipFolder.Substring(0, 1) + DNSClipFolder.Substring(1).Replace("\\\\", "\\");
                return DNSClipFolder;
            }
            return null;
        }

        public static int AboLizenzModell
		{
			get
			{
				return ReadInt("AboLizenzModell");
			}
			set
			{
				Write("AboLizenzModell", value);
			}
		}

		public static bool AktenKurzBez
		{
			get
			{
				return ReadBool("AktenKurzBez");
			}
			set
			{
				Write("AktenKurzBez", value);
			}
		}

		/// <summary>
		/// Central key: reads come from CENTPARAM in the central file, while a write also stores
		/// the value in DN2000 of the local file, which reads of this key then never consult.
		/// </summary>
		public static bool AlternativeTabEOL
		{
			get
			{
				return ReadBool("AlternativeTabEOL");
			}
			set
			{
				Write("AlternativeTabEOL", value);
			}
		}

		public static bool AlwAutoMail
		{
			get
			{
				return ReadBool("AlwAutoMail");
			}
			set
			{
				Write("AlwAutoMail", value);
			}
		}

		public static bool AlwAutoTypist
		{
			get
			{
				return ReadBool("AlwAutoTypist");
			}
			set
			{
				Write("AlwAutoTypist", value);
			}
		}

		/// <summary>
		/// The registered default "*" acts as a marker for the derived folder
		/// LocalPath\Media\Audio; any other stored text, including an empty string, is returned
		/// unchanged.
		/// </summary>
		public static string AudioMediaPath
		{
			get
			{
				string AudioMediaPath = ReadString("AudioMediaPath");
				if (AudioMediaPath != "*")
				{
					return AudioMediaPath;
				}
				AudioMediaPath = LocalPath;
				// With no LocalPath there is nothing to anchor the derived folder to, so an empty
				// string is returned rather than a relative Media\Audio path.
				if (!string.IsNullOrEmpty(AudioMediaPath))
				{
					return Path.Combine(AudioMediaPath, "Media", "Audio");
				}
				return "";
			}
			set
			{
				Write("AudioMediaPath", value);
			}
		}

		/// <summary>
		/// Stored scrambled by EncodeStoreProduct. The getter yields 0 for any stored number that
		/// fails DecodeStoreProduct's self-check, including the raw registered default 0.
		/// </summary>
		public static int AutoActivateCentralProducts
		{
			get
			{
				return ValreRiaIni.DecodeStoreProduct(ValreRiaIni.ReadInt("AutoActivateCentralProducts"));
			}
			set
			{
				Write("AutoActivateCentralProducts", ValreRiaIni.EncodeStoreProduct(value));
			}
		}

		public static bool AutoLoadBGSRDra
		{
			get
			{
				return ReadBool("AutoLoadBGSRDra");
			}
			set
			{
				Write("AutoLoadBGSRDra", value);
			}
		}

		/// <summary>
		/// Registered in the DNImport section, like AutoMail, AutoSelectedTypist, DNDelWoQ and
		/// ImportEOL below.
		/// </summary>
		public static bool AutoImport
		{
			get
			{
				return ReadBool("AutoImport");
			}
			set
			{
				Write("AutoImport", value);
			}
		}

		public static string AutoWriteOneUser
		{
			get
			{
				return ReadString("AutoWriteOneUser");
			}
			set
			{
				Write("AutoWriteOneUser", value);
			}
		}

		public static string AutoMail
		{
			get
			{
				return ReadString("AutoMail");
			}
			set
			{
				Write("AutoMail", value);
			}
		}

		/// <summary>
		/// Defaults to on, as do AutoSyncNet, AutoWrite and AWChatNewMessage.
		/// </summary>
		public static bool AutoRefreshTree
		{
			get
			{
				return ReadBool("AutoRefreshTree");
			}
			set
			{
				Write("AutoRefreshTree", value);
			}
		}

		public static string AutoSelectedTypist
		{
			get
			{
				return ReadString("AutoSelectedTypist");
			}
			set
			{
				Write("AutoSelectedTypist", value);
			}
		}

		public static bool AutoSyncNet
		{
			get
			{
				return ReadBool("AutoSyncNet");
			}
			set
			{
				Write("AutoSyncNet", value);
			}
		}

		public static bool AutoWrite
		{
			get
			{
				return ReadBool("AutoWrite");
			}
			set
			{
				Write("AutoWrite", value);
			}
		}

		public static bool AWChatNewMessage
		{
			get
			{
				return ReadBool("AWChatNewMessage");
			}
			set
			{
				Write("AWChatNewMessage", value);
			}
		}

		public static bool BackupNet
		{
			get
			{
				return ReadBool("BackupNet");
			}
			set
			{
				Write("BackupNet", value);
			}
		}

		/// <summary>
		/// Defaults to 50 and serves as the example fallback in ReadInt when the stored text does
		/// not parse.
		/// </summary>
		public static int BackupNetMax
		{
			get
			{
				return ReadInt("BackupNetMax");
			}
			set
			{
				Write("BackupNetMax", value);
			}
		}

		/// <summary>
		/// Returns the configured backup folder with a trailing backslash. When that is empty or
		/// missing on disk, it returns LocalBasePath\backup\ if that folder exists; otherwise the
		/// configured text comes back unchanged, which may be empty or a folder that does not
		/// exist.
		/// </summary>
		public static string BackupNetPath
		{
			get
			{
				string BackupNetPath = ReadString("BackupNetPath");
				if (BackupNetPath != "" && !BackupNetPath.EndsWith("\\"))
				{
					BackupNetPath += "\\";
				}
				if (BackupNetPath == "" || !Directory.Exists(BackupNetPath))
				{
					// Reads the raw LocalBasePath key, not the LocalBasePath property, so
					// %username% is not expanded and no default folder is created here. With an
					// empty stored value the check below runs against a relative backup\ path.
					string LocalBasePath = ReadString("LocalBasePath");
					if (LocalBasePath != "" && !LocalBasePath.EndsWith("\\"))
					{
						LocalBasePath += "\\";
					}
					if (Directory.Exists(LocalBasePath + "backup\\"))
					{
						BackupNetPath = LocalBasePath + "backup\\";
					}
				}
				return BackupNetPath;
			}
			set
			{
				Write("BackupNetPath", value);
			}
		}

		public static int BGSREngine
		{
			get
			{
				return ReadInt("BGSREngine");
			}
			set
			{
				Write("BGSREngine", value);
			}
		}

		public static string Capture
		{
			get
			{
				return ReadString("Capture");
			}
			set
			{
				Write("Capture", value);
			}
		}

		/// <summary>
		/// Central key, so it is read from the CENTPARAM section of DNMCF.ini; writes also go to
		/// the local DN2000 section.
		/// </summary>
		public static string CentralFENBETECRegistrationCode
		{
			get
			{
				return ReadString("CentralFENBETECRegistrationCode");
			}
			set
			{
				Write("CentralFENBETECRegistrationCode", value);
			}
		}

		public static bool ChannelDESyncActivated
		{
			get
			{
				return ReadBool("ChannelDESyncActivated");
			}
			set
			{
				Write("ChannelDESyncActivated", value);
			}
		}

		public static bool ChannelEMailActivated
		{
			get
			{
				return ReadBool("ChannelEMailActivated");
			}
			set
			{
				Write("ChannelEMailActivated", value);
			}
		}

		public static bool ChannelWLANActivated
		{
			get
			{
				return ReadBool("ChannelWLANActivated");
			}
			set
			{
				Write("ChannelWLANActivated", value);
			}
		}

		/// <summary>
		/// Reports active only while the IRC option is also visible, so hiding the option turns the
		/// channel off for readers without changing its stored value.
		/// </summary>
		public static bool ChannelIRCActivated
		{
			get
			{
				return ReadBool("ChannelIRCActivated") && ValreRiaIni.ChannelIRCOptionVisible;
			}
			set
			{
				Write("ChannelIRCActivated", value);
			}
		}

		public static bool ChannelIRCOptionVisible
		{
			get
			{
				return ReadBool("ChannelIRCOptionVisible");
			}
			set
			{
				Write("ChannelIRCOptionVisible", value);
			}
		}

		/// <summary>
		/// ChPath1 to ChPath5 share one registration under the base key ChPath in the DNChart
		/// section; the index is appended only to the stored key, so this property reads ChPath1
		/// and ChPath3 reads ChPath3.
		/// </summary>
		public static string ChPath1
		{
			get
			{
				return ReadStringWithIndex("ChPath", 1);
			}
			set
			{
				WriteStringWithIndex("ChPath", value, 1);
			}
		}

		public static string ChPath2
		{
			get
			{
				return ReadStringWithIndex("ChPath", 2);
			}
			set
			{
				WriteStringWithIndex("ChPath", value, 2);
			}
		}

		public static string ChPath3
		{
			get
			{
				return ReadStringWithIndex("ChPath", 3);
			}
			set
			{
				WriteStringWithIndex("ChPath", value, 3);
			}
		}

		public static string ChPath4
		{
			get
			{
				return ReadStringWithIndex("ChPath", 4);
			}
			set
			{
				WriteStringWithIndex("ChPath", value, 4);
			}
		}

		public static string ChPath5
		{
			get
			{
				return ReadStringWithIndex("ChPath", 5);
			}
			set
			{
				WriteStringWithIndex("ChPath", value, 5);
			}
		}

		/// <summary>
		/// Same indexed scheme as ChPath: the stored keys ChartTypist1 to ChartTypist5 live in
		/// DNChart and share one empty default.
		/// </summary>
		public static string ChartTypist1
		{
			get
			{
				return ReadStringWithIndex("ChartTypist", 1);
			}
			set
			{
				WriteStringWithIndex("ChartTypist", value, 1);
			}
		}

		public static string ChartTypist2
		{
			get
			{
				return ReadStringWithIndex("ChartTypist", 2);
			}
			set
			{
				WriteStringWithIndex("ChartTypist", value, 2);
			}
		}

		public static string ChartTypist3
		{
			get
			{
				return ReadStringWithIndex("ChartTypist", 3);
			}
			set
			{
				WriteStringWithIndex("ChartTypist", value, 3);
			}
		}

		public static string ChartTypist4
		{
			get
			{
				return ReadStringWithIndex("ChartTypist", 4);
			}
			set
			{
				WriteStringWithIndex("ChartTypist", value, 4);
			}
		}

		public static string ChartTypist5
		{
			get
			{
				return ReadStringWithIndex("ChartTypist", 5);
			}
			set
			{
				WriteStringWithIndex("ChartTypist", value, 5);
			}
		}

		public static string ChiffreID
		{
			get
			{
				return ReadString("ChiffreID");
			}
			set
			{
				Write("ChiffreID", value);
			}
		}

		public static bool ClipWriterKeyboard
		{
			get
			{
				return ReadBool("ClipWriterKeyboard");
			}
			set
			{
				Write("ClipWriterKeyboard", value);
			}
		}

		/// <summary>
		/// ColColumn1 and ColColumn2 are central keys, read from CENTPARAM in the central file.
		/// </summary>
		public static string ColColumn1
		{
			get
			{
				return ReadString("ColColumn1");
			}
			set
			{
				Write("ColColumn1", value);
			}
		}

		public static string ColColumn2
		{
			get
			{
				return ReadString("ColColumn2");
			}
			set
			{
				Write("ColColumn2", value);
			}
		}

		/// <summary>
		/// Registered in the DNGrid section.
		/// </summary>
		public static string ColFiles
		{
			get
			{
				return ReadString("ColFiles");
			}
			set
			{
				Write("ColFiles", value);
			}
		}

		public static bool CompressSend
		{
			get
			{
				return ReadBool("CompressSend");
			}
			set
			{
				Write("CompressSend", value);
			}
		}

		public static bool ConferenceRecord
		{
			get
			{
				return ReadBool("ConferenceRecord");
			}
			set
			{
				Write("ConferenceRecord", value);
			}
		}

		public static string ConferenceSplitingTime
		{
			get
			{
				return ReadString("ConferenceSplitingTime");
			}
			set
			{
				Write("ConferenceSplitingTime", value);
			}
		}

		public static bool ContactWindow
		{
			get
			{
				return ReadBool("ContactWindow");
			}
			set
			{
				Write("ContactWindow", value);
			}
		}

		/// <summary>
		/// Central key; WithCirculate also depends on it and reads as false whenever this is off.
		/// </summary>
		public static bool CorrectionWay
		{
			get
			{
				return ReadBool("CorrectionWay");
			}
			set
			{
				Write("CorrectionWay", value);
			}
		}

		public static bool CreateDNMobile
		{
			get
			{
				return ReadBool("CreateDNMobile");
			}
			set
			{
				Write("CreateDNMobile", value);
			}
		}

		public static bool CreateUserFolder
		{
			get
			{
				return ReadBool("CreateUserFolder");
			}
			set
			{
				Write("CreateUserFolder", value);
			}
		}

		/// <summary>
		/// Central key that defaults to on.
		/// </summary>
		public static bool CurrentUserModel
		{
			get
			{
				return ReadBool("CurrentUserModel");
			}
			set
			{
				Write("CurrentUserModel", value);
			}
		}

		public static int DebugModeLong
		{
			get
			{
				return ReadInt("DebugModeLong");
			}
			set
			{
				Write("DebugModeLong", value);
			}
		}

		public static int DeleteLogsAfterMonths
		{
			get
			{
				return ReadInt("DeleteLogsAfterMonths");
			}
			set
			{
				Write("DeleteLogsAfterMonths", value);
			}
		}

		/// <summary>
		/// DelFinishedDic, DelFinishedDicInDays (default 10) and DelSendedDicInMonths (default -1)
		/// are all central keys.
		/// </summary>
		public static bool DelFinishedDic
		{
			get
			{
				return ReadBool("DelFinishedDic");
			}
			set
			{
				Write("DelFinishedDic", value);
			}
		}

		public static int DelFinishedDicInDays
		{
			get
			{
				return ReadInt("DelFinishedDicInDays");
			}
			set
			{
				Write("DelFinishedDicInDays", value);
			}
		}

		public static bool DeleteOwnerFolder
		{
			get
			{
				return ReadBool("DeleteOwnerFolder");
			}
			set
			{
				Write("DeleteOwnerFolder", value);
			}
		}

		public static int DelSendedDicInMonths
		{
			get
			{
				return ReadInt("DelSendedDicInMonths");
			}
			set
			{
				Write("DelSendedDicInMonths", value);
			}
		}

		/// <summary>
		/// Stored as text and converted by EMailSettingsDialog in both directions, so the stored
		/// form is whatever ImapEncryptionToString produces; the registered default is empty.
		/// </summary>
		public static IMAPEncryption DeSyncIMAPSSL
		{
			get
			{
				return EMailSettingsDialog.ParseImapEncryption(ReadString("DeSyncIMAPSSL"));
			}
			set
			{
				Write("DeSyncIMAPSSL", EMailSettingsDialog.ImapEncryptionToString(value));
			}
		}

		public static string DeSyncPath
		{
			get
			{
				return ReadString("DeSyncPath");
			}
			set
			{
				Write("DeSyncPath", value);
			}
		}

		public static int DeSyncPortPOP3
		{
			get
			{
				return ReadInt("DeSyncPortPOP3");
			}
			set
			{
				Write("DeSyncPortPOP3", value);
			}
		}

		public static int DeSyncPortSMTP
		{
			get
			{
				return ReadInt("DeSyncPortSMTP");
			}
			set
			{
				Write("DeSyncPortSMTP", value);
			}
		}

		/// <summary>
		/// The registered default is the text "0", which ParseSmtpEncryption turns into the enum
		/// value the getter returns.
		/// </summary>
		public static SMTPEncryption DeSyncSSL
		{
			get
			{
				return EMailSettingsDialog.ParseSmtpEncryption(ReadString("DeSyncSSL"));
			}
			set
			{
				Write("DeSyncSSL", EMailSettingsDialog.SmtpEncryptionToString(value));
			}
		}

		public static string DeSyncSMTPAuthMethods
		{
			get
			{
				return ReadString("DeSyncSMTPAuthMethods");
			}
			set
			{
				Write("DeSyncSMTPAuthMethods", value);
			}
		}

		public static string DeSyncThisName
		{
			get
			{
				return ReadString("DeSyncThisName");
			}
			set
			{
				Write("DeSyncThisName", value);
			}
		}

		public static bool DeSyncUseExchange
		{
			get
			{
				return ReadBool("DeSyncUseExchange");
			}
			set
			{
				Write("DeSyncUseExchange", value);
			}
		}

		public static string DeSyncYourAccountName
		{
			get
			{
				return ReadString("DeSyncYourAccountName");
			}
			set
			{
				Write("DeSyncYourAccountName", value);
			}
		}

		/// <summary>
		/// Kept encrypted under the separate key DeSyncYourAccountPasswordEnc. Reading an absent or
		/// empty value returns the registered default without calling Decrypt, and every write goes
		/// through Encrypt.
		/// </summary>
		public static string DeSyncYourAccountPassword
		{
			get
			{
				return ReadDecryptedString("DeSyncYourAccountPasswordEnc");
			}
			set
			{
				WriteEncrypted("DeSyncYourAccountPasswordEnc", value);
			}
		}

		public static string DeSyncYourEMailAdress
		{
			get
			{
				return ReadString("DeSyncYourEMailAdress");
			}
			set
			{
				Write("DeSyncYourEMailAdress", value);
			}
		}

		public static string DeSyncYourIMAPName
		{
			get
			{
				return ReadString("DeSyncYourIMAPName");
			}
			set
			{
				Write("DeSyncYourIMAPName", value);
			}
		}

		public static string DeSyncYourPOPServer
		{
			get
			{
				return ReadString("DeSyncYourPOPServer");
			}
			set
			{
				Write("DeSyncYourPOPServer", value);
			}
		}

		public static string DeSyncYourSMTPName
		{
			get
			{
				return ReadString("DeSyncYourSMTPName");
			}
			set
			{
				Write("DeSyncYourSMTPName", value);
			}
		}

		public static string DeSyncYourSMTPServer
		{
			get
			{
				return ReadString("DeSyncYourSMTPServer");
			}
			set
			{
				Write("DeSyncYourSMTPServer", value);
			}
		}

		public static bool DesyWLAN
		{
			get
			{
				return ReadBool("DesyWLAN");
			}
			set
			{
				Write("DesyWLAN", value);
			}
		}

		public static bool DgnMultiSingle
		{
			get
			{
				return ReadBool("DgnMultiSingle");
			}
			set
			{
				Write("DgnMultiSingle", value);
			}
		}

		public static bool DictaPadYellowPointer
		{
			get
			{
				return ReadBool("DictaPadYellowPointer");
			}
			set
			{
				Write("DictaPadYellowPointer", value);
			}
		}

		public static bool DictationBuffering
		{
			get
			{
				return ReadBool("DictationBuffering");
			}
			set
			{
				Write("DictationBuffering", value);
			}
		}

		public static bool DictationFootswitch
		{
			get
			{
				return ReadBool("DictationFootswitch");
			}
			set
			{
				Write("DictationFootswitch", value);
			}
		}

		public static bool DictationGridToolTip
		{
			get
			{
				return ReadBool("DictationGridToolTip");
			}
			set
			{
				Write("DictationGridToolTip", value);
			}
		}

		/// <summary>
		/// Central key, like DontViewLockedDir and DontViewStop.
		/// </summary>
		public static bool DictationWorkList
		{
			get
			{
				return ReadBool("DictationWorkList");
			}
			set
			{
				Write("DictationWorkList", value);
			}
		}

		/// <summary>
		/// Registered in the ValreRia2000 section rather than DN2000, as are AudioMediaPath,
		/// IsPlayer and WeTalkCorrepondencePath.
		/// </summary>
		public static bool DisableInternetUpdate
		{
			get
			{
				return ReadBool("DisableInternetUpdate");
			}
			set
			{
				Write("DisableInternetUpdate", value);
			}
		}

		public static bool DistributeUserPhotoViaEmail
		{
			get
			{
				return ReadBool("DistributeUserPhotoViaEmail");
			}
			set
			{
				Write("DistributeUserPhotoViaEmail", value);
			}
		}

		public static bool DNDelWoQ
		{
			get
			{
				return ReadBool("DNDelWoQ");
			}
			set
			{
				Write("DNDelWoQ", value);
			}
		}

		/// <summary>
		/// Registered as a bool. The readers ignore the registered kind, so this view is true for
		/// any stored text other than empty or 0.
		/// </summary>
		public static bool DNFrameworkDevices
		{
			get
			{
				return ReadBool("DNFrameworkDevices");
			}
			set
			{
				Write("DNFrameworkDevices", value);
			}
		}

		/// <summary>
		/// Reads and writes the same DNFrameworkDevices key as the boolean property above, exposing
		/// the raw text.
		/// </summary>
		public static string DNFrameworkDevices_Value
		{
			get
			{
				return ReadString("DNFrameworkDevices");
			}
			set
			{
				Write("DNFrameworkDevices", value);
			}
		}

		public static int DNFrameworkDevicesBetaMode
		{
			get
			{
				return ReadInt("DNFrameworkDevicesBetaMode");
			}
			set
			{
				Write("DNFrameworkDevicesBetaMode", value);
			}
		}

		public static string DNHELPPATH
		{
			get
			{
				return ReadString("DNHELPPATH");
			}
			set
			{
				Write("DNHELPPATH", value);
			}
		}

		public static bool DNMobile
		{
			get
			{
				return ReadBool("DNMobile");
			}
			set
			{
				Write("DNMobile", value);
			}
		}

		/// <summary>
		/// Compared with NetBasePath by PurgeOwnerRelatedData and then deleted by it.
		/// </summary>
		public static string DNMobilePath
		{
			get
			{
				return ReadString("DNMobilePath");
			}
			set
			{
				Write("DNMobilePath", value);
			}
		}

		public static bool DNTreeLeft
		{
			get
			{
				return ReadBool("DNTreeLeft");
			}
			set
			{
				Write("DNTreeLeft", value);
			}
		}

		public static bool DontShowBittorrentMsgAgain
		{
			get
			{
				return ReadBool("DontShowBittorrentMsgAgain");
			}
			set
			{
				Write("DontShowBittorrentMsgAgain", value);
			}
		}

		public static bool DontShowDNMailIntroAgain
		{
			get
			{
				return ReadBool("DontShowDNMailIntroAgain");
			}
			set
			{
				Write("DontShowDNMailIntroAgain", value);
			}
		}

		public static bool DontShowDNMobileIntroAgain
		{
			get
			{
				return ReadBool("DontShowDNMobileIntroAgain");
			}
			set
			{
				Write("DontShowDNMobileIntroAgain", value);
			}
		}

		/// <summary>
		/// Passes 4096 as the length argument to IniReadValue, where the plain string readers pass
		/// 0; ShowAsStandard does the same.
		/// </summary>
		public static string DontShowFolders
		{
			get
			{
				return ReadStringLength("DontShowFolders", 4096);
			}
			set
			{
				Write("DontShowFolders", value);
			}
		}

		public static bool DontShowKnowHowAgain
		{
			get
			{
				return ReadBool("DontShowKnowHowAgain");
			}
			set
			{
				Write("DontShowKnowHowAgain", value);
			}
		}

		public static bool DontShowKnowHowNewGridAgain
		{
			get
			{
				return ReadBool("DontShowKnowHowNewGridAgain");
			}
			set
			{
				Write("DontShowKnowHowNewGridAgain", value);
			}
		}

		public static bool DontShowKnowHowNewTreeAgain
		{
			get
			{
				return ReadBool("DontShowKnowHowNewTreeAgain");
			}
			set
			{
				Write("DontShowKnowHowNewTreeAgain", value);
			}
		}

		public static bool DontShowSendAutomaticallyMsgAgain
		{
			get
			{
				return ReadBool("DontShowSendAutomaticallyMsgAgain");
			}
			set
			{
				Write("DontShowSendAutomaticallyMsgAgain", value);
			}
		}

		public static bool DontShowSendManuallyMsgAgain
		{
			get
			{
				return ReadBool("DontShowSendManuallyMsgAgain");
			}
			set
			{
				Write("DontShowSendManuallyMsgAgain", value);
			}
		}

		public static bool DontShowUrgentMsgReceived
		{
			get
			{
				return ReadBool("DontShowUrgentMsgReceived");
			}
			set
			{
				Write("DontShowUrgentMsgReceived", value);
			}
		}

		public static bool DontViewLockedDir
		{
			get
			{
				return ReadBool("DontViewLockedDir");
			}
			set
			{
				Write("DontViewLockedDir", value);
			}
		}

		public static bool DontViewStop
		{
			get
			{
				return ReadBool("DontViewStop");
			}
			set
			{
				Write("DontViewStop", value);
			}
		}

		public static bool DPStartWP
		{
			get
			{
				return ReadBool("DPStartWP");
			}
			set
			{
				Write("DPStartWP", value);
			}
		}

		public static string DRDate
		{
			get
			{
				return ReadString("DRDate");
			}
			set
			{
				Write("DRDate", value);
			}
		}

		/// <summary>
		/// Registered as a string with an empty default but read as a bool, so an unset value reads
		/// false.
		/// </summary>
		public static bool DragonMax
		{
			get
			{
				return ReadBool("DragonMax");
			}
			set
			{
				Write("DragonMax", value);
			}
		}

		/// <summary>
		/// Shared key: always read from and written to the shared file whatever UserProfile says;
		/// DragonSubscriptionChanged is registered the same way.
		/// </summary>
		public static string DragonSubscription
		{
			get
			{
				return ReadString("DragonSubscription");
			}
			set
			{
				Write("DragonSubscription", value);
			}
		}

		public static string DragonSubscriptionChanged
		{
			get
			{
				return ReadString("DragonSubscriptionChanged");
			}
			set
			{
				Write("DragonSubscriptionChanged", value);
			}
		}

		public static string DragonUser
		{
			get
			{
				return ReadString("DragonUser");
			}
			set
			{
				Write("DragonUser", value);
			}
		}

		public static string DropBoxAdressMail
		{
			get
			{
				return ReadString("DropBoxAdressMail");
			}
			set
			{
				Write("DropBoxAdressMail", value);
			}
		}

		public static string DropBoxRootPath
		{
			get
			{
				return ReadString("DropBoxRootPath");
			}
			set
			{
				Write("DropBoxRootPath", value);
			}
		}

		public static bool DSNo
		{
			get
			{
				return ReadBool("DSNo");
			}
			set
			{
				Write("DSNo", value);
			}
		}

		public static bool NewEMailClient
		{
			get
			{
				return ReadBool("NewEMailClient");
			}
			set
			{
				Write("NewEMailClient", value);
			}
		}

        public static bool NewUserImages
        {
            get
            {
                return ReadBool("NewUserImages");
            }
            set
            {
                Write("NewUserImages", value);
            }
        }

        public static bool NewToolbar
        {
            get
            {
                return ReadBool("NewToolbar");
            }
            set
            {
                Write("NewToolbar", value);
            }
        }
        public static bool NewAutoWriteChat
        {
            get
            {
                return ReadBool("NewAutoWriteChat");
            }
            set
            {
                Write("NewAutoWriteChat", value);
            }
        }
        public static bool NewDeleteDictation
        {
            get
            {
                return ReadBool("NewDeleteDictation");
            }
            set
            {
                Write("NewDeleteDictation", value);
            }
        }

        public static string EMailClientAdress
		{
			get
			{
				return ReadString("EMailClientAdress");
			}
			set
			{
				Write("EMailClientAdress", value);
			}
		}

		public static string EMailClientPassword
		{
			get
			{
				return ReadString("EMailClientPassword");
			}
			set
			{
				Write("EMailClientPassword", value);
			}
		}

		/// <summary>
		/// Central key.
		/// </summary>
		public static bool EolRemarkFileLock
		{
			get
			{
				return ReadBool("EolRemarkFileLock");
			}
			set
			{
				Write("EolRemarkFileLock", value);
			}
		}

		public static string FavoriteVModeFolder
		{
			get
			{
				return ReadString("FavoriteVModeFolder");
			}
			set
			{
				Write("FavoriteVModeFolder", value);
			}
		}

		public static bool FinishedDictationDocAttachments
		{
			get
			{
				return ReadBool("FinishedDictationDocAttachments");
			}
			set
			{
				Write("FinishedDictationDocAttachments", value);
			}
		}

		/// <summary>
		/// Defaults to on, so a fresh installation reads true until something writes false.
		/// </summary>
		public static bool FirstInstall
		{
			get
			{
				return ReadBool("FirstInstall");
			}
			set
			{
				Write("FirstInstall", value);
			}
		}

		public static int FormBackColor1
		{
			get
			{
				return ReadInt("FormBackColor1");
			}
			set
			{
				Write("FormBackColor1", value);
			}
		}

		public static int FormBackColor2
		{
			get
			{
				return ReadInt("FormBackColor2");
			}
			set
			{
				Write("FormBackColor2", value);
			}
		}

		public static string FSFF
		{
			get
			{
				return ReadString("FSFF");
			}
			set
			{
				Write("FSFF", value);
			}
		}

		public static string FSPedal4
		{
			get
			{
				return ReadString("FSPedal4");
			}
			set
			{
				Write("FSPedal4", value);
			}
		}

		public static string FSPLAY
		{
			get
			{
				return ReadString("FSPLAY");
			}
			set
			{
				Write("FSPLAY", value);
			}
		}

		public static string FSREW
		{
			get
			{
				return ReadString("FSREW");
			}
			set
			{
				Write("FSREW", value);
			}
		}

		/// <summary>
		/// Integer delay setting that defaults to 200.
		/// </summary>
		public static int GridSleep
		{
			get
			{
				return ReadInt("GridSleep");
			}
			set
			{
				Write("GridSleep", value);
			}
		}

		public static string GtSim
		{
			get
			{
				return ReadString("GtSim");
			}
			set
			{
				Write("GtSim", value);
			}
		}

		public static bool ImportEOL
		{
			get
			{
				return ReadBool("ImportEOL");
			}
			set
			{
				Write("ImportEOL", value);
			}
		}

		public static bool ImportToBGSR
		{
			get
			{
				return ReadBool("ImportToBGSR");
			}
			set
			{
				Write("ImportToBGSR", value);
			}
		}

		/// <summary>
		/// The importer folders are stored under numbered GeneralPath keys in the DNImport section:
		/// this one under GeneralPath2, ImportFolderGrundig under GeneralPath5, and the two
		/// Zentevik folders under GeneralPath18 and GeneralPath20.
		/// </summary>
		public static string ImportFolderOlympus
		{
			get
			{
				return ReadString("GeneralPath2");
			}
			set
			{
				Write("GeneralPath2", value);
			}
		}

		public static string ImportFolderGrundig
		{
			get
			{
				return ReadString("GeneralPath5");
			}
			set
			{
				Write("GeneralPath5", value);
			}
		}

		public static string ImportFolderZentevik
		{
			get
			{
				return ReadString("GeneralPath18");
			}
			set
			{
				Write("GeneralPath18", value);
			}
		}

		public static string ImportFolderZentevikAir
		{
			get
			{
				return ReadString("GeneralPath20");
			}
			set
			{
				Write("GeneralPath20", value);
			}
		}

		/// <summary>
		/// Central key that defaults to 8.
		/// </summary>
		public static int ImportWay
		{
			get
			{
				return ReadInt("ImportWay");
			}
			set
			{
				Write("ImportWay", value);
			}
		}

		/// <summary>
		/// Integer here, while WFRefreshIPCHwnd further down is stored and read as a string.
		/// </summary>
		public static int IPCHwnd
		{
			get
			{
				return ReadInt("IPCHwnd");
			}
			set
			{
				Write("IPCHwnd", value);
			}
		}

		public static bool IsPlayer
		{
			get
			{
				return ReadBool("IsPlayer");
			}
			set
			{
				Write("IsPlayer", value);
			}
		}

		public static int IsOffice64
		{
			get
			{
				return ReadInt("IsOffice64");
			}
			set
			{
				Write("IsOffice64", value);
			}
		}

		public static bool IsTxt
		{
			get
			{
				return ReadBool("IsTxt");
			}
			set
			{
				Write("IsTxt", value);
			}
		}

		/// <summary>
		/// Defaults to -1, as do IsOffice64, PlayDevice and RecordDevice.
		/// </summary>
		public static int Language
		{
			get
			{
				return ReadInt("Language");
			}
			set
			{
				Write("Language", value);
			}
		}

		public static bool LayoutSave
		{
			get
			{
				return ReadBool("LayoutSave");
			}
			set
			{
				Write("LayoutSave", value);
			}
		}

		public static bool LoadandPlay
		{
			get
			{
				return ReadBool("LoadandPlay");
			}
			set
			{
				Write("LoadandPlay", value);
			}
		}

		public static bool LoadPlayOn
		{
			get
			{
				return ReadBool("LoadPlayOn");
			}
			set
			{
				Write("LoadPlayOn", value);
			}
		}

		public static string LocalBasePath
		{
			get
			{
				string LocalBasePath = ValreRiaIni.ReadString("LocalBasePath");
				// An empty value, or a bare name with no drive colon and no slash of either kind
				// such as Diktate, is replaced by LocalPath joined with the localized dictation
				// folder name. That folder is created if missing and the result is written back,
				// so this getter can change the INI file.
				if (LocalBasePath == "" || (LocalBasePath != "" && LocalBasePath.IndexOf(":") == -1 && LocalBasePath.IndexOf("/") == -1 && LocalBasePath.IndexOf("\\") == -1))
				{
					LocalBasePath = Path.Combine(LocalPath, Localization.Common.DiktatVerzeichnis);
					if (!Directory.Exists(LocalBasePath))
					{
						Directory.CreateDirectory(LocalBasePath);
					}
					ValreRiaIni.Write("LocalBasePath", LocalBasePath);
				}
				// Only the first %username% is replaced, matched case-insensitively, with the
				// current account name from Environment.UserName. The stored value keeps the
				// placeholder, so every read expands it afresh and a different account gets its
				// own folder.
				int iUser = LocalBasePath.IndexOf("%username%", System.StringComparison.CurrentCultureIgnoreCase);
				if (iUser > -1)
				{
					LocalBasePath = LocalBasePath.Substring(0, iUser) + System.Environment.UserName + LocalBasePath.Substring(iUser + "%username%".Length);
				}
				return LocalBasePath;
			}
			set
			{
				ValreRiaIni.Write("LocalBasePath", value);
			}
		}

		/// <summary>
		/// Raw stored LocalBasePath with no placeholder expansion, defaulting or folder creation;
		/// the setter writes the same key as LocalBasePath.
		/// </summary>
		public static string LocalBasePath_unaltered
		{
			get
			{
				return ValreRiaIni.ReadString("LocalBasePath");
			}
			set
			{
                ValreRiaIni.Write("LocalBasePath", value);
			}
		}

		/// <summary>
		/// Shared key in the DNX section, so every profile sees the same value; LocalBasePath and
		/// AudioMediaPath build their defaults from it.
		/// </summary>
		public static string LocalPath
		{
			get
			{
				return ReadString("LocalPath");
			}
			set
			{
                ValreRiaIni.Write("LocalPath", value);
			}
		}

		public static string LocalTypistPath
		{
			get
			{
				return ReadString("LocalTypistPath");
			}
			set
			{
                ValreRiaIni.Write("LocalTypistPath", value);
			}
		}

		public static string LocalModeNetBasePathSave
		{
			get
			{
				return ReadString("LocalModeNetBasePathSave");
			}
			set
			{
                ValreRiaIni.Write("LocalModeNetBasePathSave", value);
			}
		}

		public static string LocalModeNetPathTypistSave
		{
			get
			{
				return ReadString("LocalModeNetPathTypistSave");
			}
			set
			{
                Write("LocalModeNetPathTypistSave", value);
			}
		}

		public static int LockStatistic
		{
			get
			{
				return ReadInt("LockStatistic");
			}
			set
			{
				Write("LockStatistic", value);
			}
		}

		public static string MailNewUsers
		{
			get
			{
				return ReadString("MailNewUsers");
			}
			set
			{
				Write("MailNewUsers", value);
			}
		}

		public static bool MultiSort
		{
			get
			{
				return ReadBool("MultiSort");
			}
			set
			{
				Write("MultiSort", value);
			}
		}

		public static string NetBasePath
		{
			get
			{
				string NetBasePath = ReadString("NetBasePath");
				// A non-empty SetOffMode overrides the stored network path, so once offline mode
				// is set it stays in force until something clears SetOffMode.
				if (SetOffMode != "")
				{
					NetBasePath = SetOffMode;
				}
				else if (!Directory.Exists(NetBasePath))
				{
					// Goes through the LocalBasePath property, so this read may also create and
					// write back the default local folder.
					string LocalBasePath = ValreRiaIni.LocalBasePath;
					if (Directory.Exists(LocalBasePath))
					{
						// When the network folder is unreachable but the local base exists,
						// offline mode is switched on by persisting the local path into
						// SetOffMode, so later reads keep returning it even after the network
						// folder comes back.
						SetOffMode = LocalBasePath;
						NetBasePath = LocalBasePath;
					}
				}
				// When neither folder exists, the stored network path is returned as it is,
				// possibly empty.
				return NetBasePath;
			}
			set
			{
				Write("NetBasePath", value);
			}
		}

		public static string NetTypistPath
		{
			get
			{
				return ReadString("NetTypistPath");
			}
			set
			{
				Write("NetTypistPath", value);
			}
		}

		/// <summary>
		/// Folder holding DNMCF.ini. centralIni reads it only when it first builds the central Ini,
		/// so a change takes effect after RefreshCachedInfrastructure.
		/// </summary>
		public static string NetzPath
		{
			get
			{
				return ReadString("NetzPath");
			}
			set
			{
				Write("NetzPath", value);
			}
		}

		public static bool NewDictate
		{
			get
			{
				return ReadBool("NewDictate");
			}
			set
			{
				Write("NewDictate", value);
			}
		}

		public static bool NewImport
		{
			get
			{
				return ReadBool("NewImport");
			}
			set
			{
				Write("NewImport", value);
			}
		}

		public static bool NewTree
		{
			get
			{
				return ReadBool("NewTree");
			}
			set
			{
				Write("NewTree", value);
			}
		}

		public static bool NewMessageBox
		{
			get
			{
				return ReadBool("NewMessageBox");
			}
			set
			{
				Write("NewMessageBox", value);
			}
		}

		public static bool NewPosition
		{
			get
			{
				return ReadBool("NewPosition");
			}
			set
			{
				Write("NewPosition", value);
			}
		}

        public static bool NewUserImageMethode
        {
            get
            {
                return ReadBool("NewUserImageMethode");
            }
            set
            {
                Write("NewUserImageMethode", value);
            }
        }

        public static bool NewAttachmentWindow
        {
            get
            {
                return ReadBool("NewAttachmentWindow");
            }
            set
            {
                Write("NewAttachmentWindow", value);
            }
        }

        public static bool NoDropBox
		{
			get
			{
				// True only when the stored flag is set and neither the WLAN sync nor the e-mail
				// channel is active. The & between the two negated terms does not short-circuit,
				// so both of those settings are read whenever the stored flag is true.
				return ReadBool("NoDropBox") && !ValreRiaIni.DesyWLAN & !ValreRiaIni.ChannelEMailActivated;
			}
			set
			{
				Write("NoDropBox", value);
			}
		}

		/// <summary>
		/// PurgeOwnerRelatedData restores NetBasePath from this value when NetBasePath equals the
		/// mobile path.
		/// </summary>
		public static string NormalNetBasePath
		{
			get
			{
				return ReadString("NormalNetBasePath");
			}
			set
			{
				Write("NormalNetBasePath", value);
			}
		}

		public static bool NoNetWork
		{
			get
			{
				return ReadBool("NoNetWork");
			}
			set
			{
				Write("NoNetWork", value);
			}
		}

		public static bool NoVoiceEOL
		{
			get
			{
				return ReadBool("NoVoiceEOL");
			}
			set
			{
				Write("NoVoiceEOL", value);
			}
		}

		public static int PatchAppVersion
		{
			get
			{
				return ReadInt("PatchAppVersion");
			}
			set
			{
				Write("PatchAppVersion", value);
			}
		}

		public static int PatchLastReadVersion
		{
			get
			{
				return ReadInt("PatchLastReadVersion");
			}
			set
			{
				Write("PatchLastReadVersion", value);
			}
		}

		public static string pca
		{
			get
			{
				return ReadString("pca");
			}
			set
			{
				Write("pca", value);
			}
		}

		public static bool ZentevikSDKDevices
		{
			get
			{
				return ReadBool("ZentevikSDKDevices");
			}
			set
			{
				Write("ZentevikSDKDevices", value);
			}
		}

		public static string PictureSended
		{
			get
			{
				return ReadString("PictureSended");
			}
			set
			{
				Write("PictureSended", value);
			}
		}

		public static int PlaybackLatency
		{
			get
			{
				return ReadInt("PlaybackLatency");
			}
			set
			{
				Write("PlaybackLatency", value);
			}
		}

		public static int PlayDevice
		{
			get
			{
				return ReadInt("PlayDevice");
			}
			set
			{
				Write("PlayDevice", value);
			}
		}

		public static int PlayDeviceComPort
		{
			get
			{
				return ReadInt("PlayDeviceComPort");
			}
			set
			{
				Write("PlayDeviceComPort", value);
			}
		}

		public static int PlayQZValue
		{
			get
			{
				return ReadInt("PlayQZValue");
			}
			set
			{
				Write("PlayQZValue", value);
			}
		}

		public static bool PlayUrgentMsgReceived
		{
			get
			{
				return ReadBool("PlayUrgentMsgReceived");
			}
			set
			{
				Write("PlayUrgentMsgReceived", value);
			}
		}

		public static string PNote
		{
			get
			{
				return ReadString("PNote");
			}
			set
			{
				Write("PNote", value);
			}
		}

		public static int PreviewTime
		{
			get
			{
				return ReadInt("PreviewTime");
			}
			set
			{
				Write("PreviewTime", value);
			}
		}

		/// <summary>
		/// Central key, as are ProvedDeleteSendedDate and SaveListperFolder further down.
		/// </summary>
		public static bool Protocol
		{
			get
			{
				return ReadBool("Protocol");
			}
			set
			{
				Write("Protocol", value);
			}
		}

		public static bool ProviderChecked
		{
			get
			{
				return ReadBool("ProviderChecked");
			}
			set
			{
				Write("ProviderChecked", value);
			}
		}

		public static string ProvedDeleteSendedDate
		{
			get
			{
				return ReadString("ProvedDeleteSendedDate");
			}
			set
			{
				Write("ProvedDeleteSendedDate", value);
			}
		}

		public static bool QZ
		{
			get
			{
				return ReadBool("QZ");
			}
			set
			{
				Write("QZ", value);
			}
		}

		public static int QZValue
		{
			get
			{
				return ReadInt("QZValue");
			}
			set
			{
				Write("QZValue", value);
			}
		}

		public static bool SelvoLioFormat
		{
			get
			{
				return ReadBool("SelvoLioFormat");
			}
			set
			{
				Write("SelvoLioFormat", value);
			}
		}

		public static bool RAMOCX
		{
			get
			{
				return ReadBool("RAMOCX");
			}
			set
			{
				Write("RAMOCX", value);
			}
		}

		public static bool RDPRemoteDevices
		{
			get
			{
				return ReadBool("RDPRemoteDevices");
			}
			set
			{
				Write("RDPRemoteDevices", value);
			}
		}

		public static int RecFormat
		{
			get
			{
				return ReadInt("RecFormat");
			}
			set
			{
				Write("RecFormat", value);
			}
		}

		public static int RecordDevice
		{
			get
			{
				return ReadInt("RecordDevice");
			}
			set
			{
				Write("RecordDevice", value);
			}
		}

		public static int RecordDeviceComPort
		{
			get
			{
				return ReadInt("RecordDeviceComPort");
			}
			set
			{
				Write("RecordDeviceComPort", value);
			}
		}

		public static bool RecorderSignal
		{
			get
			{
				return ReadBool("RecorderSignal");
			}
			set
			{
				Write("RecorderSignal", value);
			}
		}

		public static int RecordLatency
		{
			get
			{
				return ReadInt("RecordLatency");
			}
			set
			{
				Write("RecordLatency", value);
			}
		}

		public static string Render
		{
			get
			{
				return ReadString("Render");
			}
			set
			{
				Write("Render", value);
			}
		}

		/// <summary>
		/// The only double setting, read through ReadDouble; it defaults to 10.
		/// </summary>
		public static double RewindMulti
		{
			get
			{
				return ReadDouble("RewindMulti");
			}
			set
			{
				Write("RewindMulti", value);
			}
		}

		public static int RewindOnStop
		{
			get
			{
				return ReadInt("RewindOnStop");
			}
			set
			{
				Write("RewindOnStop", value);
			}
		}

		/// <summary>
		/// Defaults to Tahoma; RFontSize is kept as the text "12" rather than as a number.
		/// </summary>
		public static string RFontName
		{
			get
			{
				return ReadString("RFontName");
			}
			set
			{
				Write("RFontName", value);
			}
		}

		public static string RFontSize
		{
			get
			{
				return ReadString("RFontSize");
			}
			set
			{
				Write("RFontSize", value);
			}
		}

		public static string FENBETECCustomer
		{
			get
			{
				return ReadString("FENBETECCustomer");
			}
			set
			{
				Write("FENBETECCustomer", value);
			}
		}

		public static string FENBETECError
		{
			get
			{
				return ReadString("FENBETECError");
			}
			set
			{
				Write("FENBETECError", value);
			}
		}

		public static string FENBETECFolders
		{
			get
			{
				return ReadString("FENBETECFolders");
			}
			set
			{
				Write("FENBETECFolders", value);
			}
		}

		public static string FENBETECPassword
		{
			get
			{
				return ReadString("FENBETECPassword");
			}
			set
			{
				Write("FENBETECPassword", value);
			}
		}

		public static string FENBETECUser
		{
			get
			{
				return ReadString("FENBETECUser");
			}
			set
			{
				Write("FENBETECUser", value);
			}
		}

		public static bool SaveListperFolder
		{
			get
			{
				return ReadBool("SaveListperFolder");
			}
			set
			{
				Write("SaveListperFolder", value);
			}
		}

		/// <summary>
		/// Non-empty means offline mode: NetBasePath returns this path instead of the network one,
		/// and NetBasePath sets it itself when the network folder is missing.
		/// </summary>
		public static string SetOffMode
		{
			get
			{
				return ReadString("SetOffMode");
			}
			set
			{
				Write("SetOffMode", value);
			}
		}

		public static bool SetAutoDG
		{
			get
			{
				return ReadBool("SetAutoDG");
			}
			set
			{
				Write("SetAutoDG", value);
			}
		}

		public static bool ScheduleActive
		{
			get
			{
				return ReadBool("ScheduleActive");
			}
			set
			{
				Write("ScheduleActive", value);
			}
		}

		/// <summary>
		/// The three schedule settings use German keys: CheckFertigZeit here, FertigBis for the day
		/// value and FertigZeit for the time, which defaults to 16:00.
		/// </summary>
		public static bool ScheduleCheckTime
		{
			get
			{
				return ReadBool("CheckFertigZeit");
			}
			set
			{
				Write("CheckFertigZeit", value);
			}
		}

		public static int ScheduleDayValue
		{
			get
			{
				return ReadInt("FertigBis");
			}
			set
			{
				Write("FertigBis", value);
			}
		}

		public static string ScheduleTime
		{
			get
			{
				return ReadString("FertigZeit");
			}
			set
			{
				Write("FertigZeit", value);
			}
		}

		public static string ShowAsStandard
		{
			get
			{
                return ReadStringLength("ShowAsStandard", 4096);
			}
			set
			{
				Write("ShowAsStandard", value);
			}
		}

		public static bool ShowEPostkorb
		{
			get
			{
				return ReadBool("ShowEPostkorb");
			}
			set
			{
				Write("ShowEPostkorb", value);
			}
		}

		public static bool ShowWithNetPath
		{
			get
			{
				return ReadBool("ShowWithNetPath");
			}
			set
			{
				Write("ShowWithNetPath", value);
			}
		}

		public static bool ShowOnlyCheckedFolder
		{
			get
			{
				return ReadBool("ShowOnlyCheckedFolder");
			}
			set
			{
				Write("ShowOnlyCheckedFolder", value);
			}
		}

		public static bool ShowInTaskbar
		{
			get
			{
				return ReadBool("ShowInTaskbar");
			}
			set
			{
				Write("ShowInTaskbar", value);
			}
		}

		public static bool ShowNetPath
		{
			get
			{
				return ReadBool("ShowNetPath");
			}
			set
			{
				Write("ShowNetPath", value);
			}
		}

		public static bool ShowOnlyShortCut
		{
			get
			{
				return ReadBool("ShowOnlyShortCut");
			}
			set
			{
				Write("ShowOnlyShortCut", value);
			}
		}

		public static bool ShowRestrictedColor
		{
			get
			{
				return ReadBool("ShowRestrictedColor");
			}
			set
			{
				Write("ShowRestrictedColor", value);
			}
		}

		public static bool SilentRunning
		{
			get
			{
				return ReadBool("SilentRunning");
			}
			set
			{
				Write("SilentRunning", value);
			}
		}

		public static string SpecialRenderDevice
		{
			get
			{
				return ReadString("SpecialRenderDevice");
			}
			set
			{
				Write("SpecialRenderDevice", value);
			}
		}

		public static string SpecialCaptureDevice
		{
			get
			{
				return ReadString("SpecialCaptureDevice");
			}
			set
			{
				Write("SpecialCaptureDevice", value);
			}
		}

		public static bool SpoolSound
		{
			get
			{
				return ReadBool("SpoolSound");
			}
			set
			{
				Write("SpoolSound", value);
			}
		}

		public static bool SRActive
		{
			get
			{
				return ReadBool("SRActive");
			}
			set
			{
				Write("SRActive", value);
			}
		}

		public static bool SRPreload
		{
			get
			{
				return ReadBool("SRPreload");
			}
			set
			{
				Write("SRPreload", value);
			}
		}

		public static string Stapel
		{
			get
			{
				return ReadString("Stapel");
			}
			set
			{
				Write("Stapel", value);
			}
		}

		public static bool StartWP
		{
			get
			{
				return ReadBool("StartWP");
			}
			set
			{
				Write("StartWP", value);
			}
		}

        public static string StandardFolder
        {
            get
            {
                return ReadString("StandardFolder");
            }
            set
            {
                Write("StandardFolder", value);
            }
        }

        public static string StandardDNMobilePath
        {
            get
            {
                return ReadString("StandardDNMobilePath");
            }
            set
            {
                Write("StandardDNMobilePath", value);
            }
        }

        public static string StereoConferenceMode
		{
			get
			{
				return ReadString("StereoConferenceMode");
			}
			set
			{
				Write("StereoConferenceMode", value);
			}
		}

		/// <summary>
		/// Stored scrambled like SubscribedProducts and UserActive; Subscriptions below is a plain
		/// integer.
		/// </summary>
		public static int SubscribedCentralProducts
		{
			get
			{
				return ValreRiaIni.DecodeStoreProduct(ValreRiaIni.ReadInt("SubscribedCentralProducts"));
			}
			set
			{
                Write("SubscribedCentralProducts", ValreRiaIni.EncodeStoreProduct(value));
			}
		}

		public static int SubscribedProducts
		{
			get
			{
				return ValreRiaIni.DecodeStoreProduct(ValreRiaIni.ReadInt("SubscribedProducts"));
			}
			set
			{
                Write("SubscribedProducts", ValreRiaIni.EncodeStoreProduct(value));
			}
		}

		public static int Subscriptions
		{
			get
			{
				return ReadInt("Subscriptions");
			}
			set
			{
				Write("Subscriptions", value);
			}
		}

		public static bool SumTimeOfFinDictations
		{
			get
			{
				return ReadBool("SumTimeOfFinDictations");
			}
			set
			{
				Write("SumTimeOfFinDictations", value);
			}
		}

		public static int VModeSyncIntervall
		{
			get
			{
				return ReadInt("VModeSyncIntervall");
			}
			set
			{
				Write("VModeSyncIntervall", value);
			}
		}

		public static int Threshold
		{
			get
			{
				return ReadInt("Threshold");
			}
			set
			{
				Write("Threshold", value);
			}
		}

		public static int TitlebarView
		{
			get
			{
				return ReadInt("TitlebarView");
			}
			set
			{
				Write("TitlebarView", value);
			}
		}

		public static string TitleCheck
		{
			get
			{
				return ReadString("TitleCheck");
			}
			set
			{
				Write("TitleCheck", value);
			}
		}

		public static string TitleCheck2
		{
			get
			{
				return ReadString("TitleCheck2");
			}
			set
			{
				Write("TitleCheck2", value);
			}
		}

		public static string TitleCheck3
		{
			get
			{
				return ReadString("TitleCheck3");
			}
			set
			{
				Write("TitleCheck3", value);
			}
		}

        public static bool ToolbarHidden
        {
            get
            {
                return ReadBool("ToolbarHidden");
            }
            set
            {
                Write("ToolbarHidden", value);
            }
        }

        public static bool TreeShowFolderImages
		{
			get
			{
				return ReadBool("TreeShowFolderImages");
			}
			set
			{
				Write("TreeShowFolderImages", value);
			}
		}

		public static string TypistShortcut
		{
			get
			{
				return ReadString("TypistShortcut");
			}
			set
			{
				Write("TypistShortcut", value);
			}
		}

		public static int UserActive
		{
			get
			{
				return ValreRiaIni.DecodeStoreProduct(ValreRiaIni.ReadInt("UserActive"));
			}
			set
			{
				Write("UserActive", ValreRiaIni.EncodeStoreProduct(value));
			}
		}

		public static bool UserProfile
		{
			get
			{
				// UserProfile is a shared key, so ReadBool's routing short-circuits on Shared and
				// never calls userProfile, which would otherwise recurse back here while the cache
				// is empty.
				bool UserProfile = ReadBool("UserProfile");
				// Only the first read seeds the routing cache. Later reads return the current file
				// value but leave the cache alone, and the setter does not touch it either, so
				// routing follows a change only after RefreshCachedInfrastructure.
				if (!_userProfile.HasValue)
				{
					ValreRiaIni._userProfile = UserProfile;
				}
				return UserProfile;
			}
			set
			{
				Write("UserProfile", value);
			}
		}

		public static string View
		{
			get
			{
				// Lower-cases the stored name and translates the stored names statistic and
				// grundig into statistik and laufzettel; the default is proto, registered in the
				// DNListbar section.
				string text = ReadString("View").ToLower();
				switch (text)
				{
					case "statistic":
						text = "statistik";
						break;
					case "grundig":
						text = "laufzettel";
						break;
				}
				return text;
			}
			set
			{
				// The reverse translation matches case-sensitively, so only lower-case statistik
				// and laufzettel are renamed, and every other value is written unchanged.
				switch (value)
				{
					case "statistik":
						value = "statistic";
						break;
					case "laufzettel":
						value = "grundig";
						break;
				}
				Write("View", value);
			}
		}

		/// <summary>
		/// Registered in the DNTree section and defaults to on.
		/// </summary>
		public static bool ViewDetail
		{
			get
			{
				return ReadBool("ViewDetail");
			}
			set
			{
				Write("ViewDetail", value);
			}
		}

		public static bool VModus
		{
			get
			{
				return ReadBool("VModus");
			}
			set
			{
				Write("VModus", value);
			}
		}

		public static int VModusTyp
		{
			get
			{
				return ReadInt("VModusTyp");
			}
			set
			{
				Write("VModusTyp", value);
			}
		}

		public static string VModePath
		{
			get
			{
				return ReadString("VModePath");
			}
			set
			{
				Write("VModePath", value);
			}
		}

		public static bool VModeRefreshFolder
		{
			get
			{
				return ReadBool("VModeRefreshFolder");
			}
			set
			{
				Write("VModeRefreshFolder", value);
			}
		}

		public static bool VModusReturnDocument
		{
			get
			{
				return ReadBool("VModusReturnDocument");
			}
			set
			{
				Write("VModusReturnDocument", value);
			}
		}

		public static string WeTalkCorrepondencePath
		{
			get
			{
				return ReadString("WeTalkCorrepondencePath");
			}
			set
			{
				Write("WeTalkCorrepondencePath", value);
			}
		}

		public static bool WithListToolbar
		{
			get
			{
				return ReadBool("WithListToolbar");
			}
			set
			{
				Write("WithListToolbar", value);
			}
		}

		/// <summary>
		/// Registered as a string with an empty default but read as a bool, so an unset value reads
		/// false.
		/// </summary>
		public static bool WFRefreshed
		{
			get
			{
				return ReadBool("WFRefreshed");
			}
			set
			{
				Write("WFRefreshed", value);
			}
		}

		public static string WFRefreshIPCHwnd
		{
			get
			{
				return ReadString("WFRefreshIPCHwnd");
			}
			set
			{
				Write("WFRefreshIPCHwnd", value);
			}
		}

		public static bool WithCirculate
		{
			get
			{
				// Central key that counts only while CorrectionWay is on; CorrectionWay is read
				// first, so this key is not read at all when it is off.
				return CorrectionWay && ReadBool("WithCirculate");
			}
			set
			{
				Write("WithCirculate", value);
			}
		}

		public static bool WithReminder
		{
			get
			{
				return ReadBool("WithReminder");
			}
			set
			{
				Write("WithReminder", value);
			}
		}

		/// <summary>
		/// Runs before the first member is used and builds the key registry. Each factory call
		/// gives the key, its default text, section, shared flag and central flag; defaults are
		/// text and are parsed by whichever reader the property uses.
		/// </summary>
		static ValreRiaIni()
		{
			// StartWP's default is computed once here: 1 when OptionsHelper.GetSELVOLIODatPath
			// returns non-empty text, otherwise 0. A few keys are registered with a kind that
			// differs from how their property reads them; the readers never check the kind, so
			// only the default text matters.
			ValreRiaIniEntry[] entryArray = new ValreRiaIniEntry[] {
                ValreRiaIni.Int("AboLizenzModell", "0", "DN2000", false, false),
                ValreRiaIni.Bool("AktenKurzBez", "0", "DN2000", false, false),
                ValreRiaIni.Bool("AlternativeTabEOL", "0", "DN2000", false, true),
                ValreRiaIni.Bool("AlwAutoMail", "0", "DN2000", false, false),
                ValreRiaIni.Bool("AlwAutoTypist", "0", "DN2000", false, false),
                ValreRiaIni.String("AudioMediaPath", "*", "ValreRia2000", false, false),
                ValreRiaIni.Int("AutoActivateCentralProducts", "0", "DN2000", false, false),
                ValreRiaIni.Bool("AutoImport", "0", "DNImport", false, false),
                ValreRiaIni.Bool("AutoLoadBGSRDra", "0", "DN2000", false, false),
                ValreRiaIni.String("AutoMail", "", "DNImport", false, false),
                ValreRiaIni.Bool("AutoRefreshTree", "1", "DN2000", false, false),
                ValreRiaIni.String("AutoSelectedTypist", "", "DNImport", false, false),
                ValreRiaIni.Bool("AutoSyncNet", "1", "DN2000", false, false),
                ValreRiaIni.Bool("AutoWrite", "1", "DN2000", false, false),
                ValreRiaIni.Bool("AWChatNewMessage", "1", "DN2000", false, false),
                ValreRiaIni.String("AutoWriteOneUser", "", "DN2000", false, false),
                ValreRiaIni.Bool("BackupNet", "0", "DN2000", false, false),
                ValreRiaIni.Int("BackupNetMax", "50", "DN2000", false, false),
                ValreRiaIni.String("BackupNetPath", "", "DN2000", false, false),
                ValreRiaIni.Int("BGSREngine", "8500", "DN2000", false, false),
                ValreRiaIni.String("Capture", "", "DN2000", false, false),
                ValreRiaIni.String("CentralFENBETECRegistrationCode", "", "DN2000", false, true),
                ValreRiaIni.Bool("ChannelDESyncActivated", "1", "DN2000", false, false),
                ValreRiaIni.Bool("ChannelEMailActivated", "0", "DN2000", false, false),
                ValreRiaIni.Bool("ChannelIRCActivated", "0", "DN2000", false, false),
                ValreRiaIni.Bool("ChannelIRCOptionVisible", "0", "DN2000", false, false),
                ValreRiaIni.Bool("ChannelWLANActivated", "0", "DN2000", false, false),
                ValreRiaIni.String("ChPath", "", "DNChart", false, false),
                ValreRiaIni.String("ChartTypist", "", "DNChart", false, false),
                ValreRiaIni.Bool("CheckFertigZeit", "0", "DN2000", false, false),
                ValreRiaIni.String("ChiffreID", "", "DN2000", false, false),
                ValreRiaIni.Bool("ClipWriterKeyboard", "0", "DN2000", false, false),
                ValreRiaIni.String("ColColumn1", "", "DN2000", false, true),
                ValreRiaIni.String("ColColumn2", "", "DN2000", false, true),
                ValreRiaIni.String("ColFiles", "", "DNGrid", false, false),
                ValreRiaIni.Bool("CompressSend", "1", "DN2000", false, false),
                ValreRiaIni.Bool("ConferenceRecord", "0", "DN2000", false, false),
                ValreRiaIni.String("ConferenceSplitingTime", "", "DN2000", false, false),
                ValreRiaIni.Bool("ContactWindow", "0", "DN2000", false, false),
                ValreRiaIni.Bool("CorrectionWay", "0", "DN2000", false, true),
                ValreRiaIni.Bool("CreateDNMobile", "0", "DN2000", false, false),
                ValreRiaIni.Bool("CreateUserFolder", "1", "DN2000", false, false),
                ValreRiaIni.Bool("CurrentUserModel", "1", "DN2000", false, true),
                ValreRiaIni.Int("DebugModeLong", "0", "DN2000", false, false),
                ValreRiaIni.Int("DeleteLogsAfterMonths", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DelFinishedDic", "0", "DN2000", false, true),
                ValreRiaIni.Int("DelFinishedDicInDays", "10", "DN2000", false, true),
                ValreRiaIni.Bool("DeleteOwnerFolder", "0", "DN2000", false, false),
                ValreRiaIni.Int("DelSendedDicInMonths", "-1", "DN2000", false, true),
                ValreRiaIni.String("DeSyncIMAPSSL", "", "DN2000", false, false),
                ValreRiaIni.String("DeSyncPath", "", "DN2000", false, false),
                ValreRiaIni.Int("DeSyncPortPOP3", "993", "DN2000", false, false),
                ValreRiaIni.Int("DeSyncPortSMTP", "465", "DN2000", false, false),
                ValreRiaIni.String("DeSyncSMTPAuthMethods", "*", "DN2000", false, false),
                ValreRiaIni.String("DeSyncSSL", "0", "DN2000", false, false),
                ValreRiaIni.String("DeSyncThisName", "", "DN2000", false, false),
                ValreRiaIni.Bool("DeSyncUseExchange", "0", "DN2000", false, false),
                ValreRiaIni.String("DeSyncYourAccountName", "", "DN2000", false, false),
                ValreRiaIni.String("DeSyncYourAccountPasswordEnc", "", "DN2000", false, false),
                ValreRiaIni.String("DeSyncYourEMailAdress", "", "DN2000", false, false),
                ValreRiaIni.String("DeSyncYourIMAPName", "", "DN2000", false, false),
                ValreRiaIni.String("DeSyncYourPOPServer", "", "DN2000", false, false),
                ValreRiaIni.String("DeSyncYourSMTPName", "", "DN2000", false, false),
                ValreRiaIni.String("DeSyncYourSMTPServer", "", "DN2000", false, false),
                ValreRiaIni.Bool("DesyWLAN", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DgnMultiSingle", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DictaPadYellowPointer", "1", "DN2000", false, false),
                ValreRiaIni.Bool("DictationBuffering", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DictationFootswitch", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DictationGridToolTip", "1", "DN2000", false, false),
                ValreRiaIni.Bool("DictationWorkList", "0", "DN2000", false, true),
                ValreRiaIni.Bool("DisableInternetUpdate", "0", "ValreRia2000", false, false),
                ValreRiaIni.Bool("DistributeUserPhotoViaEmail", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DNDelWoQ", "0", "DNImport", false, false),
                ValreRiaIni.Bool("DNFrameworkDevices", "1", "DN2000", false, false),
                ValreRiaIni.Int("DNFrameworkDevicesBetaMode", "2", "DN2000", false, false),
                ValreRiaIni.String("DNHELPPATH", "", "DNX", false, false),
                ValreRiaIni.Bool("DNMobile", "0", "DN2000", false, false),
                ValreRiaIni.String("DNMobilePath", "", "DN2000", false, false),
                ValreRiaIni.Bool("DNTreeLeft", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DontShowBittorrentMsgAgain", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DontShowDNMailIntroAgain", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DontShowDNMobileIntroAgain", "0", "DN2000", false, false),
                ValreRiaIni.String("DontShowFolders", "", "DN2000", false, false),
                ValreRiaIni.Bool("DontShowKnowHowAgain", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DontShowKnowHowNewGridAgain", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DontShowKnowHowNewTreeAgain", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DontShowSendAutomaticallyMsgAgain", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DontShowSendManuallyMsgAgain", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DontShowUrgentMsgReceived", "0", "DN2000", false, false),
                ValreRiaIni.Bool("DontViewLockedDir", "1", "DN2000", false, true),
                ValreRiaIni.Bool("DontViewStop", "0", "DN2000", false, true),
                ValreRiaIni.Bool("DPStartWP", "0", "DN2000", false, false),
                ValreRiaIni.String("DRDate", "", "DN2000", false, false),
                ValreRiaIni.String("DragonMax", "", "DN2000", false, false),
                ValreRiaIni.String("DragonSubscription", "", "DN2000", true, false),
                ValreRiaIni.String("DragonSubscriptionChanged", "", "DN2000", true, false),
                ValreRiaIni.String("DragonUser", "", "DN2000", false, false),
                ValreRiaIni.String("DropBoxAdressMail", "", "DN2000", false, false),
                ValreRiaIni.String("DropBoxRootPath", "", "DN2000", false, false),
                ValreRiaIni.Bool("DSNo", "0", "DN2000", false, false),
                ValreRiaIni.Bool("NewEMailClient", "0", "DN2000", false, false),
                ValreRiaIni.String("EMailClientAdress", "", "DN2000", false, false),
                ValreRiaIni.String("EMailClientPassword", "", "DN2000", false, false),
                ValreRiaIni.Bool("EolRemarkFileLock", "0", "DN2000", false, true),
                ValreRiaIni.String("FavoriteVModeFolder", "", "DN2000", false, false),
                ValreRiaIni.Int("FertigBis", "0", "DN2000", false, false),
                ValreRiaIni.String("FertigZeit", "16:00", "DN2000", false, false),
                ValreRiaIni.Bool("FinishedDictationDocAttachments", "1", "DN2000", false, false),
                ValreRiaIni.Bool("FirstInstall", "1", "DN2000", false, false),
                ValreRiaIni.Int("FormBackColor1", "0", "DN2000", false, false),
                ValreRiaIni.Int("FormBackColor2", "0", "DN2000", false, false),
                ValreRiaIni.String("FSFF", "", "DN2000", false, false),
                ValreRiaIni.String("FSPedal4", "", "DN2000", false, false),
                ValreRiaIni.String("FSPLAY", "", "DN2000", false, false),
                ValreRiaIni.String("FSREW", "", "DN2000", false, false),
                ValreRiaIni.String("GetExternMobileDevice", "", "DN2000", false, false),
                ValreRiaIni.String("GeneralPath2", "", "DNImport", false, false),
                ValreRiaIni.String("GeneralPath5", "", "DNImport", false, false),
                ValreRiaIni.String("GeneralPath18", "", "DNImport", false, false),
                ValreRiaIni.String("GeneralPath20", "", "DNImport", false, false),
                ValreRiaIni.Int("GridSleep", "200", "DN2000", false, false),
                ValreRiaIni.String("GtSim", "", "DN2000", false, false),
                ValreRiaIni.Int("IPCHwnd", "0", "DN2000", false, false),
                ValreRiaIni.Bool("ImportEOL", "0", "DNImport", false, false),
                ValreRiaIni.Bool("ImportToBGSR", "0", "DN2000", false, false),
                ValreRiaIni.Int("ImportWay", "8", "DN2000", false, true),
                ValreRiaIni.Bool("IsTxt", "0", "DN2000", false, false),
                ValreRiaIni.Bool("IsPlayer", "0", "ValreRia2000", false, false),
                ValreRiaIni.Int("IsOffice64", "-1", "DN2000", false, false),
                ValreRiaIni.Int("Language", "-1", "DN2000", false, false),
                ValreRiaIni.Bool("LayoutSave", "0", "DN2000", false, false),
                ValreRiaIni.Bool("LoadandPlay", "0", "DN2000", false, false),
                ValreRiaIni.Bool("LoadPlayOn", "0", "DN2000", false, false),
                ValreRiaIni.String("LocalBasePath", "", "DN2000", false, false),
                ValreRiaIni.String("LocalPath", "", "DNX", true, false),
                ValreRiaIni.String("LocalTypistPath", "", "DN2000", false, false),
                ValreRiaIni.String("LocalModeNetBasePathSave", "", "DN2000", false, false),
                ValreRiaIni.String("LocalModeNetPathTypistSave", "", "DN2000", false, false),
                ValreRiaIni.Int("LockStatistic", "1", "DN2000", false, true),
                ValreRiaIni.String("MailNewUsers", "", "DN2000", false, false),
                ValreRiaIni.Bool("MultiSort", "0", "DN2000", false, false),
                ValreRiaIni.String("NetBasePath", "", "DN2000", false, false),
                ValreRiaIni.String("NetTypistPath", "", "DN2000", false, false),
                ValreRiaIni.Bool("NetzPath", "0", "ValreRia2000", false, false),
                ValreRiaIni.Bool("NewAutoWriteChat", "1", "DN2000", false, false),
                ValreRiaIni.Bool("NewAttachmentWindow", "0", "DN2000", false, false),
                ValreRiaIni.Bool("NewDeleteDictation", "1", "DN2000", false, false),
                ValreRiaIni.Bool("NewDictate", "1", "DN2000", false, false),
                ValreRiaIni.Bool("NewImport", "1", "DN2000", false, false),
                ValreRiaIni.Bool("NewTree", "1", "DN2000", false, false),
                ValreRiaIni.Bool("NewMessageBox", "0", "DN2000", false, false),
                ValreRiaIni.Bool("NewPosition", "0", "DN2000", false, false),
                ValreRiaIni.Bool("NewUserImages", "1", "DN2000", false, false),
                ValreRiaIni.Bool("NewToolbar", "1", "DN2000", false, false),
                ValreRiaIni.Bool("NewUserImageMethode", "1", "DN2000", false, false),
                ValreRiaIni.Bool("NoDropBox", "1", "DN2000", false, false),
                ValreRiaIni.String("NormalNetBasePath", "", "DN2000", false, false),
                ValreRiaIni.Bool("NoNetWork", "0", "DN2000", false, false),
                ValreRiaIni.Bool("NoVoiceEOL", "0", "DN2000", false, false),
                ValreRiaIni.Bool("OLYMPUSDS330", "0", "DNDevices", false, false),
                ValreRiaIni.Bool("OLYMPUSDS3000", "0", "DNDevices", false, false),
                ValreRiaIni.Int("PatchAppVersion", "0", "DN2000", false, false),
                ValreRiaIni.Int("PatchLastReadVersion", "0", "DN2000", false, false),
                ValreRiaIni.String("pca", "", "DN2000", false, true),
                ValreRiaIni.Bool("ZentevikSDKDevices", "1", "DN2000", false, false),
                ValreRiaIni.String("PictureSended", "", "DN2000", false, false),
                ValreRiaIni.Int("PlaybackLatency", "100", "DN2000", false, false),
                ValreRiaIni.Int("PlayDevice", "-1", "DN2000", false, false),
                ValreRiaIni.Int("PlayDeviceComPort", "0", "DN2000", false, false),
                ValreRiaIni.Int("PlayQZValue", "5", "DN2000", false, false),
                ValreRiaIni.Bool("PlayUrgentMsgReceived", "0", "DN2000", false, false),
                ValreRiaIni.String("PNote", "", "DN2000", false, false),
                ValreRiaIni.Int("PreviewTime", "3", "DN2000", false, false),
                ValreRiaIni.Bool("Protocol", "0", "DN2000", false, true),
                ValreRiaIni.Bool("ProviderChecked", "0", "DN2000", false, false),
                ValreRiaIni.String("ProvedDeleteSendedDate", "", "DN2000", false, true),
                ValreRiaIni.Bool("QZ", "0", "DN2000", false, false),
                ValreRiaIni.Int("QZValue", "3", "DN2000", false, false),
                ValreRiaIni.Bool("SelvoLioFormat", "0", "DN2000", false, false),
                ValreRiaIni.Bool("RAMOCX", "0", "DN2000", false, false),
                ValreRiaIni.Bool("RDPRemoteDevices", "1", "DN2000", false, false),
                ValreRiaIni.Int("RecFormat", "1", "DN2000", false, false),
                ValreRiaIni.Int("RecordDevice", "-1", "DN2000", false, false),
                ValreRiaIni.Int("RecordDeviceComPort", "0", "DN2000", false, false),
                ValreRiaIni.Bool("RecorderSignal", "1", "DN2000", false, false),
                ValreRiaIni.Int("RecordLatency", "100", "DN2000", false, false),
                ValreRiaIni.String("Render", "", "DN2000", false, false),
                ValreRiaIni.Double("RewindMulti", "10", "DN2000", false, false),
                ValreRiaIni.Int("RewindOnStop", "0", "DN2000", false, false),
                ValreRiaIni.String("RFontName", "Tahoma", "DN2000", false, false),
                ValreRiaIni.String("RFontSize", "12", "DN2000", false, false),
                ValreRiaIni.String("FENBETECCustomer", "", "DN2000", false, false),
                ValreRiaIni.String("FENBETECError", "", "DN2000", false, false),
                ValreRiaIni.String("FENBETECFolders", "", "DN2000", false, false),
                ValreRiaIni.String("FENBETECPassword", "", "DN2000", false, false),
                ValreRiaIni.String("FENBETECUser", "", "DN2000", false, false),
                ValreRiaIni.Bool("SaveListperFolder", "0", "DN2000", false, true),
                ValreRiaIni.Bool("ScheduleActive", "0", "DN2000", false, false),
                ValreRiaIni.Bool("SetAutoDG", "0", "DN2000", false, false),
                ValreRiaIni.String("SetOffMode", "", "DN2000", false, false),
                ValreRiaIni.String("ShowAsStandard", "", "DN2000", false, false),
                ValreRiaIni.Bool("ShowEPostkorb", "0", "DN2000", false, false),
                ValreRiaIni.Bool("ShowOnlyCheckedFolder", "0", "DN2000", false, false),
                ValreRiaIni.Bool("ShowInTaskbar", "0", "DN2000", false, false),
                ValreRiaIni.Bool("ShowNetPath", "1", "DN2000", false, false),
                ValreRiaIni.Bool("ShowWithNetPath", "0", "DN2000", false, false),
                ValreRiaIni.Bool("ShowOnlyShortCut", "0", "DN2000", false, false),
                ValreRiaIni.Bool("ShowRestrictedColor", "1", "DN2000", false, false),
                ValreRiaIni.Bool("SilentRunning", "0", "DN2000", false, false),
                ValreRiaIni.String("SpecialCaptureDevice", "", "DN2000", false, false),
                ValreRiaIni.String("SpecialRenderDevice", "", "DN2000", false, false),
                ValreRiaIni.Bool("SpoolSound", "1", "DN2000", false, false),
                ValreRiaIni.Bool("SRActive", "0", "DN2000", false, false),
                ValreRiaIni.Bool("SRPreload", "0", "DN2000", false, false),
                ValreRiaIni.String("Stapel", "", "DN2000", false, false),
                ValreRiaIni.Bool("StartWP", OptionsHelper.GetSELVOLIODatPath() != "" ? "1" : "0", "DN2000", false, false),
                ValreRiaIni.String("StandardFolder", "", "DN2000", false, false),
                ValreRiaIni.String("StandardDNMobilePath", "", "DN2000", false, false),
                ValreRiaIni.String("StereoConferenceMode", "", "DN2000", false, false),
                ValreRiaIni.Int("SubscribedCentralProducts", "0", "DN2000", false, false),
                ValreRiaIni.Int("SubscribedProducts", "0", "DN2000", false, false),
                ValreRiaIni.Int("Subscriptions", "0", "DN2000", false, false),
                ValreRiaIni.Bool("SumTimeOfFinDictations", "0", "DN2000", false, false),
                ValreRiaIni.Int("VModeSyncIntervall", "5", "DN2000", false, false),
                ValreRiaIni.Int("Threshold", "0", "DN2000", false, false),
                ValreRiaIni.Int("TitlebarView", "0", "DN2000", false, false),
                ValreRiaIni.String("TitleCheck", "", "DN2000", false, false),
                ValreRiaIni.String("TitleCheck2", "", "DN2000", false, false),
                ValreRiaIni.String("TitleCheck3", "", "DN2000", false, false),
                ValreRiaIni.Bool("TreeShowFolderImages", "1", "DN2000", false, false),
                ValreRiaIni.Bool("ToolbarHidden", "0", "DN2000", false, false),
                ValreRiaIni.String("TypistShortcut", "", "DN2000", false, false),
                ValreRiaIni.Int("UserActive", "0", "DN2000", false, false),
                ValreRiaIni.Bool("UserProfile", "0", "DN2000", true, false),
                ValreRiaIni.String("View", "proto", "DNListbar", false, false),
                ValreRiaIni.Bool("ViewDetail", "1", "DNTree", false, false),
                ValreRiaIni.Bool("VModus", "0", "DN2000", false, false),
                ValreRiaIni.Int("VModusTyp", "1", "DN2000", false, false),
                ValreRiaIni.String("VModePath", "", "DN2000", false, false),
                ValreRiaIni.Bool("VModeRefreshFolder", "0", "DN2000", false, false),
                ValreRiaIni.Bool("VModusReturnDocument", "0", "DN2000", false, false),
                ValreRiaIni.String("WeTalkCorrepondencePath", "", "ValreRia2000", false, false),
                ValreRiaIni.String("WFRefreshed", "", "DN2000", false, false),
                ValreRiaIni.String("WFRefreshIPCHwnd", "", "DN2000", false, false),
                ValreRiaIni.Bool("WithListToolbar", "1", "DN2000", false, false),
                ValreRiaIni.Bool("WithCirculate", "0", "DN2000", false, true),
                ValreRiaIni.Bool("WithReminder", "0", "DN2000", false, false) };
			// Add throws on a repeated key. That would fail type initialization, and every later
			// use of the class would throw TypeInitializationException, so each key may appear
			// only once in the table.
			entries = new Dictionary<string, ValreRiaIniEntry>((int)entryArray.Length);
			foreach (ValreRiaIniEntry entry in entryArray)
			{
				entries.Add(entry.Key, entry);
			}
		}

		public static string GetSharedIniPath()
		{
			// ValreRia.ini in the Windows folder; DoNotVerify returns the path without checking
			// it. EstablishUserIniFile copies from here.
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows, Environment.SpecialFolderOption.DoNotVerify), ValreRiaIniFilename);
		}

		public static string GetUserIniPath()
		{
            string constant;
            try
            {
                // Create makes the application-data folder if it is missing; if that throws, the
                // path is fetched again without verification, so a path is still returned.
                constant = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
            }
            catch
            {
                constant = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            }
            return Path.Combine(constant, ValreRiaIni.ValreRiaIniFilename);
		}

		public static void RefreshCachedInfrastructure()
		{
			// Clears the cached profile flag and the central Ini so the next access re-reads
			// UserProfile and reopens DNMCF.ini under the current NetzPath. The shared and
			// per-user Ini objects are kept.
			ValreRiaIni._userProfile = null;
			ValreRiaIni._centralIni = null;
		}

		public static void EstablishUserIniFile()
		{
			string ValreRiaIniFilePath = ValreRiaIni.GetUserIniPath();
			// Copies the shared file only when the per-user file does not exist yet and the shared
			// file does, so an existing per-user file is never overwritten.
			if (!File.Exists(ValreRiaIniFilePath))
			{
				string CopySource = GetSharedIniPath();
				if (File.Exists(CopySource))
				{
					Ini.ClearSystemCache();
					File.Copy(CopySource, ValreRiaIniFilePath);
				}
			}
		}

        public static void PurgeOwnerRelatedData()
        {
            // Runs first because DNMobilePath is among the keys deleted below. If the network base
            // points at the mobile path, it is set back to NormalNetBasePath while the comparison
            // can still see the stored mobile path. Reading NetBasePath here may itself set
            // SetOffMode.
            if (NetBasePath == DNMobilePath)
            {
                NetBasePath = NormalNetBasePath;
            }
            // Keys tied to the current owner: sync channels and their mailbox settings, the mobile
            // and drop-box paths, subscription data and a few owner-specific values.
            string[] stringArray = new string[] { 
                "ChannelDESyncActivated",
                "ChannelEMailActivated",
                "ChannelWLANActivated",
                "ChannelIRCActivated",
                "ChannelIRCOptionVisible",
                "CreateDNMobile",
                "DeSyncPath",
                "DeSyncPortPOP3",
                "DeSyncPortSMTP",
                "DeSyncSSL",
                "DeSyncThisName",
                "DeSyncUseExchange",
                "DeSyncYourAccountName",
                "DeSyncYourAccountPasswordEnc",
                "DeSyncYourEMailAdress",
                "DeSyncYourPOPServer",
                "DeSyncYourSMTPServer",
                "DesyWLAN",
                "DNMobilePath",
                "DropBoxRootPath",
                "PictureSended",
                "ProviderChecked",
                "FENBETECCustomer",
                "FENBETECPassword",
                "FENBETECUser",
                "SubscribedCentralProducts",
                "SubscribedProducts",
                "Subscriptions",
                "TitleCheck2",
                "TypistShortcut",
                "WeTalkCorrepondencePath" };
            foreach (string Key in stringArray)
            {
                // Every listed key must be registered. Otherwise the indexer throws partway
                // through, and keys later in the list are left in place.
                ValreRiaIniEntry entry = entries[Key];
                // Deletes only from the shared or per-user file, chosen as the writers choose; a
                // copy a central entry keeps in CENTPARAM would not be touched.
                Ini iniFileToWriteTo = (entry.Shared || !userProfile) ? sharedIni : userIni;
                iniFileToWriteTo.IniDeleteValue(entry.Section, Key);
            }
        }

		public static bool ParseBoolValue(string value)
        {
            // Any text other than empty or 0 counts as true, so 1, 2 and yes all read as true;
            // Write(bool) only ever stores 1 or 0.
            return (value != "") && (value != "0");
		}

        /// <summary>
        /// Shorthands used by the registry table. Each forwards to the matching ValreRiaIniEntry
        /// factory, and omitted optional parameters give a DN2000, non-shared, non-central entry.
        /// </summary>
        private static ValreRiaIniEntry Bool(string key, string @default = "0", string section = "DN2000", bool shared = false, bool central = false)
        {
            return ValreRiaIniEntry.Bool(key, @default, section, shared, central);
        }

        private static ValreRiaIniEntry Int(string key, string @default = "0", string section = "DN2000", bool shared = false, bool central = false)
        {
            return ValreRiaIniEntry.Int(key, @default, section, shared, central);
        }

        private static ValreRiaIniEntry Double(string key, string @default = "0", string section = "DN2000", bool shared = false, bool central = false)
        {
            return ValreRiaIniEntry.Double(key, @default, section, shared, central);
        }

        private static ValreRiaIniEntry String(string key, string @default = "", string section = "DN2000", bool shared = false, bool central = false)
        {
            return ValreRiaIniEntry.String(key, @default, section, shared, central);
        }

        private static bool userProfile
		{
			get
			{
				// Chooses between the shared and per-user file for keys that are neither central
				// nor shared: the cached flag if set, otherwise a fresh UserProfile read, which
				// also fills the cache.
				return _userProfile ?? ValreRiaIni.UserProfile;
			}
			set
			{
				_userProfile = value;
			}
		}

		private static Ini sharedIni
		{
			get
			{
				// Created once from the bare file name ValreRia.ini, not from GetSharedIniPath's
				// full path.
				return _sharedIni ?? (_sharedIni = new Ini(ValreRiaIniFilename));
			}
		}

		private static Ini centralIni
		{
			get
			{
                // Built from NetzPath at first use. NetzPath is not a central key, so reading it
                // here does not recurse into centralIni.
                return _centralIni ?? (_centralIni = new Ini(Path.Combine(NetzPath, DNMCFIniFilename)));
			}
		}

		private static Ini userIni
		{
			get
			{
				// Opened once on the path GetUserIniPath returns.
				return _userIni ?? (_userIni = new Ini(GetUserIniPath()));
			}
		}

		private static bool ReadBool(string key)
        {
            ValreRiaIniEntry entry = entries[key];
            // All readers route the same way. Central entries come from the CENTPARAM section of
            // the central file and ignore their own section. Otherwise shared entries, and every
            // entry while profiles are off, come from the shared file; the rest come from the
            // per-user file.
            Ini iniFileToReadFrom = entry.Central ? centralIni : (entry.Shared || !userProfile) ? sharedIni : userIni;
            string @section = entry.Central ? "CENTPARAM" : entry.Section;
            // The registered default is passed as IniReadValue's fallback text, so an absent key
            // still reaches ParseBoolValue as its default.
            string value = iniFileToReadFrom.IniReadValue(@section, key, entry.Default, 0);
            return ValreRiaIni.ParseBoolValue(value);
		}

		private static int ReadInt(string key)
		{
            ValreRiaIniEntry entry = entries[key];
            Ini iniFileToReadFrom = entry.Central ? centralIni : (entry.Shared || !userProfile) ? sharedIni : userIni;
            string @section = entry.Central ? "CENTPARAM" : entry.Section;
            string value = iniFileToReadFrom.IniReadValue(@section, key, entry.Default, 0);
            // An empty value gives 0 even when the registered default is not 0.
            if (value == "")
            {
                return 0;
            }
            try
            {
                // Parses with the current culture. Unparsable text falls back to the registered
                // default: BackupNetMax stored as abc yields 50. If the default is empty or also
                // fails, the result is 0.
                return int.Parse(value);
            }
            catch
            {
                if (entry.Default == "")
                {
                    return 0;
                }
                try
                {
                    return int.Parse(entry.Default);
                }
                catch
                {
                    return 0;
                }
            }
		}

		private static double ReadDouble(string key)
		{
            ValreRiaIniEntry entry = entries[key];
            Ini iniFileToReadFrom = entry.Central ? centralIni : (entry.Shared || !userProfile) ? sharedIni : userIni;
            string @section = entry.Central ? "CENTPARAM" : entry.Section;
            string value = iniFileToReadFrom.IniReadValue(@section, key, entry.Default, 0);
            // Same fallback chain as ReadInt. Here double.Parse, like value.ToString in
            // Write(double), uses the current culture, so the stored text, including its decimal
            // separator, depends on the culture that wrote it.
            if (value == "")
            {
                return 0;
            }
            try
            {
                return double.Parse(value);
            }
            catch
            {
                if (entry.Default == "")
                {
                    return 0;
                }
                try
                {
                    return double.Parse(entry.Default);
                }
                catch
                {
                    return 0;
                }
            }
        }

		private static string ReadString(string key)
		{
            ValreRiaIniEntry entry = entries[key];
            Ini iniFileToReadFrom = entry.Central ? centralIni : (entry.Shared || !userProfile) ? sharedIni : userIni;
            string @section = entry.Central ? "CENTPARAM" : entry.Section;
            string value = iniFileToReadFrom.IniReadValue(@section, key, entry.Default, 0);
            return value;
		}

		private static string ReadStringLength(string key, int length)
		{
            ValreRiaIniEntry entry = entries[key];
            Ini iniFileToReadFrom = entry.Central ? centralIni : (entry.Shared || !userProfile) ? sharedIni : userIni;
            string @section = entry.Central ? "CENTPARAM" : entry.Section;
            // Same routing as ReadString, but passes the caller's length to IniReadValue instead
            // of 0.
            string value = iniFileToReadFrom.IniReadValue(@section, key, entry.Default, length);
            return value;
        }

        internal static string ReadStringWithIndex(string key, int index)
        {
            // The registry lookup uses the base key, so all indexed keys share one entry, section
            // and default. Only the stored key gets the index, e.g. ChartTypist with index 2 reads
            // ChartTypist2; the length passed is 1000.
            ValreRiaIniEntry entry = entries[key];
            Ini iniFileToReadFrom = entry.Central ? centralIni : (entry.Shared || !userProfile) ? sharedIni : userIni;
            string @section = entry.Central ? "CENTPARAM" : entry.Section;
            string value = iniFileToReadFrom.IniReadValue(@section, key+index.ToString(), entry.Default, 1000);
            return value;
        }

        private static string ReadDecryptedString(string key)
        {
            ValreRiaIniEntry entry = entries[key];
            Ini iniFileToReadFrom = entry.Central ? centralIni : (entry.Shared || !userProfile) ? sharedIni : userIni;
            string @section = entry.Central ? "CENTPARAM" : entry.Section;
            // Reads with an empty fallback instead of the registered default, so the default is
            // never handed to Decrypt; it is returned directly below when nothing is stored.
            string encryptedValue = iniFileToReadFrom.IniReadValue(@section, key, "", 0);
            if (string.IsNullOrEmpty(encryptedValue))
            {
                return entry.Default;
            }
            return Encryption.ValreRiaIniEncryption.Decrypt(encryptedValue);
		}

		private static void Write(string key, bool value)
		{
            ValreRiaIniEntry entry = entries[key];
			// Writers route like the readers with one difference: a central entry is written to
			// CENTPARAM in the central file and then also to its own section in the shared or
			// per-user file.
			if (entry.Central)
			{
                ValreRiaIni.centralIni.IniWriteValue("CENTPARAM", key, value ? "1" : "0");
			}
            Ini iniFileToWriteTo = (entry.Shared || !userProfile) ? sharedIni : userIni;
			// Booleans are stored as 1 or 0, which ParseBoolValue reads back as true and false.
			iniFileToWriteTo.IniWriteValue(entry.Section, key, value ? "1" : "0");
		}

		private static void Write(string key, int value)
		{
            ValreRiaIniEntry entry = entries[key];
            if (entry.Central)
            {
                ValreRiaIni.centralIni.IniWriteValue("CENTPARAM", key, value.ToString());
            }
            Ini iniFileToWriteTo = (entry.Shared || !userProfile) ? sharedIni : userIni;
            // int.ToString here and int.Parse in ReadInt both use the current culture, so negative
            // values such as the -1 defaults round-trip.
            iniFileToWriteTo.IniWriteValue(entry.Section, key, value.ToString());
        }

		private static void Write(string key, double value)
		{
            ValreRiaIniEntry entry = entries[key];
            if (entry.Central)
            {
                ValreRiaIni.centralIni.IniWriteValue("CENTPARAM", key, value.ToString());
            }
            Ini iniFileToWriteTo = (entry.Shared || !userProfile) ? sharedIni : userIni;
            iniFileToWriteTo.IniWriteValue(entry.Section, key, value.ToString());
		}

		private static void Write(string key, string value)
		{
            ValreRiaIniEntry entry = entries[key];
            if (entry.Central)
            {
                ValreRiaIni.centralIni.IniWriteValue("CENTPARAM", key, value);
            }
            Ini iniFileToWriteTo = (entry.Shared || !userProfile) ? sharedIni : userIni;
            iniFileToWriteTo.IniWriteValue(entry.Section, key, value);
		}

        internal static void WriteStringWithIndex(string key, string value, int index)
        {
            ValreRiaIniEntry entry = entries[key];
            if (entry.Central)
            {
                // The index is appended to the stored key in both the central and the local write,
                // while the entry is still looked up under the base key.
                ValreRiaIni.centralIni.IniWriteValue("CENTPARAM", key+index.ToString(), value);
            }
            Ini iniFileToWriteTo = (entry.Shared || !userProfile) ? sharedIni : userIni;
            iniFileToWriteTo.IniWriteValue(entry.Section, key+index.ToString(), value);
        }

        private static void WriteEncrypted(string key, string value)
        {
            // Encrypts once before routing, so the central and local copies of a central entry get
            // the same encrypted text.
            string encryptedValue = ValreRiaIniEncryption.Encrypt(value);
            ValreRiaIniEntry entry = entries[key];
            if (entry.Central)
            {
                centralIni.IniWriteValue("CENTPARAM", key, encryptedValue);
            }
            Ini iniFileToWriteTo = entry.Shared || !userProfile ? sharedIni : userIni;
            iniFileToWriteTo.IniWriteValue(entry.Section, key, encryptedValue);
        }
        public static int EncodeStoreProduct(int Value)
        {
            // Packs the value twice into one int: the upper 16 bits hold Value XOR 43690 and the
            // lower 16 bits hold Value XOR 43981, so DecodeStoreProduct can check that both halves
            // agree. This holds only for 0 to 65535, since larger values spill into the upper
            // half. The multiply wraps in the default unchecked context. Example: 1 gives 43691 in
            // the upper half and 43980 in the lower, a negative int.
            return ((Value ^ 43690) * 65536 + Value) ^ 43981;
        }

        public static int DecodeStoreProduct(int Value)
        {
            // The long mask keeps only bits 16 to 31, even for negative encoded values, because
            // sign extension above bit 31 is masked off. Tracing the example: the upper half 43691
            // XOR 43690 gives 1, and the lower half 43980 XOR 43981 gives 1, so 1 is returned.
            int d1 = (int)(((Value & 4294901760L) / 65536L) ^ 43690L);
            int d2 = (Value & 65535) ^ 43981;
            // A plain number that was never encoded fails this check. For 0 the halves give 43690
            // and 43981, so it decodes to 0, which is why registered defaults of 0 read back as 0.
            // An encoded value outside 0 to 65535 also fails and comes back as 0.
            if (d1 == d2)
            {
                return d1;
            }
            return 0;
        }
    }
}

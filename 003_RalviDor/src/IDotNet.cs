/*
 * Gathers many managed helpers behind one COM interface for an unmanaged host: process user
 * lookup, progress display, sending and downloading mail, DPI and rendering setup, file, directory
 * and path checks, deletion and move logging, contact and help windows, dictation import, sound
 * conversion and decryption. The Sound members act as a single player and recorder. They offer
 * transport calls, device and volume settings, and chunk text access, plus properties for the
 * path, state, position and length in milliseconds. Arrays cross as by-reference string arrays,
 * and window handles cross as int.
 */
using DNSTools;
using System;
using System.Runtime.InteropServices;

namespace RalviDor
{
    [Guid("4D3F798E-3733-406C-97F8-BAF894A04CD9")]
    [ComVisible(true)]
    public interface IDotNet
    {
        string GetUserNameOfExe(string procName, string domainName, int currentProcessId);
        bool ProgressBarWindow(string keyString, string titleString, double progValue, double progMaxValue);
        string[] ReadFromDataFile(string listName);
        void SendMailRedemption(string subjectText, string noteText, string recipientAdress, ref string[] attachmentFiles);
        bool DownloadEMailRedemption(ref string[] fileField, ref string emailList, string pathToDownload);
        string GetOwnUser();
        bool TurnOffDpiAwareness();
        bool SetWpfProcessRenderMode(bool software);
        int GetAllScreenWidth();
        int IsImageSilhouette(string fileName);
        void CleanUpCloudFolder();
        void DeleteSendedFilesInMonths();
        void CreateAndAssignDragonSpeaker(string speakerName, string contactName, ref string[] prioritizedLanguageCodes);
        bool ShowContactInfo(string mailAppPath, int ownerHwnd);
        void ShowKnowHowWindows(int ownerHwnd);
        void ShowChoosenKnowHowWindows(int ownerHwnd, string keyValue);
        string SetMessageGetFilename(string userName, string pathOfFile = null);
        /// <summary>
        /// Both logging calls return a string and take optional log text that defaults to null.
        /// </summary>
        string LogDeletion(string deletedPath, string removalRoutine, string caller, string logText = null);
        string LogMove(string movedPath, string removalRoutine, string caller, string moveDestination, string logText = null);
        bool SpecificFileExists(string fileName);
        bool FileExists(string fileName);
        bool DirectoryExists(string directoryPath);
        bool DriveExists(string driveLetter);
		string SetVModePath(string sourceFile, string targetPath);
		void CheckRevertStereoConferenceMode();
        void SetFinishedDictationDocument(string fileName);
        bool SetChannelMessage(bool lastChecked, string userName, string pathName, bool isAutoSend);
        void SetValreRiaAppConnection(string ownUserName);
        void SetupDPI(float dpi);
        /// <summary>
        /// All three arrays are passed by reference, so the callee can hand back new arrays to the
        /// caller.
        /// </summary>
        void AddDictationInfos(string deviceStringType, ref string[] toConvertFiles, ref string[] convertedFiles, ref string[] importValues);
        bool ConvertSoundFile(string inFilename, string outFilename);
        void DecryptCIPFiles(ref string[] fileArray);
        bool ArePathsIdentical(string path1, string path2);
        bool IsLocalNetPathIdentical { get; }
        bool IsLocalNormalNetPathIdentical { get; }
        bool IsNetNormalNetPathIdentical { get; }
        String SoundFilePath { get; }
        int SoundState { get; }
        /// <summary>
        /// Writable, unlike SoundLengthMs, so callers can set the position as well as read it.
        /// </summary>
        double SoundPositionMs { get; set; }
        double SoundLengthMs { get; }
        int SoundCurrentVolumeLevel { get; }
        bool SoundMuteScanning { get; set; }
        bool SoundMutePlayback { get; set; }
        string SoundBackupFilePath { get; set; }
        short SoundDefaultWaveFormat { get; set; }
        int SoundDefaultSampleRate { get; set; }
        short SoundDefaultChannels { get; set; }
        void SoundSetPlayerDevice(int deviceNr);
        void SoundSetRecorderDevice(int deviceNr);
        /// <summary>
        /// The volume calls work with Single values; the Set and Change variants also return a
        /// Single.
        /// </summary>
        Single SoundGetRecorderDeviceVolume();
        Single SoundSetRecorderDeviceVolume(Single masterVolumeLevelScalar);
        Single SoundChangeRecorderDeviceVolume(Single masterVolumeLevelScalarChange);
        int SoundCheckForBackupFile(string filePath);
        int SoundOpenFile(string filePath);
        int SoundCloseFile();
        int SoundPlay();
        int SoundPause();
        int SoundStop();
        int SoundRewind();
        int SoundFastForward();
        int SoundRecord();
        /// <summary>
        /// Chunk text is addressed either by a tag string or by an index; filePath defaults to null
        /// in all four calls.
        /// </summary>
        string SoundGetChunkTextData(string chunkTag, string filePath = null);
        int SoundSetChunkTextData(string chunkTag, string text, string filePath = null);
        string SoundGetInfoChunkText(int index, string filePath = null);
        int SoundSetInfoChunkText(int index, string text, string filePath = null);
    }
}

using System;

namespace RalviDor
{
    /// <summary>
    /// Settings of the option tabs General, Player, FENBETEC user, Update, Speech recognition and
    /// Support, as the tabs read and write them through ValreRiaIni: the check boxes by setting
    /// name (their Tag in the XAML), the combo boxes by index. No WPF type here.
    /// </summary>
    internal static class OptionTabSettings
    {
        /// <summary>
        /// Each name here must also appear in WriteFlag. An unknown name throws ArgumentException.
        /// </summary>
        internal static bool ReadFlag(string setting)
        {
            switch (setting)
            {
                case "AutoImport": return ValreRiaIni.AutoImport;
                case "ImportEOL": return ValreRiaIni.ImportEOL;
                case "LoadandPlay": return ValreRiaIni.LoadandPlay;
                case "SpoolSound": return ValreRiaIni.SpoolSound;
                case "ClipWriterKeyboard": return ValreRiaIni.ClipWriterKeyboard;
                case "DistributeUserPhotoViaEmail": return ValreRiaIni.DistributeUserPhotoViaEmail;
                case "DisableInternetUpdate": return ValreRiaIni.DisableInternetUpdate;
                case "NoVoiceEOL": return ValreRiaIni.NoVoiceEOL;
                case "ImportToBGSR": return ValreRiaIni.ImportToBGSR;
                case "DictaPadYellowPointer": return ValreRiaIni.DictaPadYellowPointer;
                case "IsTxt": return ValreRiaIni.IsTxt;
                case "SRActive": return ValreRiaIni.SRActive;
                case "CompressSend": return ValreRiaIni.CompressSend;
                case "CurrentUserModel": return ValreRiaIni.CurrentUserModel;
                case "DictationBuffering": return ValreRiaIni.DictationBuffering;
                case "AWChatNewMessage": return ValreRiaIni.AWChatNewMessage;
                case "AutoLoadBGSRDra": return ValreRiaIni.AutoLoadBGSRDra;
                case "SumTimeOfFinDictations": return ValreRiaIni.SumTimeOfFinDictations;
                case "PlayUrgentMsgReceived": return ValreRiaIni.PlayUrgentMsgReceived;
                default: throw new ArgumentException("unknown setting: " + setting, "setting");
            }
        }

        internal static void WriteFlag(string setting, bool value)
        {
            switch (setting)
            {
                case "AutoImport": ValreRiaIni.AutoImport = value; break;
                case "ImportEOL": ValreRiaIni.ImportEOL = value; break;
                case "LoadandPlay": ValreRiaIni.LoadandPlay = value; break;
                case "SpoolSound": ValreRiaIni.SpoolSound = value; break;
                case "ClipWriterKeyboard": ValreRiaIni.ClipWriterKeyboard = value; break;
                case "DistributeUserPhotoViaEmail": ValreRiaIni.DistributeUserPhotoViaEmail = value; break;
                case "DisableInternetUpdate": ValreRiaIni.DisableInternetUpdate = value; break;
                case "NoVoiceEOL": ValreRiaIni.NoVoiceEOL = value; break;
                case "ImportToBGSR": ValreRiaIni.ImportToBGSR = value; break;
                case "DictaPadYellowPointer": ValreRiaIni.DictaPadYellowPointer = value; break;
                case "IsTxt": ValreRiaIni.IsTxt = value; break;
                case "SRActive": ValreRiaIni.SRActive = value; break;
                case "CompressSend": ValreRiaIni.CompressSend = value; break;
                case "CurrentUserModel": ValreRiaIni.CurrentUserModel = value; break;
                case "DictationBuffering": ValreRiaIni.DictationBuffering = value; break;
                case "AWChatNewMessage": ValreRiaIni.AWChatNewMessage = value; break;
                case "AutoLoadBGSRDra": ValreRiaIni.AutoLoadBGSRDra = value; break;
                case "SumTimeOfFinDictations": ValreRiaIni.SumTimeOfFinDictations = value; break;
                case "PlayUrgentMsgReceived": ValreRiaIni.PlayUrgentMsgReceived = value; break;
                default: throw new ArgumentException("unknown setting: " + setting, "setting");
            }
        }

        /// <summary>
        /// The command a changed check box reports to the host (with its new value), if any.
        /// </summary>
        internal static ProcessingDNWFKeys? FlagKey(string setting)
        {
            // Only these five flags report a command; the others are just stored.
            switch (setting)
            {
                case "AutoImport": return ProcessingDNWFKeys.GeneralTabRefreshImport;
                case "SpoolSound": return ProcessingDNWFKeys.PlayerTabSpoolSound;
                case "ClipWriterKeyboard": return ProcessingDNWFKeys.PlayerTabClipWriterKeyboard;
                case "DistributeUserPhotoViaEmail": return ProcessingDNWFKeys.FENBETECUserTabDistributeNewUserPhotoViaEmail;
                case "NoVoiceEOL": return ProcessingDNWFKeys.SpeechRecognitionTabNoVoiceCommand;
                default: return null;
            }
        }

        #region combo boxes (index <-> stored value)
        /// <summary>Dynamic spooling: Off, 5s ... 35s in steps of 5 (as on the recorder tab).</summary>
        internal static int DynamicSpoolingIndex { get { return (int)Math.Max(0, Math.Min(7, ValreRiaIni.RewindMulti / 5)); } }
        /// <summary>
        /// Inverse of the getter: index 3 stores 15. A stored 17 reads as 17 / 5 = 3, and stored
        /// values of 40 and more read as 7.
        /// </summary>
        internal static void SetDynamicSpoolingIndex(int index) { ValreRiaIni.RewindMulti = index * 5; }

        /// <summary>Seconds rewound after stop: 0s ... 10s.</summary>
        internal static int RewindOnStopIndex { get { return Math.Max(0, Math.Min(10, ValreRiaIni.RewindOnStop)); } }
        /// <summary>
        /// The index is the number of seconds. Stored values outside 0..10 show as the nearest end.
        /// </summary>
        internal static void SetRewindOnStopIndex(int index) { ValreRiaIni.RewindOnStop = index; }

        /// <summary>Quick back: 0s, then 5s ... 15s (index = seconds - 4); other stored values are brought into that range.</summary>
        internal static int QuickBackIndex
        {
            get
            {
                int seconds = ValreRiaIni.PlayQZValue;
                if (seconds <= 0) return 0;
                // A stored 3 reads as index 1 (5s), 9 as 5, and 20 as 11 (15s). Zero or less is
                // Off.
                return Math.Min(15, Math.Max(5, seconds)) - 4;
            }
        }
        /// <summary>
        /// Index 1 stores 5 and index 11 stores 15.
        /// </summary>
        internal static void SetQuickBackIndex(int index) { ValreRiaIni.PlayQZValue = index == 0 ? 0 : index + 4; }

        /// <summary>Automatic play time: Off, then 3s ... 30s (index = seconds - 2).</summary>
        internal static int AutoPlayTimeIndex { get { return ValreRiaIni.PreviewTime < 3 ? 0 : Math.Min(30, ValreRiaIni.PreviewTime) - 2; } }
        /// <summary>
        /// The getter shows a stored 1 or 2 as Off and caps at 30s, so 3 reads as 1 and 40 as 28.
        /// Index 28 stores 30.
        /// </summary>
        internal static void SetAutoPlayTimeIndex(int index) { ValreRiaIni.PreviewTime = index == 0 ? 0 : index + 2; }

        /// <summary>Title bar view: Off, zoom, remaining time, current position.</summary>
        internal static int TitlebarViewIndex { get { return Math.Max(0, Math.Min(3, ValreRiaIni.TitlebarView)); } }
        /// <summary>
        /// Stored values outside 0..3 show as the nearest entry.
        /// </summary>
        internal static void SetTitlebarViewIndex(int index) { ValreRiaIni.TitlebarView = index; }

        /// <summary>Delete old log files: never (0) or yearly (after 12 months).</summary>
        internal static int DeleteLogsIndex { get { return ValreRiaIni.DeleteLogsAfterMonths > 0 ? 1 : 0; } }
        /// <summary>
        /// Any positive month count shows as yearly, and choosing yearly always stores 12.
        /// </summary>
        internal static void SetDeleteLogsIndex(int index) { ValreRiaIni.DeleteLogsAfterMonths = index == 0 ? 0 : 12; }
        #endregion

        /// <summary>
        /// Footswitch ids as stored in ValreRiaIni.PlayDevice (the recorder tab's list, same ids).
        /// </summary>
        internal static readonly int[] FootswitchIds = { 1000, 11, 21, 8, 10, 20, 6, 7, 22, 23, 24, 25, 14, 15, 4, 5, 16, 13, 26, 1, 9, 3, 2, 0, 18, 19, 17, 12, 27, 28, 29 };

        internal static int FootswitchIndex
        {
            get
            {
                // A stored id that is not in the list shows as the first entry, id 1000.
                int index = Array.IndexOf(FootswitchIds, ValreRiaIni.PlayDevice);
                return index < 0 ? 0 : index;
            }
        }
        /// <summary>
        /// The index must lie within FootswitchIds (0..30), else the array access throws.
        /// </summary>
        internal static void SetFootswitchIndex(int index) { ValreRiaIni.PlayDevice = FootswitchIds[index]; }
    }
}

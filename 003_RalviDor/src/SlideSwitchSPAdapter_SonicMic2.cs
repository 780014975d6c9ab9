/*
 * Translates a slide switch and record/insert buttons into transport messages and LED states.
 * FS_STOP and FS_PLAY off events record Position, while their on events are rewritten by
 * StartMode, which REC and INS presses toggle and REW, FF or EOL_on reset to Play. In Rec or
 * Insert mode the green or orange LED blinks in stop and stays on in start. Unlike
 * SlideSwitchSPAdapter_CordEx there is no gate, so the first switch event is already translated,
 * and FS_UNK events are handled as well.
 */
using System;
using ValreRia.Core.Device;

namespace RalviDor
{
    internal class SlideSwitchSPAdapter_SonicMic2 : ValreRiaDeviceAdapter
    {
        private enum SlideSwitchPosition
        {
            Stop,
            Start
        }

        private enum Mode
        {
            Play,
            Rec,
            Insert
        }

        /// <summary>
        /// Defaults to Stop, and StartMode to Play, until the first switch off event or mode press.
        /// </summary>
        SlideSwitchPosition Position;

        Mode StartMode;

        public SlideSwitchSPAdapter_SonicMic2(DNFrameworkDevice frameworkDevice, IntPtr messageHwnd) : base(frameworkDevice, messageHwnd)
        {
        }

        public override void ProcessMessageEvent(DNDeviceMessageID messageId)
        {
            switch (messageId)
            {
                case DNDeviceMessageID.FS_STOP_on:
                    if (StartMode == Mode.Play)
                    {
                        SendMessageEvent(messageId, "0");
                    }
                    else
                    {
                        SetLEDStateEx(EnumLEDColor.EnumLEDColorRed, EnumLEDMode.EnumLEDModeOff);
                        // Example: StartMode Insert and FS_STOP_on turn red off, blink orange and
                        // send FS_INS_on with "0".
                        SetLEDStateEx((StartMode == Mode.Rec) ? EnumLEDColor.EnumLEDColorGreen : EnumLEDColor.EnumLEDColorOrange,
                            EnumLEDMode.EnumLEDModeBlink);
                        SendMessageEvent((StartMode == Mode.Rec) ? DNDeviceMessageID.FS_REC_on : DNDeviceMessageID.FS_INS_on,
                            "0");
                    }
                    break;
                case DNDeviceMessageID.FS_STOP_off:
                    // The off message follows the mode and is sent before Position changes:
                    // unchanged in Play, FS_REC_off in Rec, FS_INS_off in Insert.
                    SendMessageEvent((StartMode == Mode.Play) ? messageId : ((StartMode == Mode.Rec) ? DNDeviceMessageID.FS_REC_off : DNDeviceMessageID.FS_INS_off), "0");
                    Position = SlideSwitchPosition.Stop;
                    break;
                case DNDeviceMessageID.FS_PLAY_on:
                    if (StartMode == Mode.Play)
                    {
                        SendMessageEvent(DNDeviceMessageID.FS_PLAY_on, "1");
                    }
                    else
                    {
                        SetLEDStateEx(EnumLEDColor.EnumLEDColorRed, EnumLEDMode.EnumLEDModeOff);
                        SetLEDStateEx((StartMode == Mode.Rec) ? EnumLEDColor.EnumLEDColorGreen : EnumLEDColor.EnumLEDColorOrange, EnumLEDMode.EnumLEDModeOn);
                        SendMessageEvent((StartMode == Mode.Rec) ? DNDeviceMessageID.FS_REC_on : DNDeviceMessageID.FS_INS_on, "1");
                    }
                    break;
                case DNDeviceMessageID.FS_PLAY_off:
                    SendMessageEvent((StartMode == Mode.Play) ? messageId : ((StartMode == Mode.Rec) ? DNDeviceMessageID.FS_REC_off : DNDeviceMessageID.FS_INS_off), "1");
                    Position = SlideSwitchPosition.Start;
                    break;
                case DNDeviceMessageID.FS_REW_on:
                case DNDeviceMessageID.FS_FF_on:
                    StartMode = Mode.Play;
                    // Seeking resets to Play but turns only red off; green and orange are left as
                    // they were.
                    SetLEDStateEx(EnumLEDColor.EnumLEDColorRed, EnumLEDMode.EnumLEDModeOff);
                    SendMessageEvent(messageId);
                    break;
                case DNDeviceMessageID.FS_REW_off:
                case DNDeviceMessageID.FS_FF_off:
                    SetLEDStateEx(EnumLEDColor.EnumLEDColorRed, EnumLEDMode.EnumLEDModeOff);
                    // FF off carries "0" and REW off "1", independent of Position.
                    SendMessageEvent(messageId, (messageId == DNDeviceMessageID.FS_FF_off) ? "0" : "1");
                    break;
                case DNDeviceMessageID.FS_EOL_on:
                case DNDeviceMessageID.FS_EOL_off:
                    if (messageId == DNDeviceMessageID.FS_EOL_on)
                    {
                        StartMode = Mode.Play;
                    }
                    // EOL on and off both clear green and orange, but only EOL_on resets
                    // StartMode.
                    SetLEDStateEx(EnumLEDColor.EnumLEDColorGreen, EnumLEDMode.EnumLEDModeOff);
                    SetLEDStateEx(EnumLEDColor.EnumLEDColorOrange, EnumLEDMode.EnumLEDModeOff);
                    SendMessageEvent(messageId);
                    break;
                case DNDeviceMessageID.FS_REC_on:
                case DNDeviceMessageID.FS_INS_on:
                    {
                        bool isInsert = messageId == DNDeviceMessageID.FS_INS_on;
                        Mode mode = isInsert ? Mode.Insert : Mode.Rec;
                        EnumLEDColor color = isInsert ? EnumLEDColor.EnumLEDColorOrange : EnumLEDColor.EnumLEDColorGreen;
                        // Pressing the active mode's button returns to Play and clears its LED;
                        // any other mode takes over, with red off and its color blinking in Stop
                        // or steady in Start.
                        if (StartMode == mode)
                        {
                            StartMode = Mode.Play;
                            SetLEDStateEx(color, EnumLEDMode.EnumLEDModeOff);
                        }
                        else
                        {
                            StartMode = mode;
                            SetLEDStateEx(EnumLEDColor.EnumLEDColorRed, EnumLEDMode.EnumLEDModeOff);
                            SetLEDStateEx(color, (Position == SlideSwitchPosition.Stop) ? EnumLEDMode.EnumLEDModeBlink : EnumLEDMode.EnumLEDModeOn);
                        }
                        if (Position == SlideSwitchPosition.Stop)
                        {
                            SendMessageEvent(messageId, "0");
                        }
                        else
                        {
                            // Example: in Start with StartMode Insert, FS_INS_on toggles to Play
                            // and sends FS_PLAY_on with "1"; the matching FS_INS_off then sends
                            // FS_PLAY_off with "1".
                            SendMessageEvent((StartMode == Mode.Play) ? DNDeviceMessageID.FS_PLAY_on : messageId, "1");
                        }
                        break;
                    }
                case DNDeviceMessageID.FS_REC_off:
                case DNDeviceMessageID.FS_INS_off:
                    if (Position == SlideSwitchPosition.Stop)
                    {
                        SendMessageEvent(messageId, "0");
                    }
                    else
                    {
                        SendMessageEvent((StartMode == Mode.Play) ? DNDeviceMessageID.FS_PLAY_off : messageId, "1");
                    }
                    break;
                case DNDeviceMessageID.FS_UNK_off:
                    // Acts only in the start position: red goes off and FS_REW_off, FS_PLAY_on and
                    // FS_PLAY_off are sent in that order, all with "1"; in Stop the event is
                    // ignored.
                    if (Position == SlideSwitchPosition.Start)
                    {
                        SetLEDStateEx(EnumLEDColor.EnumLEDColorRed, EnumLEDMode.EnumLEDModeOff);
                        SendMessageEvent(DNDeviceMessageID.FS_REW_off, "1");
                        SendMessageEvent(DNDeviceMessageID.FS_PLAY_on, "1");
                        SendMessageEvent(DNDeviceMessageID.FS_PLAY_off, "1");
                    }
                    break;
                // Explicitly ignored, as is any message with no case.
                case DNDeviceMessageID.FS_UNK_on:
                    break;
            }
        }
    }
}

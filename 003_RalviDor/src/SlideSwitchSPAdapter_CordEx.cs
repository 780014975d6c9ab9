/*
 * Translates a slide switch and record/insert buttons into transport messages and LED states. The
 * switch reports its positions as FS_STOP and FS_PLAY events. Their off events record the
 * position, while their on events are rewritten according to StartMode, which REC and INS presses
 * toggle and REW, FF or EOL_on reset to Play. In Rec or Insert mode a stop or start goes out as
 * FS_REC or FS_INS, with the green or orange LED blinking in stop and steady in start. Switch
 * on/off events emit messages only after ReceivedAMessagePair has been set.
 */
using System;
using ValreRia.Core.Device;

namespace RalviDor
{
    internal class SlideSwitchSPAdapter_CordEx : ValreRiaDeviceAdapter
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
        /// Starts false, so switch events send nothing until one of STOP_off, PLAY_off, FF_off,
        /// REW_off, REC_off, INS_off or either EOL event arrives; STOP_off and PLAY_off still
        /// record Position while setting it. Nothing in this class clears it again.
        /// </summary>
        bool ReceivedAMessagePair;

        /// <summary>
        /// Defaults to Stop, the first enum member, until an FS_STOP_off or FS_PLAY_off arrives.
        /// </summary>
        SlideSwitchPosition Position;

        /// <summary>
        /// Defaults to Play, so switch events go out as themselves until REC or INS is pressed.
        /// </summary>
        Mode StartMode;

        public SlideSwitchSPAdapter_CordEx(DNFrameworkDevice frameworkDevice, IntPtr messageHwnd) : base(frameworkDevice, messageHwnd)
        {
        }

        public override void ProcessMessageEvent(DNDeviceMessageID messageId)
        {
            switch (messageId)
            {
                case DNDeviceMessageID.FS_STOP_on:
                    if (ReceivedAMessagePair)
                    {
                        if (StartMode == Mode.Play)
                        {
                            SendMessageEvent(messageId, "0");
                        }
                        else
                        {
                            // Example: StartMode Rec and FS_STOP_on turn red off, blink green and
                            // send FS_REC_on with "0" instead of FS_STOP_on.
                            SetLEDStateEx(EnumLEDColor.EnumLEDColorRed, EnumLEDMode.EnumLEDModeOff);
                            SetLEDStateEx((StartMode == Mode.Rec) ? EnumLEDColor.EnumLEDColorGreen : EnumLEDColor.EnumLEDColorOrange, EnumLEDMode.EnumLEDModeBlink);
                            SendMessageEvent((StartMode == Mode.Rec) ? DNDeviceMessageID.FS_REC_on : DNDeviceMessageID.FS_INS_on, "0");
                        }
                    }
                    break;
                case DNDeviceMessageID.FS_STOP_off:
                    if (ReceivedAMessagePair)
                    {
                        // The off event follows the mode: unchanged in Play, FS_REC_off in Rec,
                        // FS_INS_off in Insert; it is sent before Position is updated.
                        SendMessageEvent((StartMode == Mode.Play) ? messageId : ((StartMode == Mode.Rec) ? DNDeviceMessageID.FS_REC_off : DNDeviceMessageID.FS_INS_off), "0");
                    }
                    Position = SlideSwitchPosition.Stop;
                    ReceivedAMessagePair = true;
                    break;
                case DNDeviceMessageID.FS_PLAY_on:
                    if (ReceivedAMessagePair)
                    {
                        if (StartMode == Mode.Play)
                        {
                            SendMessageEvent(DNDeviceMessageID.FS_PLAY_on, "1");
                        }
                        else
                        {
                            SetLEDStateEx(EnumLEDColor.EnumLEDColorRed, EnumLEDMode.EnumLEDModeOff);
                            SetLEDStateEx((StartMode == Mode.Rec) ? EnumLEDColor.EnumLEDColorGreen : EnumLEDColor.EnumLEDColorOrange,
                                EnumLEDMode.EnumLEDModeOn);
                            SendMessageEvent((StartMode == Mode.Rec) ? DNDeviceMessageID.FS_REC_on : DNDeviceMessageID.FS_INS_on, "1");
                        }
                    }
                    break;
                case DNDeviceMessageID.FS_PLAY_off:
                    if (ReceivedAMessagePair)
                    {
                        SendMessageEvent((StartMode == Mode.Play) ? messageId : ((StartMode == Mode.Rec) ? DNDeviceMessageID.FS_REC_off : DNDeviceMessageID.FS_INS_off), "1");
                    }
                    Position = SlideSwitchPosition.Start;
                    ReceivedAMessagePair = true;
                    break;
                case DNDeviceMessageID.FS_REW_on:
                case DNDeviceMessageID.FS_FF_on:
                    // Seeking leaves record and insert mode, so both mode LEDs go off and the
                    // message is forwarded without a parameter.
                    StartMode = Mode.Play;
                    SetLEDStateEx(EnumLEDColor.EnumLEDColorGreen, EnumLEDMode.EnumLEDModeOff);
                    SetLEDStateEx(EnumLEDColor.EnumLEDColorOrange, EnumLEDMode.EnumLEDModeOff);
                    SendMessageEvent(messageId);
                    break;
                case DNDeviceMessageID.FS_FF_off:
                    // FF and REW off carry fixed parameters, "0" for FF and "1" for REW,
                    // regardless of Position.
                    SendMessageEvent(messageId, "0");
                    ReceivedAMessagePair = true;
                    break;
                case DNDeviceMessageID.FS_REW_off:
                    SendMessageEvent(messageId, "1");
                    ReceivedAMessagePair = true;
                    break;
                case DNDeviceMessageID.FS_EOL_on:
                case DNDeviceMessageID.FS_EOL_off:
                    if (messageId == DNDeviceMessageID.FS_EOL_on)
                    {
                        StartMode = Mode.Play;
                    }
                    SetLEDStateEx(EnumLEDColor.EnumLEDColorGreen, EnumLEDMode.EnumLEDModeOff);
                    SetLEDStateEx(EnumLEDColor.EnumLEDColorOrange, EnumLEDMode.EnumLEDModeOff);
                    SendMessageEvent(messageId);
                    ReceivedAMessagePair = true;
                    break;
                case DNDeviceMessageID.FS_REC_on:
                case DNDeviceMessageID.FS_INS_on:
                    {
                        bool isInsert = messageId == DNDeviceMessageID.FS_INS_on;
                        Mode mode = (isInsert ? Mode.Insert : Mode.Rec);
                        EnumLEDColor color = (isInsert ? EnumLEDColor.EnumLEDColorOrange : EnumLEDColor.EnumLEDColorGreen);
                        // Pressing the button of the active mode toggles back to Play and turns
                        // its LED off; otherwise the new mode replaces the old one, red goes off,
                        // and the new color blinks in Stop or stays on in Start.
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
                            // Example: in Start with StartMode Rec, FS_REC_on toggles to Play,
                            // turns green off and sends FS_PLAY_on with "1"; in Stop the press is
                            // always forwarded as itself with "0".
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
                        // Mirrors the on case, so a toggle back to Play ends with FS_PLAY_off
                        // instead of FS_REC_off or FS_INS_off.
                        SendMessageEvent((StartMode == Mode.Play) ? DNDeviceMessageID.FS_PLAY_off : messageId, "1");
                    }
                    ReceivedAMessagePair = true;
                    break;
            }
        }
    }
}

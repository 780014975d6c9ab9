/*
 * Maps slide switch messages to outgoing messages while remembering the last REWIND or FASTFORWARD
 * in LastFfRew, which decides whether play and stop messages are sent or swallowed. Each call
 * first updates Position and PlayMode and picks flags. It then sends a mode-specific TOGGLE whose
 * value is "0" in Stop and "1" in Play, redraws the LEDs, and finally sends follow-up messages.
 * STOP and PLAYAUTOREPEAT clear LastFfRew, so a seek affects the messages up to the next of those.
 */
using System;
using ValreRia.Core.Device;

namespace RalviDor
{
    internal class SlideSwitchPSAdapter_ZentevikSM3520 : ValreRiaDeviceAdapter
    {
        public SlideSwitchPSAdapter_ZentevikSM3520(DNFrameworkDevice frameworkDevice, IntPtr messageHwnd)
            : base(frameworkDevice, messageHwnd)
        { }

        public override void ProcessMessageEvent(DNDeviceMessageID messageId)
        {
            bool adjustStatus = false;
            // LEDs are redrawn by default; seek, stop and autorepeat messages opt out, as do
            // toggles that enter Rec or Insert.
            bool adjustLeds = true;

            switch (messageId)
            {
                case DNDeviceMessageID.PLAYSTOP:
                    // A pending seek suppresses the stop toggle; Position is set before the send
                    // step, so the value sent is "0".
                    adjustStatus = LastFfRew == 0;
                    Position = SlideSwitchPosition.Stop;
                    break;
                case DNDeviceMessageID.PLAYTOGGLE:
                    // After FASTFORWARD, PLAYTOGGLE resends FASTFORWARD and still sends the play
                    // toggle; after REWIND it sends no toggle.
                    if (LastFfRew == DNDeviceMessageID.FASTFORWARD)
                    {
                        SendMessageEvent(DNDeviceMessageID.FASTFORWARD);
                        adjustStatus = true;
                    }
                    else
                    {
                        adjustStatus = LastFfRew == 0;
                    }
                    Position = SlideSwitchPosition.Play;
                    break;

                case DNDeviceMessageID.REWIND:
                case DNDeviceMessageID.FASTFORWARD:
                case DNDeviceMessageID.PLAYAUTOREPEAT:
                case DNDeviceMessageID.STOP:
                    adjustLeds = false;
                    break;
                case DNDeviceMessageID.REC:
                case DNDeviceMessageID.INSERT:
                    PlayMode = Mode.Play;
                    break;
                case DNDeviceMessageID.RECTOGGLE:
                    if (PlayMode == Mode.Rec)
                    {
                        PlayMode = Mode.Play;
                    }
                    else
                    {
                        PlayMode = Mode.Rec;
                        adjustLeds = false;
                    }
                    // Only in Play does switching mode emit the new mode's toggle with "1"; the
                    // matching autorepeat follows in the last switch.
                    adjustStatus = Position == SlideSwitchPosition.Play;
                    break;
                case DNDeviceMessageID.INSERTTOGGLE:
                    if (PlayMode == Mode.Insert)
                    {
                        PlayMode = Mode.Play;
                    }
                    else
                    {
                        PlayMode = Mode.Insert;
                        adjustLeds = false;
                    }
                    adjustStatus = Position == SlideSwitchPosition.Play;
                    break;
                case DNDeviceMessageID.MOTION:
                    SendMessageEvent(DNDeviceMessageID.MOTION);
                    PlayMode = Mode.Play;
                    break;
                case DNDeviceMessageID.SPEEDCONTROLTOGGLE:
                    // LEDs are cleared only in Play mode; in Rec or Insert they are left as they
                    // are.
                    adjustLeds = PlayMode == Mode.Play;
                    break;
            }

            if (adjustStatus)
            {
                // PlayMode has already been updated, so a RECTOGGLE that enters Rec sends
                // RECTOGGLE and one that leaves it sends PLAYTOGGLE.
                Mode playMode = PlayMode;
                DNDeviceMessageID sendMessageId = 
                      (playMode == Mode.Rec) ? DNDeviceMessageID.RECTOGGLE 
                    : (playMode == Mode.Insert) ? DNDeviceMessageID.INSERTTOGGLE 
                    : DNDeviceMessageID.PLAYTOGGLE;
                SendMessageEvent(sendMessageId, Position == SlideSwitchPosition.Stop ? "0" : "1");
            }

            if (adjustLeds)
            {
                if (PlayMode == Mode.Play)
                {
                    CleanupAllLED();
                }
                else if (Position == SlideSwitchPosition.Stop)
                {
                    SetLEDState(PlayMode == Mode.Insert ? EnumLEDStatus.INSERTPLAY : EnumLEDStatus.PLAY);
                }
            }

            switch (messageId)
            {
                case DNDeviceMessageID.PLAYSTOP:
                    // After REWIND, PLAYSTOP sends REWIND instead of a toggle.
                    if (LastFfRew == DNDeviceMessageID.REWIND)
                    {
                        SendMessageEvent(DNDeviceMessageID.REWIND);
                    }
                    break;
                case DNDeviceMessageID.STOP:
                case DNDeviceMessageID.PLAYAUTOREPEAT:
                    // Autorepeat is sent when no seek is pending, or for PLAYAUTOREPEAT after
                    // FASTFORWARD; a pending REWIND swallows it. Example in Play mode:
                    // FASTFORWARD, PLAYTOGGLE, PLAYAUTOREPEAT sends FASTFORWARD, PLAYTOGGLE "1",
                    // then PLAYAUTOREPEAT "1".
                    if (LastFfRew == 0 || (messageId == DNDeviceMessageID.PLAYAUTOREPEAT && LastFfRew == DNDeviceMessageID.FASTFORWARD))
                    {
                        DNDeviceMessageID sendMessageId = 
                              (PlayMode == Mode.Rec) ? DNDeviceMessageID.RECAUTOREPEAT 
                            : (PlayMode == Mode.Insert) ? DNDeviceMessageID.INSERTAUTOREPEAT
                            : DNDeviceMessageID.PLAYAUTOREPEAT;
                        SendMessageEvent(sendMessageId, Position == SlideSwitchPosition.Stop ? "0" : "1");
                    }
                    LastFfRew = 0;
                    break;
                case DNDeviceMessageID.REC:
                case DNDeviceMessageID.INSERT:
                    SendMessageEvent(messageId);
                    break;
                case DNDeviceMessageID.REWIND:
                case DNDeviceMessageID.FASTFORWARD:
                    // Only recorded here; the seek message itself is sent later, by PLAYTOGGLE or
                    // PLAYSTOP.
                    LastFfRew = messageId;
                    break;
                case DNDeviceMessageID.RECTOGGLE:
                    if (Position == SlideSwitchPosition.Play)
                    {
                        SendMessageEvent(PlayMode == Mode.Rec ? DNDeviceMessageID.RECAUTOREPEAT : DNDeviceMessageID.PLAYAUTOREPEAT, "1");
                    }
                    break;
                case DNDeviceMessageID.INSERTTOGGLE:
                    if (Position == SlideSwitchPosition.Play)
                    {
                        SendMessageEvent(PlayMode == Mode.Insert ? DNDeviceMessageID.INSERTAUTOREPEAT : DNDeviceMessageID.PLAYAUTOREPEAT, "1");
                    }
                    break;
                case DNDeviceMessageID.MOTION:
                    // MOTION yields MOTION before the LED step and MOTION_BACK after it.
                    SendMessageEvent(DNDeviceMessageID.MOTION_BACK);
                    break;
                case DNDeviceMessageID.SPEEDCONTROLTOGGLE:
                    SendMessageEvent(DNDeviceMessageID.SPEEDCONTROLTOGGLE);
                    break;
                case DNDeviceMessageID.MOTION_REW:
                    // MOTION_REW is forwarded only in Stop.
                    if (Position == SlideSwitchPosition.Stop)
                    {
                        SendMessageEvent(DNDeviceMessageID.MOTION_REW);
                    }
                    break;
            }
        }

        private enum SlideSwitchPosition
        {
            Stop,
            Play
        }

        private enum Mode
        {
            Play,
            Rec,
            Insert
        }

        /// <summary>
        /// All start at their zero value: Stop, Play mode, and LastFfRew 0, meaning no pending
        /// seek.
        /// </summary>
        private SlideSwitchPosition Position;
        private Mode PlayMode;
        private DNDeviceMessageID LastFfRew;
    }
}

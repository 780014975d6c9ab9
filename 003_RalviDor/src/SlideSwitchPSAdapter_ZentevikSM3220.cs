/*
 * Maps slide switch messages to outgoing messages in four passes over one incoming ID. The first
 * pass updates PlayMode and may redraw the LEDs. The second chooses a pass-through or a
 * mode-specific action from the current Position, and the third sends that action translated into
 * the PLAY, REC or INSERT family. Only then is Position updated, so each message is judged by the
 * position before it arrived. SuppressInstructions carries over between calls so that a run of
 * SPEEDCONTROLTOGGLE messages in Play is forwarded once.
 */
using System;
using ValreRia.Core.Device;

namespace RalviDor
{
    internal class SlideSwitchPSAdapter_ZentevikSM3220 : ValreRiaDeviceAdapter
    {
        public SlideSwitchPSAdapter_ZentevikSM3220(DNFrameworkDevice frameworkDevice, IntPtr messageHwnd)
            : base(frameworkDevice, messageHwnd)
        { }

        public override void ProcessMessageEvent(DNDeviceMessageID messageId)
        {
            // Set by the first switch; only when true are the LEDs redrawn for the new PlayMode.
            bool adjustLeds = false;
            switch (messageId)
            {
                case DNDeviceMessageID.REC:
                case DNDeviceMessageID.INSERT:
                case DNDeviceMessageID.MOTION:
                    PlayMode = Mode.Play;
                    adjustLeds = true;
                    break;
                case DNDeviceMessageID.RECTOGGLE:
                case DNDeviceMessageID.INSERTTOGGLE:
                    // Repeating the toggle of the active mode returns to Play, but the LEDs are
                    // then redrawn only in Stop. Any other toggle selects its own mode, so
                    // INSERTTOGGLE while in Rec switches straight to Insert.
                    if ((PlayMode == Mode.Rec && messageId == DNDeviceMessageID.RECTOGGLE)
                        || (PlayMode == Mode.Insert && messageId == DNDeviceMessageID.INSERTTOGGLE))
                    {
                        PlayMode = Mode.Play;
                        adjustLeds = Position == SlideSwitchPosition.Stop;
                    }
                    else
                    {
                        PlayMode = messageId == DNDeviceMessageID.INSERTTOGGLE ? Mode.Insert : Mode.Rec;
                        adjustLeds = true;
                    }
                    break;
                case DNDeviceMessageID.PLAYSTOP:
                    adjustLeds = Position == SlideSwitchPosition.Play;
                    break;
                // Listed so these leave LEDs and PlayMode untouched, like any ID without a case.
                case DNDeviceMessageID.MOTION_BACK:
                case DNDeviceMessageID.RECAUTOREPEAT:
                case DNDeviceMessageID.INSERTAUTOREPEAT:
                    break;
            }
            if (adjustLeds)
            {
                // Play clears every LED; Insert shows INSERTPLAY and Rec shows PLAY.
                if (PlayMode == Mode.Play)
                {
                    CleanupAllLED();
                }
                else
                {
                    SetLEDState(PlayMode == Mode.Insert ? EnumLEDStatus.INSERTPLAY : EnumLEDStatus.PLAY);
                }
            }

            // skipValue stays null when nothing mode-specific is sent; isPressLeft picks the
            // TOGGLE rather than the AUTOREPEAT message of the family.
            string skipValue = null;
            bool isPressLeft = false;
            switch (Position)
            {
                // In Stop these IDs pass through as they are, and the two play messages become
                // mode-specific with "1".
                case SlideSwitchPosition.Stop:
                    switch (messageId)
                    {
                        case DNDeviceMessageID.REC:
                        case DNDeviceMessageID.INSERT:
                        case DNDeviceMessageID.REWIND:
                        case DNDeviceMessageID.FASTFORWARD:
                        case DNDeviceMessageID.MOTION_BACK:
                        case DNDeviceMessageID.MOTION:
                        case DNDeviceMessageID.MOTION_REW:
                        case DNDeviceMessageID.SPEEDCONTROLTOGGLE:
                            SendMessageEvent(messageId);
                            break;


                        case DNDeviceMessageID.PLAYTOGGLE:
                            skipValue = "1";
                            isPressLeft = true;
                            break;
                        case DNDeviceMessageID.PLAYAUTOREPEAT:
                            skipValue = "1";
                            break;
                    }
                    break;
                case SlideSwitchPosition.Play:
                    switch (messageId)
                    {
                        // In Play, toggle and autorepeat messages map to "1" and the stop messages
                        // to "0". PLAYTOGGLE and PLAYAUTOREPEAT have no case here and send
                        // nothing.
                        case DNDeviceMessageID.RECTOGGLE:
                        case DNDeviceMessageID.INSERTTOGGLE:
                            skipValue = "1";
                            isPressLeft = true;
                            break;
                        case DNDeviceMessageID.RECAUTOREPEAT:
                        case DNDeviceMessageID.INSERTAUTOREPEAT:
                            skipValue = "1";
                            break;
                        case DNDeviceMessageID.PLAYSTOP:
                            skipValue = "0";
                            isPressLeft = true;
                            break;
                        case DNDeviceMessageID.STOP:
                            skipValue = "0";
                            break;
                        case DNDeviceMessageID.REC:
                        case DNDeviceMessageID.INSERT:
                        case DNDeviceMessageID.MOTION:
                        case DNDeviceMessageID.MOTION_BACK:
                            SendMessageEvent(messageId);
                            break;

                        case DNDeviceMessageID.REWIND:
                        case DNDeviceMessageID.FASTFORWARD:
                            // After the seek message, play is restarted with PLAYTOGGLE and
                            // PLAYAUTOREPEAT whatever PlayMode is.
                            SendMessageEvent(messageId);
                            
                            SendMessageEvent(DNDeviceMessageID.PLAYTOGGLE, "1");
                            SendMessageEvent(DNDeviceMessageID.PLAYAUTOREPEAT, "1");

                            break;
                        case DNDeviceMessageID.SPEEDCONTROLTOGGLE:
                            // Only the first SPEEDCONTROLTOGGLE of a run is forwarded; the flag
                            // then blocks repeats.
                            if(!SuppressInstructions)
                            {
                                SendMessageEvent(messageId);
                            }
                            SuppressInstructions = true;
                            break;
                    }

                    // Any other message in Play ends the run, except MOTION_REW, which keeps
                    // suppression; in Stop the flag is left as it is.
                    if (messageId != DNDeviceMessageID.SPEEDCONTROLTOGGLE && messageId != DNDeviceMessageID.MOTION_REW)
                    {
                        SuppressInstructions = false;
                    }

                    break;
            }

            if (skipValue != null)
            {
                // For example, PLAYSTOP in Play with PlayMode Rec sends RECTOGGLE "0", and
                // PLAYAUTOREPEAT in Stop with PlayMode Play sends PLAYAUTOREPEAT "1".
                switch (PlayMode)
                {
                    case Mode.Play:
                        SendMessageEvent(isPressLeft ? DNDeviceMessageID.PLAYTOGGLE : DNDeviceMessageID.PLAYAUTOREPEAT, skipValue);
                        break;
                    case Mode.Rec:
                        SendMessageEvent(isPressLeft ? DNDeviceMessageID.RECTOGGLE : DNDeviceMessageID.RECAUTOREPEAT, skipValue);
                        break;
                    case Mode.Insert:
                        SendMessageEvent(isPressLeft ? DNDeviceMessageID.INSERTTOGGLE : DNDeviceMessageID.INSERTAUTOREPEAT, skipValue);
                        break;
                }
            }

            // Moving Position here, after routing, makes the first PLAYAUTOREPEAT be handled as a
            // Stop-position message.
            switch (messageId)
            {
                case DNDeviceMessageID.PLAYAUTOREPEAT:
                    Position = SlideSwitchPosition.Play;
                    break;
                case DNDeviceMessageID.STOP:
                    Position = SlideSwitchPosition.Stop;
                    break;
            }
        }

        /// <summary>
        /// Stop is first, so a new adapter starts in Stop with PlayMode Play and no suppression.
        /// </summary>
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

        private SlideSwitchPosition Position;
        private Mode PlayMode;
        private bool SuppressInstructions;
    }
}

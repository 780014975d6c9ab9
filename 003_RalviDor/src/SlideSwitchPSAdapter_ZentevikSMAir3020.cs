/*
 * Maps slide switch messages to outgoing messages for a switch with four positions, Stop, Play, FF
 * and Rew, and drives the LEDs from a PlayMode of Play, Rec or Insert. Seek messages only move
 * Position; the seek is sent when the switch leaves that position, on PLAYAUTOREPEAT or STOP.
 * SetPlayMode stores a mode and sets its LEDs, and calling it with the current PlayMode just
 * reapplies them. DefaultPlayActions sends the current mode's TOGGLE, LEDs and AUTOREPEAT with
 * "1", and STOP from Play sends the same family with "0".
 */
using System;
using ValreRia.Core.Device;

namespace RalviDor
{
    internal class SlideSwitchPSAdapter_ZentevikSMAir3020 : ValreRiaDeviceAdapter
    {
        public SlideSwitchPSAdapter_ZentevikSMAir3020(DNFrameworkDevice frameworkDevice, IntPtr messageHwnd)
            : base(frameworkDevice, messageHwnd)
        { }

        public override void ProcessMessageEvent(DNDeviceMessageID messageId)
        {
            switch (messageId)
            {
                // REC and INSERT drop back to Play mode, clearing the LEDs, before being
                // forwarded.
                case DNDeviceMessageID.REC:
                case DNDeviceMessageID.INSERT:
                    SetPlayMode(Mode.Play);
                    SendMessageEvent(messageId);
                    break;

                // Nothing is sent on entering FF or Rew; the position is remembered for the next
                // PLAYAUTOREPEAT or STOP.
                case DNDeviceMessageID.FASTFORWARD:
                    Position = SlideSwitchPosition.FF;
                    break;
                case DNDeviceMessageID.REWIND:
                    Position = SlideSwitchPosition.Rew;
                    break;
                case DNDeviceMessageID.PLAYAUTOREPEAT:
                    // Leaving FF for Play sends FASTFORWARD before the play sequence; leaving Rew
                    // this way sends no REWIND.
                    if (Position == SlideSwitchPosition.FF)
                    {
                        SendMessageEvent(DNDeviceMessageID.FASTFORWARD);
                    }
                    Position = SlideSwitchPosition.Play;
                    DefaultPlayActions();
                    break;
                case DNDeviceMessageID.STOP:
                    // From Play, the stop sequence mirrors DefaultPlayActions with "0" and keeps
                    // PlayMode, so the mode's LEDs stay set.
                    if (Position == SlideSwitchPosition.Play)
                    {
                        switch (PlayMode)
                        {
                            case Mode.Play:
                                SendMessageEvent(DNDeviceMessageID.PLAYTOGGLE, "0");
                                CleanupAllLED();
                                SendMessageEvent(DNDeviceMessageID.PLAYAUTOREPEAT, "0");
                                break;
                            case Mode.Insert:
                                SendMessageEvent(DNDeviceMessageID.INSERTTOGGLE, "0");
                                SetLEDStateEx(1, EnumLEDColor.LED_Green, EnumLEDMode.Blink);
                                SendMessageEvent(DNDeviceMessageID.INSERTAUTOREPEAT, "0");
                                break;
                            case Mode.Rec:
                                SendMessageEvent(DNDeviceMessageID.RECTOGGLE, "0");
                                SetLEDStateEx(1, EnumLEDColor.LED_Yellow, EnumLEDMode.Off);
                                SetLEDStateEx(1, EnumLEDColor.LED_Red, EnumLEDMode.Blink);
                                SendMessageEvent(DNDeviceMessageID.RECAUTOREPEAT, "0");
                                break;
                        }
                    }
                    else if (Position != SlideSwitchPosition.Stop)
                    {
                        CleanupAllLED();
                        SendMessageEvent(Position == SlideSwitchPosition.FF ? DNDeviceMessageID.FASTFORWARD : DNDeviceMessageID.REWIND);
                    }
                    Position = SlideSwitchPosition.Stop;
                    break;

                case DNDeviceMessageID.MOTION:
                // Both reset to Play mode, which clears the LEDs, but are forwarded only in Play
                // or Stop, so they are dropped while seeking.
                case DNDeviceMessageID.MOTION_BACK:
                    SetPlayMode(Mode.Play);
                    if (Position == SlideSwitchPosition.Play || Position == SlideSwitchPosition.Stop)
                    {
                        SendMessageEvent(messageId);
                    }
                    break;
                case DNDeviceMessageID.SPEEDCONTROLTOGGLE:
                    // Reapplies the current mode's LEDs without changing the mode, then applies
                    // the same position check.
                    SetPlayMode(PlayMode);
                    if (Position == SlideSwitchPosition.Play || Position == SlideSwitchPosition.Stop)
                    {
                        SendMessageEvent(messageId);
                    }
                    break;
                case DNDeviceMessageID.MOTION_REW:
                    // In Play mode, MOTION_REW restarts play in any position; otherwise it
                    // reapplies the LEDs and is forwarded only in Stop.
                    if (PlayMode == Mode.Play)
                    {
                        DefaultPlayActions();
                    }
                    else
                    {
                        SetPlayMode(PlayMode);
                        if (Position == SlideSwitchPosition.Stop)
                        {
                            SendMessageEvent(messageId);
                        }
                    }
                    break;
                case DNDeviceMessageID.INSERTTOGGLE:
                    // In Stop the toggle only flips between Insert and Play. In Play, entering
                    // Insert forwards INSERTTOGGLE "1" while leaving it sends nothing. In FF or
                    // Rew the LEDs are cleared and PlayMode is kept.
                    switch (Position)
                    {
                        case SlideSwitchPosition.Stop:
                            SetPlayMode(PlayMode == Mode.Insert ? Mode.Play : Mode.Insert);
                            break;
                        case SlideSwitchPosition.Play:
                            if (PlayMode == Mode.Insert)
                            {
                                SetPlayMode(Mode.Play);
                            }
                            else
                            {
                                SendMessageEvent(messageId, "1");
                                SetPlayMode(Mode.Insert);
                            }
                            break;
                        default:
                            CleanupAllLED();
                            break;
                    }
                    break;
                case DNDeviceMessageID.INSERTAUTOREPEAT:
                    // In Play with Play mode this restarts play; with Rec or Insert it reapplies
                    // the LEDs and forwards INSERTAUTOREPEAT "1", even when the mode is Rec.
                    // Outside Play only the LEDs are reapplied.
                    if (Position == SlideSwitchPosition.Play)
                    {
                        if (PlayMode == Mode.Play)
                        {
                            DefaultPlayActions();
                        }
                        else
                        {
                            SetPlayMode(PlayMode);
                            SendMessageEvent(messageId, "1");
                        }
                    }
                    else
                    {
                        SetPlayMode(PlayMode);
                    }
                    break;
                case DNDeviceMessageID.RECTOGGLE:
                    // Same pattern as INSERTTOGGLE, except that entering Rec in Play runs the
                    // whole record sequence.
                    switch (Position)
                    {
                        case SlideSwitchPosition.Stop:
                            SetPlayMode(PlayMode == Mode.Rec ? Mode.Play : Mode.Rec);
                            break;
                        case SlideSwitchPosition.Play:
                            if (PlayMode == Mode.Rec)
                            {
                                SetPlayMode(Mode.Play);
                            }
                            else
                            {
                                // Set directly, not through SetPlayMode, because
                                // DefaultPlayActions sets the Rec LEDs itself between RECTOGGLE
                                // and RECAUTOREPEAT.
                                PlayMode = Mode.Rec;
                                DefaultPlayActions();
                            }
                            break;
                        default:
                            CleanupAllLED();
                            break;
                    }
                    break;
                case DNDeviceMessageID.RECAUTOREPEAT:
                    // In Play this resends the current mode's sequence, which need not be Rec's.
                    if (Position == SlideSwitchPosition.Play)
                    {
                        DefaultPlayActions();
                    }
                    else
                    {
                        SetPlayMode(PlayMode);
                    }
                    break;
            }
        }

        private void SetPlayMode(Mode value)
        {
            // The assignment inside the switch stores the mode before its LEDs are set; Rec turns
            // yellow off before blinking red.
            switch (PlayMode = value)
            {
                case Mode.Play:
                    CleanupAllLED();
                    break;
                case Mode.Insert:
                    SetLEDStateEx(1, EnumLEDColor.LED_Green, EnumLEDMode.Blink);
                    break;
                case Mode.Rec:
                    SetLEDStateEx(1, EnumLEDColor.LED_Yellow, EnumLEDMode.Off);
                    SetLEDStateEx(1, EnumLEDColor.LED_Red, EnumLEDMode.Blink);
                    break;
            }
        }

        private void DefaultPlayActions()
        {
            // Sends the toggle, then the LEDs, then the autorepeat, so the LED change lands
            // between the two messages.
            switch (PlayMode)
            {
                case Mode.Play:
                    SendMessageEvent(DNDeviceMessageID.PLAYTOGGLE, "1");
                    CleanupAllLED();
                    SendMessageEvent(DNDeviceMessageID.PLAYAUTOREPEAT, "1");
                    break;
                case Mode.Insert:
                    SendMessageEvent(DNDeviceMessageID.INSERTTOGGLE, "1");
                    SetLEDStateEx(1, EnumLEDColor.LED_Green, EnumLEDMode.Blink);
                    SendMessageEvent(DNDeviceMessageID.INSERTAUTOREPEAT, "1");
                    break;
                case Mode.Rec:
                    SendMessageEvent(DNDeviceMessageID.RECTOGGLE, "1");
                    SetLEDStateEx(1, EnumLEDColor.LED_Yellow, EnumLEDMode.Off);
                    SetLEDStateEx(1, EnumLEDColor.LED_Red, EnumLEDMode.Blink);
                    SendMessageEvent(DNDeviceMessageID.RECAUTOREPEAT, "1");
                    break;
            }
        }

        /// <summary>
        /// Stop is first, so a new adapter starts in Stop with PlayMode Play.
        /// </summary>
        private enum SlideSwitchPosition
        {
            Stop,
            FF,
            Play,
            Rew
        }

        private enum Mode
        {
            Play,
            Rec,
            Insert
        }

        private SlideSwitchPosition Position;
        private Mode PlayMode;
    }
}

/*
 * Turns messages from a two-position slide switch into the message sequence that is sent on. It
 * tracks the switch Position and a RecMode flag that the red LED mirrors. PLAYAUTOREPEAT moves
 * Position to Play and STOP moves it back to Stop; other messages read Position to decide whether
 * the play actions are repeated. SetRecMode keeps RecMode and the LED in step, and
 * DefaultPlayActions emits the toggle and autorepeat pair for whichever mode is armed.
 */
using System;
using ValreRia.Core.Device;

namespace RalviDor
{
    internal class SlideSwitchPSAdapter_ZentevikDPM8200 : ValreRiaDeviceAdapter
    {
        public SlideSwitchPSAdapter_ZentevikDPM8200(DNFrameworkDevice frameworkDevice, IntPtr messageHwnd)
            : base(frameworkDevice, messageHwnd)
        { }

        public override void ProcessMessageEvent(DNDeviceMessageID messageId)
        {
            switch (messageId)
            {
                // One incoming MOTION yields MOTION and then MOTION_BACK, after record mode is
                // dropped.
                case DNDeviceMessageID.MOTION:
                    SetRecMode(false);
                    SendMessageEvent(DNDeviceMessageID.MOTION);
                    SendMessageEvent(DNDeviceMessageID.MOTION_BACK);
                    break;
                case DNDeviceMessageID.MOTION_BACK:
                // Both are ignored in Stop; in Play they resend the full play sequence.
                case DNDeviceMessageID.RECAUTOREPEAT:
                    if (Position == SlideSwitchPosition.Play)
                    {
                        DefaultPlayActions();
                    }
                    break;
                case DNDeviceMessageID.RECTOGGLE:
                    // Only arming record mode while in Play resends the play sequence; disarming
                    // it in Play sends nothing.
                    SetRecMode(!RecMode);
                    if (Position == SlideSwitchPosition.Play && RecMode)
                    {
                        DefaultPlayActions();
                    }
                    break;
                case DNDeviceMessageID.STOP:
                    Position = SlideSwitchPosition.Stop;
                    // Blink shows that record mode is still armed after stopping, since RecMode is
                    // not cleared here.
                    EnumLEDMode mode = RecMode ? EnumLEDMode.Blink : EnumLEDMode.Off;
                    SendMessageEvent(DNDeviceMessageID.PLAYSTOP);
                    SetLEDStateEx(EnumLEDColor.LED_Red, mode);
                    SendMessageEvent(DNDeviceMessageID.STOP);
                    break;
                case DNDeviceMessageID.PLAYAUTOREPEAT:
                    Position = SlideSwitchPosition.Play;
                    DefaultPlayActions();
                    break;
                case DNDeviceMessageID.INSERT:
                case DNDeviceMessageID.REC:
                    SetRecMode(false);
                    SendMessageEvent(messageId);
                    break;
                // Passed through unchanged; any message without a case is dropped.
                case DNDeviceMessageID.REWIND:
                case DNDeviceMessageID.FASTFORWARD:
                    SendMessageEvent(messageId);
                    break;
            }
        }

        private void SetRecMode(bool value)
        {
            // The assignment inside the condition stores RecMode first, so the LED always matches
            // the new value.
            SetLEDStateEx(EnumLEDColor.LED_Red, (RecMode = value) ? EnumLEDMode.Blink : EnumLEDMode.Off);
        }

        private void DefaultPlayActions()
        {
            // Record mode sends RECTOGGLE, sets the red LED steady, then sends RECAUTOREPEAT, all
            // with "1"; otherwise PLAYTOGGLE and PLAYAUTOREPEAT go out with "1". RecMode is left
            // unchanged.
            if (RecMode)
            {
                SendMessageEvent(DNDeviceMessageID.RECTOGGLE, "1");
                SetLEDStateEx(EnumLEDColor.LED_Red, EnumLEDMode.On);
                SendMessageEvent(DNDeviceMessageID.RECAUTOREPEAT, "1");
            }
            else
            {
                SendMessageEvent(DNDeviceMessageID.PLAYTOGGLE, "1");
                SendMessageEvent(DNDeviceMessageID.PLAYAUTOREPEAT, "1");
            }
        }

        private enum SlideSwitchPosition
        {
            Stop,
            Play
        }

        private SlideSwitchPosition Position;
        private bool RecMode;
    }
}

/*
 * Translates slide switch and record/insert button events into transport messages and LED states.
 * One switch sets flags, which are then acted on in a fixed order: LEDs first, then the unchanged
 * message, then an auxiliary on/off pair. REC and INS presses toggle PlayMode, and REW, FF and
 * EOL_on reset it to Play. Switch off events record Position and, like REC_off and INS_off, emit
 * the pair for the current PlayMode. Messages with no case, FS_PLAY_on among them, produce no
 * output.
 */
using System;
using ValreRia.Core.Device;

namespace RalviDor
{
    internal class SlideSwitchSPAdapter_Grundig : ValreRiaDeviceAdapter
    {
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
        /// When true, REW and FF off events are forwarded only while PlayMode is Play.
        /// </summary>
        private readonly bool SeekOffOnlyOnPlay;

        SlideSwitchPosition Position;

        Mode PlayMode;

        public SlideSwitchSPAdapter_Grundig(DNFrameworkDevice frameworkDevice, IntPtr messageHwnd,
            bool seekOffOnlyOnPlay) : base(frameworkDevice, messageHwnd)
        {
            this.SeekOffOnlyOnPlay = seekOffOnlyOnPlay;
        }

        public override void ProcessMessageEvent(DNDeviceMessageID messageId)
        {
            // Each case only sets these flags and the mode or position; all output happens after
            // the switch.
            bool mayOutputLED = false;
            bool sendUnchanged = false;
            bool outputAux = false;

            switch (messageId)
            {
                case DNDeviceMessageID.FS_REW_on:
                case DNDeviceMessageID.FS_FF_on:
                case DNDeviceMessageID.FS_EOL_on:
                    PlayMode = Mode.Play;
                    sendUnchanged = true;
                    mayOutputLED = true;
                    break;
                case DNDeviceMessageID.FS_REC_on:
                    // REC and INS presses are not forwarded themselves; they only toggle the mode
                    // and refresh its LED.
                    PlayMode = (PlayMode == Mode.Rec ? Mode.Play : Mode.Rec);
                    mayOutputLED = true;
                    break;
                case DNDeviceMessageID.FS_INS_on:
                    PlayMode = (PlayMode == Mode.Insert ? Mode.Play : Mode.Insert);
                    mayOutputLED = true;
                    break;
                case DNDeviceMessageID.FS_STOP_on:
                    // LEDs are refreshed on stop only if the switch was last in the play position.
                    mayOutputLED = (Position == SlideSwitchPosition.Play);
                    break;
                case DNDeviceMessageID.FS_EOL_off:
                    sendUnchanged = true;
                    break;
                case DNDeviceMessageID.FS_REW_off:
                case DNDeviceMessageID.FS_FF_off:
                    sendUnchanged = !SeekOffOnlyOnPlay || (PlayMode == Mode.Play);
                    break;
                case DNDeviceMessageID.FS_REC_off:
                case DNDeviceMessageID.FS_INS_off:
                    outputAux = true;
                    break;
                case DNDeviceMessageID.FS_STOP_off:
                    Position = SlideSwitchPosition.Stop;
                    outputAux = true;
                    break;
                case DNDeviceMessageID.FS_PLAY_off:
                    Position = SlideSwitchPosition.Play;
                    outputAux = true;
                    break;
            }
            if (mayOutputLED)
            {
                if (PlayMode == Mode.Play)
                {
                    CleanupAllLED();
                }
                else
                {
                    // Insert lights orange and Rec blinks green; Play clears all LEDs.
                    SetLEDState(
                        (PlayMode == Mode.Insert) ? EnumLEDStatus.LIGHT_ON_ORANGE : EnumLEDStatus.LIGHT_ON_GREEN_BLINK);
                }
            }
            if (sendUnchanged)
            {
                SendMessageEvent(messageId);
            }
            if (!outputAux)
            {
                return;
            }
            // Example: PlayMode Rec and FS_STOP_off set Position to Stop, then send FS_REC_on and
            // FS_REC_off, each with "0"; in the play position both carry "1".
            string parameter = ((Position == SlideSwitchPosition.Play) ? "1" : "0");
            switch (PlayMode)
            {
                case Mode.Play:
                    SendMessageEvent(DNDeviceMessageID.FS_PLAY_on, parameter);
                    SendMessageEvent(DNDeviceMessageID.FS_PLAY_off, parameter);
                    break;
                case Mode.Rec:
                    SendMessageEvent(DNDeviceMessageID.FS_REC_on, parameter);
                    SendMessageEvent(DNDeviceMessageID.FS_REC_off, parameter);
                    break;
                case Mode.Insert:
                    SendMessageEvent(DNDeviceMessageID.FS_INS_on, parameter);
                    SendMessageEvent(DNDeviceMessageID.FS_INS_off, parameter);
                    break;
            }
        }
    }
}

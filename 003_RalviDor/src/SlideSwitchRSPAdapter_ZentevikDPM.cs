/*
 * Turns raw button messages from a slide-switch device into the messages forwarded through
 * SendMessageEvent. It remembers the last switch position and an insert-mode flag between calls.
 * ProcessMessageEvent is the only entry point. Each call may first clear insert mode, then either
 * forwards, remaps or drops the message and updates Position. Because state carries over between
 * calls, the same message can produce different output depending on earlier ones.
 */
using ValreRia.Core.Device;
namespace RalviDor;

/// <summary>
/// Slide switch specialization for Zentevik DPM
/// </summary>
class SlideSwitchRSPAdapter_ZentevikDPM : ValreRiaDeviceAdapter
{
    /// <summary>
    /// Positions are inferred only from incoming messages: STOP sets Stop, REC sets Rec and
    /// VOLUME_DN sets Play.
    /// </summary>
    enum SlideSwitchPosition
    {
        Stop,
        Rec,
        Play,
    }

    /// <summary>
    /// Starts as Stop, the default enum value, until one of those messages arrives.
    /// </summary>
    SlideSwitchPosition Position;
    /// <summary>
    /// Toggled by REWIND outside Rec; while true, REW_DOWN and REC are sent on as REWIND and
    /// INSERT_DN.
    /// </summary>
    bool InsertMode;

    public SlideSwitchRSPAdapter_ZentevikDPM(DNFrameworkDevice frameworkDevice, nint messageHwnd) : base(frameworkDevice, messageHwnd)
    {
    }

    public override void ProcessMessageEvent(DNDeviceMessageID messageId)
    {
        // This runs before the main switch, so a listed message both clears insert mode and is
        // still handled below; REC_WITH_MIC_SWITCHING, for example, is then forwarded together
        // with EOL.
        if (InsertMode)
            switch (messageId)
            {
                case DNDeviceMessageID.USB_BUTTON_INDEX:
                case DNDeviceMessageID.USB_BUTTON_INSERT_UP:
                case DNDeviceMessageID.USB_BUTTON_VOLUME_UP:
                case DNDeviceMessageID.USB_BUTTON_REC_WITH_MIC_SWITCHING:
                    CleanupAllLED();
                    InsertMode = false;
                    break;
            }

        switch (messageId)
        {
            case DNDeviceMessageID.USB_BUTTON_REWIND:
                // In Rec the flag is not toggled; the LED is only re-lit if insert mode is already
                // on, and it is not cleared.
                if (Position != SlideSwitchPosition.Rec)
                    InsertMode = !InsertMode;
                if (InsertMode)
                    SetLEDStateEx(EnumLEDColor.Green, EnumLEDMode.On);
                else if (Position != SlideSwitchPosition.Rec) CleanupAllLED();
                break;

            case DNDeviceMessageID.USB_BUTTON_REC_WITH_MIC_SWITCHING:
                // Always forwarded as a pair, with EOL sent second.
                SendMessageEvent(DNDeviceMessageID.USB_BUTTON_REC_WITH_MIC_SWITCHING);
                SendMessageEvent(DNDeviceMessageID.USB_BUTTON_EOL);
                break;
            case DNDeviceMessageID.USB_BUTTON_STOP_HOLD_PRESSED:
                SendMessageEvent(messageId);
                // In Play, the hold message is followed by VOLUME_UP "1" and then VOLUME_DN "1".
                if (Position == SlideSwitchPosition.Play)
                {
                    SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_UP, "1");
                    SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_DN, "1");
                }
                break;

            // Forwarded unchanged and without an argument; messages with no case in this switch
            // are dropped.
            case DNDeviceMessageID.USB_BUTTON_INDEX:
            case DNDeviceMessageID.USB_BUTTON_CANCEL:
            case DNDeviceMessageID.USB_BUTTON_INSERT_UP:
            case DNDeviceMessageID.USB_BUTTON_PLAY:
                SendMessageEvent(messageId);
                break;

            case DNDeviceMessageID.USB_BUTTON_REW_DOWN:
                // For example, with InsertMode true this sends REWIND "1", and with it false it
                // sends REW_DOWN "1".
                SendMessageEvent(InsertMode ? DNDeviceMessageID.USB_BUTTON_REWIND : DNDeviceMessageID.USB_BUTTON_REW_DOWN, "1");
                break;

            case DNDeviceMessageID.USB_BUTTON_VOLUME_UP:
                SendMessageEvent(messageId, "1");
                break;

            case DNDeviceMessageID.USB_BUTTON_STOP:
                // The LED is re-lit before STOP is forwarded and the position is reset.
                if (InsertMode)
                    SetLEDStateEx(EnumLEDColor.Green, EnumLEDMode.On);
                SendMessageEvent(messageId);
                Position = SlideSwitchPosition.Stop;
                break;

            case DNDeviceMessageID.USB_BUTTON_REC:
                // The remapped message is sent first, and only then does Position become Rec.
                SendMessageEvent(InsertMode ? DNDeviceMessageID.USB_BUTTON_INSERT_DN : DNDeviceMessageID.USB_BUTTON_REC, "1");
                Position = SlideSwitchPosition.Rec;
                break;

            case DNDeviceMessageID.USB_BUTTON_VOLUME_DN:
                SendMessageEvent(messageId, "1");
                // An incoming VOLUME_DN is what moves the tracked position to Play.
                Position = SlideSwitchPosition.Play;
                break;
        }
    }
}

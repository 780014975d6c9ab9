/*
 * Maps raw button messages from a slide-switch device to forwarded messages, with one flat switch
 * on the message and checks on Position inside each case. The state lives in Position and
 * InsertMode. UpdateLeds lights orange LEDs 0x01 and 0x02 when insert mode is on and otherwise
 * clears all LEDs. Only REC, STOP and VOLUME_DN change Position, and VOLUME_DN also clears insert
 * mode. Messages without a case are dropped.
 */
using ValreRia.Core.Device;
namespace RalviDor;

/// <summary>
/// Slide switch specialization for device Zentevik SM Air 4010
/// </summary>
class SlideSwitchRSPAdapter_ZentevikSMAir4010 : ValreRiaDeviceAdapter
{
    enum SlideSwitchPosition { Stop, Rec, Play, }
    SlideSwitchPosition Position;
    bool InsertMode;

    public SlideSwitchRSPAdapter_ZentevikSMAir4010(DNFrameworkDevice frameworkDevice, nint messageHwnd) : base(frameworkDevice, messageHwnd)
    {
    }

    public override void ProcessMessageEvent(DNDeviceMessageID messageId)
    {
        switch (messageId)
        {
            // Handled the same way in every position: insert mode is cleared, and
            // REC_WITH_MIC_SWITCHING is sent, then EOL.
            case DNDeviceMessageID.USB_BUTTON_REC_WITH_MIC_SWITCHING:
                InsertMode = false;
                SendMessageEvent(DNDeviceMessageID.USB_BUTTON_REC_WITH_MIC_SWITCHING);
                CleanupAllLED();
                SendMessageEvent(DNDeviceMessageID.USB_BUTTON_EOL);
                break;

            case DNDeviceMessageID.USB_BUTTON_FF_HOLD_PRESSED:
                // The LEDs are refreshed only in Rec; the message is forwarded in every position.
                if (Position == SlideSwitchPosition.Rec)
                    UpdateLeds();
                SendMessageEvent(messageId);
                break;
            case DNDeviceMessageID.USB_BUTTON_INDEX:
            case DNDeviceMessageID.USB_BUTTON_INSERT_UP:
                // In Play these messages are forwarded without touching insert mode or the LEDs.
                if (Position != SlideSwitchPosition.Play)
                {
                    InsertMode = false;
                    CleanupAllLED();
                }
                SendMessageEvent(messageId);
                break;
            case DNDeviceMessageID.USB_BUTTON_STOP_HOLD_PRESSED:
            case DNDeviceMessageID.USB_BUTTON_REWIND_HOLD_PRESSED:
                // In Rec, the hold message itself is not forwarded; a rewind-type then a
                // record-type message go out instead, both chosen by InsertMode.
                switch (Position)
                {
                    case SlideSwitchPosition.Stop: SendMessageEvent(messageId); break;
                    case SlideSwitchPosition.Play:
                        SendMessageEvent(messageId);
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_UP, "1");
                        CleanupAllLED();
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_DN, "1");
                        break;

                    case SlideSwitchPosition.Rec:
                        SendMessageEvent(InsertMode ? DNDeviceMessageID.USB_BUTTON_REWIND : DNDeviceMessageID.USB_BUTTON_REW_DOWN, "1");
                        SendMessageEvent(InsertMode ? DNDeviceMessageID.USB_BUTTON_INSERT_DN : DNDeviceMessageID.USB_BUTTON_REC, "1");
                        break;
                }
                break;

            case DNDeviceMessageID.USB_BUTTON_CANCEL:
                // CANCEL is dropped while in Rec.
                if (Position != SlideSwitchPosition.Rec)
                    SendMessageEvent(messageId);
                break;

            case DNDeviceMessageID.USB_BUTTON_REWIND:
                // Toggles insert mode outside Play; nothing is forwarded.
                if (Position != SlideSwitchPosition.Play)
                {
                    InsertMode = !InsertMode;
                    UpdateLeds();
                }
                break;

            case DNDeviceMessageID.USB_BUTTON_INSERT_DN:
                var tmpPosition = Position;
                // In Stop, INSERT_DN produces no output.
                switch (tmpPosition)
                {
                    case SlideSwitchPosition.Rec:
                        SendMessageEvent(InsertMode ? DNDeviceMessageID.USB_BUTTON_REWIND : DNDeviceMessageID.USB_BUTTON_REW_DOWN, "1");
                        SendMessageEvent(InsertMode ? DNDeviceMessageID.USB_BUTTON_INSERT_DN : DNDeviceMessageID.USB_BUTTON_REC, "1");
                        break;

                    case SlideSwitchPosition.Play:
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_UP, "1");
                        CleanupAllLED();
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_DN, "1");
                        break;
                }
                break;

            case DNDeviceMessageID.USB_BUTTON_REW_DOWN:
                SendMessageEvent(InsertMode ? DNDeviceMessageID.USB_BUTTON_REWIND : DNDeviceMessageID.USB_BUTTON_REW_DOWN, "1");
                break;

            case DNDeviceMessageID.USB_BUTTON_REC:
                SendMessageEvent(InsertMode ? DNDeviceMessageID.USB_BUTTON_INSERT_DN : DNDeviceMessageID.USB_BUTTON_REC, "1");
                Position = SlideSwitchPosition.Rec;
                break;

            case DNDeviceMessageID.USB_BUTTON_PLAY:
                // PLAY is dropped in Stop. In Play it becomes VOLUME_UP "0".
                switch (Position)
                {
                    case SlideSwitchPosition.Rec:
                        SendMessageEvent(messageId);
                        break;
                    case SlideSwitchPosition.Play:
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_UP, "0");
                        break;
                }
                break;

            case DNDeviceMessageID.USB_BUTTON_STOP:
                // In Stop nothing is sent, but Position is still reset to Stop below.
                switch (Position)
                {
                    case SlideSwitchPosition.Rec:
                        UpdateLeds();
                        SendMessageEvent(messageId);
                        break;
                    case SlideSwitchPosition.Play:
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_DN, "0");
                        break;
                }
                Position = SlideSwitchPosition.Stop;
                break;

            case DNDeviceMessageID.USB_BUTTON_VOLUME_UP:
                SendMessageEvent(messageId, "1");
                break;

            case DNDeviceMessageID.USB_BUTTON_VOLUME_DN:
                {
                    // Entering Play clears insert mode and the LEDs before VOLUME_DN "1" is
                    // forwarded.
                    InsertMode = false;
                    CleanupAllLED();
                    SendMessageEvent(messageId, "1");
                    Position = SlideSwitchPosition.Play;
                }
                break;
        }
    }

    /// <summary>
    /// Turns on LEDs 0x01 and 0x02 when insert mode is on; otherwise clears all LEDs.
    /// </summary>
    void UpdateLeds()
    {
        if (InsertMode)
        {
            SetLEDStateEx(0x01, EnumLEDColor.Orange, EnumLEDMode.On);
            SetLEDStateEx(0x02, EnumLEDColor.Orange, EnumLEDMode.On);
        }
        else
            CleanupAllLED();
    }
}

/*
 * Maps raw button messages from a slide-switch device that has four inferred positions, including
 * Rew, which INDEX enters. ProcessMessageEvent defines two local helpers. SetInsertMode writes
 * InsertMode and switches orange LED 0x01 on or off in one step. DefaultActions sends the standard
 * sequence for the current position: a rewind-type then a record-type message in Rec, a
 * VOLUME_UP/VOLUME_DN "1" pair in Play, and an LED cleanup in Rew. Several cases set Position
 * before calling DefaultActions, so that order matters. Messages not listed are dropped.
 */
using ValreRia.Core.Device;
namespace RalviDor;

/// <summary>
/// Slide switch specialization for device Zentevik SM Air 3010
/// </summary>
class SlideSwitchRSPAdapter_ZentevikSMAir3010 : ValreRiaDeviceAdapter
{
    /// <summary>
    /// Rew is entered only through INDEX. It is left through STOP (to Stop), VOLUME_DN (to Play) or
    /// REC (to Rec).
    /// </summary>
    enum SlideSwitchPosition { Stop, Rec, Play, Rew }
    SlideSwitchPosition Position;
    bool InsertMode;

    public SlideSwitchRSPAdapter_ZentevikSMAir3010(DNFrameworkDevice frameworkDevice, nint messageHwnd) : base(frameworkDevice, messageHwnd)
    {
    }

    public override void ProcessMessageEvent(DNDeviceMessageID messageId)
    {
        // The assignment sits inside the condition, so the field is written before the LED mode is
        // chosen. For example, SetInsertMode(false) sets InsertMode to false and turns LED 0x01
        // off.
        void SetInsertMode(bool value) => SetLEDStateEx(0x01, EnumLEDColor.Orange, (InsertMode = value) ? EnumLEDMode.On : EnumLEDMode.Off);

        // Stop has no case here, so calling this while in Stop does nothing.
        void DefaultActions()
        {
            switch (Position)
            {
                case SlideSwitchPosition.Rec:
                    // The LED call sits between the two sends in both branches.
                    if (InsertMode)
                    {
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_REWIND, "1");
                        SetLEDStateEx(0x01, EnumLEDColor.Orange, EnumLEDMode.On);
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_INSERT_DN, "1");
                    }
                    else
                    {
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_REW_DOWN, "1");
                        CleanupAllLED();
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_REC, "1");
                    }
                    break;

                case SlideSwitchPosition.Play:
                    // The flag is cleared directly rather than through SetInsertMode; the LEDs are
                    // cleared between the two volume messages instead.
                    InsertMode = false;
                    SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_UP, "1");
                    CleanupAllLED();
                    SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_DN, "1");
                    break;

                case SlideSwitchPosition.Rew: CleanupAllLED(); break;
            }
        }

        switch (messageId)
        {
            // Position is set first so that DefaultActions runs its Rec branch.
            case DNDeviceMessageID.USB_BUTTON_REC: Position = SlideSwitchPosition.Rec; DefaultActions(); break;
            case DNDeviceMessageID.USB_BUTTON_STOP:
                // STOP while already in Stop does nothing, and Position stays Stop.
                switch (Position)
                {
                    case SlideSwitchPosition.Rec:
                        Position = SlideSwitchPosition.Stop;
                        // Leaving Rec sends PLAY, updates the LED, then sends STOP.
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_PLAY);
                        if (InsertMode)
                            SetLEDStateEx(0x01, EnumLEDColor.Orange, EnumLEDMode.On);
                        else
                            CleanupAllLED();
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_STOP);
                        break;

                    case SlideSwitchPosition.Play:
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_UP, "0");
                        CleanupAllLED();
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_DN, "0");
                        Position = SlideSwitchPosition.Stop;
                        break;

                    case SlideSwitchPosition.Rew:
                        CleanupAllLED();
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_CANCEL);
                        Position = SlideSwitchPosition.Stop;
                        break;
                }
                break;

            case DNDeviceMessageID.USB_BUTTON_VOLUME_DN:
                // Leaving Rew sends CANCEL before the Play sequence from DefaultActions.
                if (Position == SlideSwitchPosition.Rew)
                    SendMessageEvent(DNDeviceMessageID.USB_BUTTON_CANCEL);
                Position = SlideSwitchPosition.Play;
                DefaultActions();
                break;

            case DNDeviceMessageID.USB_BUTTON_INDEX:
                // INDEX switches insert mode and its LED off, forwards INDEX, and enters Rew.
                SetInsertMode(false);
                SendMessageEvent(messageId);
                Position = SlideSwitchPosition.Rew;
                break;

            case DNDeviceMessageID.USB_BUTTON_REC_WITH_MIC_SWITCHING:
                // In Play or Rew, only the LEDs are cleared. In Stop or Rec, insert mode is
                // cleared and REC_WITH_MIC_SWITCHING is sent, then EOL.
                if (Position == SlideSwitchPosition.Play || Position == SlideSwitchPosition.Rew)
                    CleanupAllLED();
                else
                {
                    InsertMode = false;
                    SendMessageEvent(DNDeviceMessageID.USB_BUTTON_REC_WITH_MIC_SWITCHING);
                    CleanupAllLED();
                    SendMessageEvent(DNDeviceMessageID.USB_BUTTON_EOL);
                }
                break;

            case DNDeviceMessageID.USB_BUTTON_EOL:
                if (Position == SlideSwitchPosition.Play)
                    DefaultActions();
                else
                    CleanupAllLED();
                break;

            // This evaluates as (Position is Rec or Stop) && !InsertMode. In Rec or Stop it
            // therefore toggles the flag; for example, Rec with the flag true sets it to false. In
            // Play or Rew it always forces the flag off.
            case DNDeviceMessageID.USB_BUTTON_REWIND: SetInsertMode(Position is SlideSwitchPosition.Rec or SlideSwitchPosition.Stop && !InsertMode); break;
            case DNDeviceMessageID.USB_BUTTON_INSERT_DN:
                // In Stop, only LED 0x01 is refreshed from the flag; in every other position the
                // default sequence runs.
                if (Position == SlideSwitchPosition.Stop)
                    SetLEDStateEx(0x01, EnumLEDColor.Orange, InsertMode ? EnumLEDMode.On : EnumLEDMode.Off);
                else DefaultActions();
                break;

            case DNDeviceMessageID.USB_BUTTON_FF_HOLD_PRESSED:
                SetLEDStateEx(0x01, EnumLEDColor.Orange, InsertMode ? EnumLEDMode.On : EnumLEDMode.Off);
                // In Rew, FF_HOLD_PRESSED only refreshes the LED and is not forwarded.
                if (Position != SlideSwitchPosition.Rew)
                    SendMessageEvent(messageId);
                break;

            case DNDeviceMessageID.USB_BUTTON_REWIND_HOLD_PRESSED:
                // In Stop, the LED is refreshed and the message forwarded; in Play, the message is
                // forwarded. DefaultActions then runs for whatever the position is. So in Rec the
                // hold message is not forwarded and only the replay pair goes out, while in Stop
                // nothing more is sent.
                SlideSwitchPosition tmpPos = Position;
                switch (tmpPos)
                {
                    case SlideSwitchPosition.Stop:
                        SetLEDStateEx(0x01, EnumLEDColor.Orange, InsertMode ? EnumLEDMode.On : EnumLEDMode.Off);
                        SendMessageEvent(messageId);
                        break;

                    case SlideSwitchPosition.Play:
                        SendMessageEvent(messageId);
                        break;
                }
                DefaultActions();
                break;

            case DNDeviceMessageID.USB_BUTTON_INSERT_UP:
                SetInsertMode(false);
                // INSERT_UP is suppressed in Rew, though insert mode is still cleared.
                if (Position != SlideSwitchPosition.Rew)
                    SendMessageEvent(messageId);
                break;

            case DNDeviceMessageID.USB_BUTTON_STOP_HOLD_PRESSED:
                {
                    var tmpPosition = Position;
                    switch (tmpPosition)
                    {
                        case SlideSwitchPosition.Stop:
                            // Only the LED is turned off here; InsertMode keeps its value.
                            SetLEDStateEx(0x01, EnumLEDColor.Orange, EnumLEDMode.Off);
                            SendMessageEvent(messageId);
                            break;

                        case SlideSwitchPosition.Play:
                            SendMessageEvent(messageId);
                            break;
                    }
                    DefaultActions();
                }
                break;
        }
    }
}

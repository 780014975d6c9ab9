/*
 * Maps raw button messages from a slide-switch device to forwarded messages, keeping a switch
 * position and an insert-mode flag between calls. Dispatch is two-level: first by the stored
 * Position, then by message, so one button can map differently in each position. A pre-step clears
 * insert mode for INSERT_UP and REC_WITH_MIC_SWITCHING. A post-step updates Position from REC,
 * VOLUME_DN and STOP after dispatch, so the branch that runs always sees the position from before
 * the current message. Messages without a case in the active branch are dropped.
 */
using ValreRia.Core.Device;
namespace RalviDor;

 /// <summary>
/// Slide switch specialization for Zentevik SpeechMike Runtimeservice
/// </summary>
class SlideSwitchRSPAdapter_ZentevikSM : ValreRiaDeviceAdapter
{
    /// <summary>
    /// Stop, Rec and Play are the only states; the post-step switch at the end of
    /// ProcessMessageEvent is what moves between them.
    /// </summary>
    private enum SlideSwitchPosition
    {
        Stop,
        Rec,
        Play,
    }

    /// <summary>
    /// Starts as Stop, the default enum value.
    /// </summary>
    private SlideSwitchPosition Position;

    /// <summary>
    /// Toggled by REWIND in Stop and Rec. In Play, REWIND only sets the LED, and an incoming
    /// VOLUME_DN clears the flag.
    /// </summary>
    private bool InsertMode;

    public SlideSwitchRSPAdapter_ZentevikSM(DNFrameworkDevice frameworkDevice, nint messageHwnd) : base(frameworkDevice, messageHwnd)
    {
    }

    public override void ProcessMessageEvent(DNDeviceMessageID messageId)
    {
        // Runs before dispatch, so these two messages reach their branch with insert mode already
        // off and the LEDs cleared.
        if (messageId == DNDeviceMessageID.USB_BUTTON_INSERT_UP || messageId == DNDeviceMessageID.USB_BUTTON_REC_WITH_MIC_SWITCHING)
        {
            InsertMode = false;
            CleanupAllLED();
        }

        // Uses the position before this message. For example, REC arriving while Stop is handled
        // in the Stop branch, which sends REC "1" or INSERT_DN "1", and only afterwards becomes
        // Rec.
        switch (Position)
        {
            case SlideSwitchPosition.Stop:
                {
                    switch (messageId)
                    {
                        // In Stop, REWIND only toggles the flag and the LED; nothing is forwarded.
                        case DNDeviceMessageID.USB_BUTTON_REWIND:
                            InsertMode = !InsertMode;
                            if (InsertMode)
                                SetLEDState(EnumLEDStatus.Insert);
                            else CleanupAllLED();
                            break;

                        // These are passed through unchanged with no argument.
                        case DNDeviceMessageID.USB_BUTTON_INDEX:
                        case DNDeviceMessageID.USB_BUTTON_CANCEL:
                        case DNDeviceMessageID.USB_BUTTON_INSERT_UP:
                        case DNDeviceMessageID.USB_BUTTON_STOP_HOLD_PRESSED:
                        case DNDeviceMessageID.USB_BUTTON_REC_WITH_MIC_SWITCHING:
                        case DNDeviceMessageID.USB_BUTTON_EOL:
                        case DNDeviceMessageID.USB_BUTTON_FF_HOLD_PRESSED:
                        case DNDeviceMessageID.USB_BUTTON_REWIND_HOLD_PRESSED:
                            SendMessageEvent(messageId);
                            break;

                        // In insert mode REW_DOWN is replaced by REWIND "1"; otherwise it goes out
                        // as REW_DOWN "1".
                        case DNDeviceMessageID.USB_BUTTON_REW_DOWN:
                            if (InsertMode)
                                SendMessageEvent(DNDeviceMessageID.USB_BUTTON_REWIND, "1");
                            else
                                SendMessageEvent(messageId, "1");
                            break;

                        case DNDeviceMessageID.USB_BUTTON_REC:
                            if (InsertMode)
                                SendMessageEvent(DNDeviceMessageID.USB_BUTTON_INSERT_DN, "1");
                            else
                                SendMessageEvent(messageId, "1");
                            break;

                        // VOLUME_DN is forwarded here, then the post-step moves Position to Play
                        // and clears InsertMode.
                        case DNDeviceMessageID.USB_BUTTON_VOLUME_UP:
                        case DNDeviceMessageID.USB_BUTTON_VOLUME_DN:
                            SendMessageEvent(messageId, "1");
                            break;
                    }
                }
                break;

            case SlideSwitchPosition.Rec:
                {
                    switch (messageId)
                    {
                        // The flag is toggled first, and its new value picks the output: REWIND
                        // "1" if insert is now on, REW_DOWN "1" if it is now off.
                        case DNDeviceMessageID.USB_BUTTON_REWIND:
                            {
                                InsertMode = !InsertMode;
                                if (InsertMode)
                                    SetLEDState(EnumLEDStatus.Insert);
                                else CleanupAllLED();
                                SendMessageEvent(InsertMode ? messageId : DNDeviceMessageID.USB_BUTTON_REW_DOWN, "1");
                            }
                            break;

                        case DNDeviceMessageID.USB_BUTTON_INSERT_DN:
                            // INSERT_DN is forwarded as itself only in insert mode; otherwise it
                            // becomes REC "1".
                            SendMessageEvent(InsertMode ? messageId : DNDeviceMessageID.USB_BUTTON_REC, "1");
                            break;

                        case DNDeviceMessageID.USB_BUTTON_PLAY:
                        case DNDeviceMessageID.USB_BUTTON_FF_HOLD_PRESSED:
                            // The LED is refreshed from the current flag before the message is
                            // forwarded.
                            if (InsertMode)
                                SetLEDState(EnumLEDStatus.Insert);
                            else CleanupAllLED();
                            SendMessageEvent(messageId);
                            break;

                        case DNDeviceMessageID.USB_BUTTON_REWIND_HOLD_PRESSED:
                            // Sends two messages, a rewind-type one and then a record-type one,
                            // both chosen by InsertMode.
                            SendMessageEvent(InsertMode ? DNDeviceMessageID.USB_BUTTON_REWIND : DNDeviceMessageID.USB_BUTTON_REW_DOWN, "1");
                            SendMessageEvent(InsertMode ? DNDeviceMessageID.USB_BUTTON_INSERT_DN : DNDeviceMessageID.USB_BUTTON_REC, "1");
                            break;

                        case DNDeviceMessageID.USB_BUTTON_INDEX:
                        case DNDeviceMessageID.USB_BUTTON_CANCEL:
                        case DNDeviceMessageID.USB_BUTTON_INSERT_UP:
                        case DNDeviceMessageID.USB_BUTTON_VOLUME_UP:
                        case DNDeviceMessageID.USB_BUTTON_VOLUME_DN:
                        case DNDeviceMessageID.USB_BUTTON_REC_WITH_MIC_SWITCHING:
                        case DNDeviceMessageID.USB_BUTTON_EOL:
                        // STOP is forwarded here, and the post-step then resets Position to Stop.
                        case DNDeviceMessageID.USB_BUTTON_STOP:
                            SendMessageEvent(messageId);
                            break;

                        case DNDeviceMessageID.USB_BUTTON_STOP_HOLD_PRESSED:
                            // Unlike the rewind hold, this ignores InsertMode and always sends
                            // REW_DOWN "1" followed by REC "1".
                            SendMessageEvent(DNDeviceMessageID.USB_BUTTON_REW_DOWN, "1");
                            SendMessageEvent(DNDeviceMessageID.USB_BUTTON_REC, "1");
                            break;
                    }
                }
                break;

            case SlideSwitchPosition.Play:
                // The Play branch never toggles InsertMode. Entering Play through an incoming
                // VOLUME_DN has already cleared the flag in the post-step.
                switch (messageId)
                {
                    case DNDeviceMessageID.USB_BUTTON_INDEX:
                    case DNDeviceMessageID.USB_BUTTON_INSERT_UP:
                    case DNDeviceMessageID.USB_BUTTON_REC_WITH_MIC_SWITCHING:
                    case DNDeviceMessageID.USB_BUTTON_EOL:
                    case DNDeviceMessageID.USB_BUTTON_FF_HOLD_PRESSED:
                        SendMessageEvent(messageId);
                        break;

                    case DNDeviceMessageID.USB_BUTTON_CANCEL:
                    case DNDeviceMessageID.USB_BUTTON_STOP_HOLD_PRESSED:
                    case DNDeviceMessageID.USB_BUTTON_REWIND_HOLD_PRESSED:
                        SendMessageEvent(messageId);
                        // After forwarding, control jumps to the INSERT_DN case, so VOLUME_UP "1"
                        // and VOLUME_DN "1" follow. The outgoing VOLUME_DN does not change
                        // Position, because the post-step only looks at the incoming messageId.
                        goto case DNDeviceMessageID.USB_BUTTON_INSERT_DN;

                    case DNDeviceMessageID.USB_BUTTON_REWIND:
                        // Only the LED is set here; InsertMode is unchanged and nothing is
                        // forwarded.
                        SetLEDState(EnumLEDStatus.Insert);
                        break;

                    case DNDeviceMessageID.USB_BUTTON_INSERT_DN:
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_UP, "1");
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_DN, "1");
                        break;

                    case DNDeviceMessageID.USB_BUTTON_PLAY:
                        // In Play, PLAY becomes VOLUME_UP "0" and STOP becomes VOLUME_DN "0". STOP
                        // still resets Position in the post-step.
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_UP, "0");
                        break;

                    case DNDeviceMessageID.USB_BUTTON_STOP:
                        SendMessageEvent(DNDeviceMessageID.USB_BUTTON_VOLUME_DN, "0");
                        break;

                    case DNDeviceMessageID.USB_BUTTON_REW_DOWN:
                    case DNDeviceMessageID.USB_BUTTON_REC:
                        SendMessageEvent(messageId, "1");
                        break;
                }
                break;
        }

        // Position changes only here, after dispatch, which keeps every branch above working on
        // the previous position.
        switch (messageId)
        {
            case DNDeviceMessageID.USB_BUTTON_REC: Position = SlideSwitchPosition.Rec; break;
            case DNDeviceMessageID.USB_BUTTON_VOLUME_DN:
                // Clears the flag but does not call CleanupAllLED.
                InsertMode = false;
                Position = SlideSwitchPosition.Play;
                break;
            case DNDeviceMessageID.USB_BUTTON_STOP: Position = SlideSwitchPosition.Stop; break;
        }
    }
}

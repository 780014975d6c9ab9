/*
 * Translates device message ids into outgoing ids through SendMessageEvent, with SetLEDStateEx
 * calls tracking insert mode. Position starts as Unknown, and the FS, FS_RPT, LONG_FS,
 * LONG_FS_RPT, BACKSPACE and F4 handlers forward nothing until FS_RPT, LONG_FS_RPT or F4 has set a
 * known position. EJECT, SKIPFWD, F5, SKIPBACK and CTRL_F2 are routed by Position, so one id can
 * be forwarded, replayed as other ids, or dropped. Unlisted ids fall to the default case and are
 * ignored.
 */
namespace RalviDor
{
    class SlideSwitchRSPAdapter_OlympusRM : ValreRiaDeviceAdapter
    {
        //slide action mapping
        private enum SlideSwitchPosition { Unknown, Stop, Rec, Play };

        /// <summary>
        /// Unknown only until the first FS_RPT, LONG_FS_RPT or F4. No handler sets it back, so
        /// afterwards it is always Stop, Rec or Play.
        /// </summary>
        private SlideSwitchPosition Position;
        /// <summary>
        /// While true, the FS and FS_RPT ids sent out are replaced by NEXT_SEG_INSERT_PRESSED and
        /// PREVIOUS_SEG_INSERT_PRESSED.
        /// </summary>
        private bool InsertMode;

        public SlideSwitchRSPAdapter_OlympusRM(DNFrameworkDevice frameworkDevice, nint messageHwnd)
            : base(frameworkDevice, messageHwnd)
        {
        }

        public override void ProcessMessageEvent(ValreRia.Core.Device.DNDeviceMessageID messageId)
        {
            switch (messageId)
            {
                case ValreRia.Core.Device.DNDeviceMessageID.F3:
                {
                    // Insert mode is cleared, but Position is kept. LONG_FS and LONG_FS_RPT with
                    // "0" go out before F3, the LED-off request and ESC.
                    InsertMode = false;

                    SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.LONG_FS, "0");
                    SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.LONG_FS_RPT, "0");
                    SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.F3, null);
                    SetLEDStateEx(1, ValreRia.Core.Device.EnumLEDMode.OFF);
                    SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.ESC, null);
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.EJECT:
                {
                    // Because Unknown precedes Stop, this admits Unknown and Stop. In Rec or Play,
                    // EJECT is dropped and insert mode and the LED are left as they are.
                    if (Position <= SlideSwitchPosition.Stop)
                    {
                        InsertMode = false;

                        SetLEDStateEx(1, ValreRia.Core.Device.EnumLEDMode.OFF);
                        SendMessageEvent(messageId, null);
                    }

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.SKIPFWD:
                {
                    // In Rec the skip is replayed as FS then FS_RPT with "1", honouring
                    // InsertMode. In Play no case matches, so nothing is sent.
                    switch (Position)
                    {
                        case SlideSwitchPosition.Unknown:
                        case SlideSwitchPosition.Stop:
                            SendMessageEvent(messageId, null);  //send skip fwd
                            break;
                        case SlideSwitchPosition.Rec:  //treat "skip fwd" as "this is news"
                        {
                            SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.NEXT_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS, "1");
                            SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.PREVIOUS_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS_RPT, "1");
                            break;
                        }
                    }

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.PREV:
                case ValreRia.Core.Device.DNDeviceMessageID.NEXT:
                {
                    InsertMode = false;

                    SetLEDStateEx(1, ValreRia.Core.Device.EnumLEDMode.OFF);
                    SendMessageEvent(messageId, null);

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.F5:
                {
                    // Rec sends the plain FS and FS_RPT ids even with InsertMode set, unlike
                    // SKIPFWD. Play forwards F5 and then BACKSPACE and F4 with "1".
                    switch (Position)
                    {
                        case SlideSwitchPosition.Unknown:
                        case SlideSwitchPosition.Stop:
                            SendMessageEvent(messageId, null);
                            break;
                        case SlideSwitchPosition.Play:
                        {
                            SendMessageEvent(messageId, null);
                            SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.BACKSPACE, "1");
                            SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.F4, "1");
                            break;
                        }
                        case SlideSwitchPosition.Rec:
                        {
                            SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.FS, "1");
                            SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.FS_RPT, "1");
                            break;
                        }
                    }
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.SKIPBACK:
                {
                    // Forwarded with null in Unknown, Stop and Play; dropped only in Rec.
                    if (Position != SlideSwitchPosition.Rec)
                        SendMessageEvent(messageId, null);

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.SHIFT_F2:
                {
                    // The LED is derived from the value after the toggle: on gives FLASH_SLOW, off
                    // gives OFF.
                    InsertMode = !InsertMode;
                    SetLEDStateEx(1, ValreRia.Core.Device.EnumLEDColor.NONE, InsertMode ? ValreRia.Core.Device.EnumLEDMode.FLASH_SLOW : ValreRia.Core.Device.EnumLEDMode.OFF);
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.CTRL_F2:
                {
                    // Position holds a single value, so at most one of these two blocks runs. In
                    // Stop or Unknown, CTRL_F2 does nothing.
                    if (Position == SlideSwitchPosition.Play)
                    {
                        InsertMode = false;
                        SetLEDStateEx(1, ValreRia.Core.Device.EnumLEDMode.OFF);
                    }

                    if (Position == SlideSwitchPosition.Rec)
                    {
                        SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.NEXT_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS, "1");
                        SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.PREVIOUS_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS_RPT, "1");
                    }

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.FS:
                {
                    // Trace from start: Position is Unknown, so FS is dropped. FS_RPT is also
                    // dropped but sets Rec. A later FS is then forwarded as FS "1", or as
                    // NEXT_SEG_INSERT_PRESSED in insert mode.
                    if (Position != SlideSwitchPosition.Unknown)
                        SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.NEXT_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS, "1");

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.FS_RPT:
                {
                    if (Position != SlideSwitchPosition.Unknown)
                        SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.PREVIOUS_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS_RPT, "1");

                    // Set after the check, so the FS_RPT that first establishes a position is
                    // itself not forwarded.
                    Position = SlideSwitchPosition.Rec;

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.LONG_FS:
                {
                    if (Position != SlideSwitchPosition.Unknown)
                        SendMessageEvent(messageId, "0");

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.LONG_FS_RPT:
                {
                    if (Position != SlideSwitchPosition.Unknown)
                        SendMessageEvent(messageId, "0");

                    // Like FS_RPT, the LONG_FS_RPT that first leaves Unknown is swallowed but
                    // still records Stop.
                    Position = SlideSwitchPosition.Stop;

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.BACKSPACE:
                {
                    // Insert mode and the LED are reset even while Position is Unknown. Only the
                    // forwarding waits for a known position.
                    InsertMode = false;
                    SetLEDStateEx(1, ValreRia.Core.Device.EnumLEDMode.OFF);

                    if (Position != SlideSwitchPosition.Unknown)
                        SendMessageEvent(messageId, "1");

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.F4:
                {
                    if (Position != SlideSwitchPosition.Unknown)
                        SendMessageEvent(messageId, "1");

                    // Play is recorded even when the F4 was not forwarded. This is the third way
                    // out of Unknown.
                    Position = SlideSwitchPosition.Play;

                    break;
                }

                default:
                    break;
            }            
        }
    }
}

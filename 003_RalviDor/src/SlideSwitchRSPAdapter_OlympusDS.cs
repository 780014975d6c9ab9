/*
 * Maps incoming device message ids onto outgoing ones sent through SendMessageEvent, keeping
 * Position, InsertMode and ListenOnOffAlreadySent between calls; no LED calls are made. FS_RPT,
 * LONG_FS_RPT and F4 set Position. LONG_FS and LONG_FS_RPT are never forwarded under their own
 * ids; they are translated by Position into "0" messages. ListenOnOffAlreadySent lets a SKIPBACK
 * in Play, which itself sends BACKSPACE and F4, absorb the next received BACKSPACE and F4. ESC and
 * other unlisted ids produce nothing.
 */
namespace RalviDor
{
    class SlideSwitchRSPAdapter_OlympusDS : ValreRiaDeviceAdapter
    {
        //slide action mapping
        private enum SlideSwitchPosition { Stop, Rec, Play };

        /// <summary>
        /// Defaults to Stop, the first enum member. Only FS_RPT, LONG_FS_RPT and F4 change it.
        /// </summary>
        private SlideSwitchPosition Position;
        /// <summary>
        /// ListenOnOffAlreadySent is set only by SKIPBACK in Play. Trace: SKIPBACK in Play sets it.
        /// The next BACKSPACE is not forwarded and leaves it set. The following F4 is not forwarded
        /// either, but it clears the flag and sets Play, so one received pair is absorbed. F3, FS,
        /// LONG_FS, PREV, NEXT and SHIFT_F2 also clear it.
        /// </summary>
        private bool InsertMode, ListenOnOffAlreadySent;

        public SlideSwitchRSPAdapter_OlympusDS(DNFrameworkDevice frameworkDevice, nint messageHwnd) : base(frameworkDevice, messageHwnd)
        {
        }

        public override void ProcessMessageEvent(ValreRia.Core.Device.DNDeviceMessageID messageId)
        {
            switch (messageId)
            {
                case ValreRia.Core.Device.DNDeviceMessageID.F3:       //disconnected
                {
                    // Resets both flags but keeps Position. Only F3 and ESC, each with null, are
                    // sent.
                    InsertMode = ListenOnOffAlreadySent = false;

                    SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.F3, null);
                    SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.ESC, null);

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.FS:
                {
                    ListenOnOffAlreadySent = false;
                    SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.NEXT_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS, "1");
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.FS_RPT:
                {
                    SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.PREVIOUS_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS_RPT, "1");
                    Position = SlideSwitchPosition.Rec;
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.LONG_FS:
                {
                    ListenOnOffAlreadySent = false;

                    // In Rec this becomes FS (or NEXT_SEG_INSERT_PRESSED) with "0". In Play it
                    // becomes BACKSPACE with "0". In Stop nothing is sent.
                    switch (Position)
                    {
                        case SlideSwitchPosition.Rec: //TC should be working
                        {
                            SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.NEXT_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS, "0");
                            break;
                        }
                        case SlideSwitchPosition.Play: //TC might be working : 1rst word continued at end of TC data
                        {
                            SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.BACKSPACE, "0");
                            break;
                        }
                    }

                    break;
                }


                case ValreRia.Core.Device.DNDeviceMessageID.LONG_FS_RPT:
                {
                    // Position must be read here, before it is set to Stop below; otherwise the
                    // Rec and Play branches could never run. Rec yields FS_RPT (or
                    // PREVIOUS_SEG_INSERT_PRESSED) with "0", and Play yields F4 with "0".
                    switch (Position)
                    {
                        case SlideSwitchPosition.Rec: //TC should be working
                        {
                            SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.PREVIOUS_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS_RPT, "0");
                            break;
                        }
                        case SlideSwitchPosition.Play: //TC might be working : 1rst word continued at end of TC data
                        {
                            SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.F4, "0");
                            break;
                        }
                    }

                    Position = SlideSwitchPosition.Stop;
                    break;
                }


                case ValreRia.Core.Device.DNDeviceMessageID.BACKSPACE:
                {
                    // Suppressed only while a SKIPBACK-generated pair is pending. The flag is left
                    // set so that the matching F4 is also absorbed.
                    if (!ListenOnOffAlreadySent)
                        SendMessageEvent(messageId, "1");
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.F4:
                {
                    if (!ListenOnOffAlreadySent)
                        SendMessageEvent(messageId, "1");

                    // Cleared after the check, so each SKIPBACK suppresses at most one F4.
                    ListenOnOffAlreadySent = false;
                    Position = SlideSwitchPosition.Play;

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.PREV:    //ignore these messages originated from IrcP2000 device    
                case ValreRia.Core.Device.DNDeviceMessageID.NEXT:
                {
                    InsertMode = ListenOnOffAlreadySent = false;
                    SendMessageEvent(messageId, null);
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.SKIPBACK:
                case ValreRia.Core.Device.DNDeviceMessageID.F5:
                {
                    // The skip id is forwarded with null in every position. Only in Play is it
                    // followed by BACKSPACE and F4 with "1". F5 takes the same path but never sets
                    // the flag, so nothing is absorbed after it.
                    SendMessageEvent(messageId, null);

                    if (Position == SlideSwitchPosition.Play)
                    {
                        if (messageId == ValreRia.Core.Device.DNDeviceMessageID.SKIPBACK)
                            ListenOnOffAlreadySent = true;

                        SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.BACKSPACE, "1");
                        SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.F4, "1");
                    }

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.SHIFT_F2:     //toggle insert mode
                {
                    // Toggles in any Position and sends nothing. The change shows only in how
                    // later FS, FS_RPT, LONG_FS and LONG_FS_RPT are translated.
                    InsertMode = !InsertMode;
                    ListenOnOffAlreadySent = false;
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.CTRL_F2:
                {
                    // CTRL_F2 is replayed rather than forwarded. In Rec it becomes FS then FS_RPT
                    // (insert variants when InsertMode is set). In Play it becomes BACKSPACE then
                    // F4. Both use "1", and Stop sends nothing.
                    switch (Position)
                    {
                        case SlideSwitchPosition.Rec:
                        {
                            SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.NEXT_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS, "1");
                            SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.PREVIOUS_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS_RPT, "1");
                            break;
                        }
                        case SlideSwitchPosition.Play:
                        {
                            SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.BACKSPACE, "1");
                            SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.F4, "1");
                            break;
                        }
                    }

                    break;
                }
            }
        }
    }
}

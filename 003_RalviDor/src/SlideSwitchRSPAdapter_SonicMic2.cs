/*
 * Forwards device message ids through SendMessageEvent and drives red, green and yellow LEDs with
 * SetLEDStateEx. Position, InsertMode and RecDisabled persist between calls. In Rec, FS-style
 * messages make the green (insert) or yellow LED flash with red off, and outside Rec insert mode
 * shows as a steady green LED. ESC or F5 in Rec sets RecDisabled, and while it is set SHIFT_F2 and
 * CTRL_F2 send nothing. F2_WITH_CALENDAR, SHIFT_F3 and CTRL_F2_EJECT replay the FS, FS_RPT pair in
 * Rec and clear it. Unlisted ids are dropped.
 */
namespace RalviDor
{
    class SlideSwitchRSPAdapter_SonicMic2 : ValreRiaDeviceAdapter
    {
        //slide action mapping
        private enum SlideSwitchPosition { Stop, Rec, Play };

        /// <summary>
        /// Defaults to Stop. It is set to Rec by FS_RPT, to Stop by LONG_FS_RPT and to Play by F4.
        /// </summary>
        private SlideSwitchPosition Position;
        /// <summary>
        /// RecDisabled is true only while Position is Rec. ESC and F5 set it only in Rec and clear
        /// it elsewhere, and both ways out of Rec (LONG_FS_RPT, F4) clear it.
        /// </summary>
        private bool RecDisabled, InsertMode;

        public SlideSwitchRSPAdapter_SonicMic2(DNFrameworkDevice frameworkDevice, nint messageHwnd)
            : base(frameworkDevice, messageHwnd)
        {
        }

        public override void ProcessMessageEvent(ValreRia.Core.Device.DNDeviceMessageID messageId)
        {
            switch (messageId)
            {
                case ValreRia.Core.Device.DNDeviceMessageID.FS:
                {
                    // Red is turned off before the insert-dependent flash starts. Position is not
                    // changed; only the following FS_RPT sets Rec.
                    SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.RED, ValreRia.Core.Device.EnumLEDMode.OFF);

                    //if F2 insert
                    SetLEDStateEx(InsertMode ? ValreRia.Core.Device.EnumLEDColor.GREEN : ValreRia.Core.Device.EnumLEDColor.YELLOW, ValreRia.Core.Device.EnumLEDMode.FLASH);
                    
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
                    // In Rec, LONG_FS is translated to FS (or NEXT_SEG_INSERT_PRESSED) with "0",
                    // with red off and green ON in insert mode. Elsewhere it is forwarded
                    // unchanged with "0" and no LED change.
                    if (Position == SlideSwitchPosition.Rec)
                    {
                        SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.RED, ValreRia.Core.Device.EnumLEDMode.OFF);

                        if (InsertMode)     //if F2 insert
                        {
                            SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.GREEN, ValreRia.Core.Device.EnumLEDMode.ON);
                        }

                        SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.NEXT_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS, "0");
                    }
                    else
                    {
                        SendMessageEvent(messageId, "0");
                    }

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.LONG_FS_RPT:
                {
                    // Read before Position becomes Stop below. Rec yields FS_RPT or
                    // PREVIOUS_SEG_INSERT_PRESSED with "0". Otherwise LONG_FS_RPT is forwarded,
                    // and in insert mode the LEDs go to red off, green ON.
                    if (Position == SlideSwitchPosition.Rec)
                    {
                        SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.PREVIOUS_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS_RPT, "0");
                    }
                    else
                    {
                        if (InsertMode) //if F2 insert
                        {
                            SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.RED, ValreRia.Core.Device.EnumLEDMode.OFF);
                            SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.GREEN, ValreRia.Core.Device.EnumLEDMode.ON);
                        }

                        SendMessageEvent(messageId, "0");
                    }

                    Position = SlideSwitchPosition.Stop;
                    // Leaving Rec always re-enables recording-related handling for the next time
                    // Rec is entered.
                    RecDisabled = false;
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.BACKSPACE:
                {
                    // Insert mode ends here without any LED request, so the LEDs keep whatever
                    // state they had.
                    InsertMode = false;
                    SendMessageEvent(messageId, "1");
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.F4:
                {
                    SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.RED, ValreRia.Core.Device.EnumLEDMode.OFF);
                    SendMessageEvent(messageId, "1");
                    Position = SlideSwitchPosition.Play;
                    // F4 is the other way out of Rec, so it also clears RecDisabled.
                    RecDisabled = false;
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.PREV:    //ignore these messages
                case ValreRia.Core.Device.DNDeviceMessageID.NEXT:
                case ValreRia.Core.Device.DNDeviceMessageID.F3:
                {
                    // All three ids end insert mode and are forwarded with null; F3 gets no
                    // special treatment here.
                    InsertMode = false;
                    SendMessageEvent(messageId, null);
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.SKIPBACK:
                {
                    // SKIPBACK is forwarded with "1", whereas the other pass-through ids in this
                    // class use null.
                    SendMessageEvent(messageId, "1");
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.ESC:
                case ValreRia.Core.Device.DNDeviceMessageID.F5:
                {
                    SendMessageEvent(messageId, null);
                    // True after ESC or F5 in Rec, false after either in Stop or Play.
                    RecDisabled = (Position == SlideSwitchPosition.Rec);
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.SHIFT_F2:                
                {
                    // The toggle happens first, so both branches use the new value. Trace: Rec,
                    // not disabled, insert off → on gives red off, green flash and
                    // NEXT_SEG_INSERT_PRESSED "1". In Stop the same toggle only turns red off and
                    // green ON.
                    InsertMode = !InsertMode;

                    if (Position == SlideSwitchPosition.Rec && !RecDisabled)
                    {
                        SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.RED, ValreRia.Core.Device.EnumLEDMode.OFF);
                        SetLEDStateEx(InsertMode ? ValreRia.Core.Device.EnumLEDColor.GREEN : ValreRia.Core.Device.EnumLEDColor.YELLOW, ValreRia.Core.Device.EnumLEDMode.FLASH);

                        SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.NEXT_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS, "1");
                    }
                    else
                    {
                        if (InsertMode)
                            SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.RED, ValreRia.Core.Device.EnumLEDMode.OFF);  //turn off red led in insert mode

                        SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.GREEN, InsertMode ? ValreRia.Core.Device.EnumLEDMode.ON : ValreRia.Core.Device.EnumLEDMode.OFF);
                    }                    
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.CTRL_F2:
                {
                    // Only the second half of the pair is sent here: FS_RPT or
                    // PREVIOUS_SEG_INSERT_PRESSED with "1". Nothing is sent in Stop, in Play, or
                    // while RecDisabled is set.
                    if (Position == SlideSwitchPosition.Rec && !RecDisabled)
                    {
                        SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.PREVIOUS_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS_RPT, "1");
                    }
                    
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.F2_WITH_CALENDAR:
                {
                    // In Play this replays SKIPBACK, BACKSPACE and F4 with "1". In Rec it restarts
                    // the flash and sends the full pair without checking RecDisabled, then clears
                    // it. This is the way to resume after ESC or F5 without leaving Rec. Stop does
                    // nothing.
                    if (Position == SlideSwitchPosition.Play)
                    {
                        SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.SKIPBACK, "1");
                        SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.BACKSPACE, "1");
                        SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.F4, "1");
                    }
                    else
                    {
                        if (Position == SlideSwitchPosition.Rec)
                        {
                            SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.RED, ValreRia.Core.Device.EnumLEDMode.OFF);
                            SetLEDStateEx(InsertMode ? ValreRia.Core.Device.EnumLEDColor.GREEN : ValreRia.Core.Device.EnumLEDColor.YELLOW, ValreRia.Core.Device.EnumLEDMode.FLASH);

                            SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.NEXT_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS, "1");
                            SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.PREVIOUS_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS_RPT, "1");

                            RecDisabled = false;
                        }
                    }
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.SHIFT_F3:
                case ValreRia.Core.Device.DNDeviceMessageID.CTRL_F2_EJECT:
                {
                    // Same Rec handling as F2_WITH_CALENDAR, including clearing RecDisabled. In
                    // Stop and Play these ids produce nothing.
                    if (Position == SlideSwitchPosition.Rec)
                    {
                        SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.RED, ValreRia.Core.Device.EnumLEDMode.OFF);
                        SetLEDStateEx(InsertMode ? ValreRia.Core.Device.EnumLEDColor.GREEN : ValreRia.Core.Device.EnumLEDColor.YELLOW, ValreRia.Core.Device.EnumLEDMode.FLASH);

                        SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.NEXT_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS, "1");
                        SendMessageEvent(InsertMode ? ValreRia.Core.Device.DNDeviceMessageID.PREVIOUS_SEG_INSERT_PRESSED : ValreRia.Core.Device.DNDeviceMessageID.FS_RPT, "1");

                        RecDisabled = false;
                    }
                    break;
                }
            }
        }
    }
}

/*
 * Turns each incoming device message id into outgoing ids and values sent through
 * SendMessageEvent, and drives the green LED with SetLEDStateEx. Two fields persist between calls,
 * Position and InsertMode, so the same id can give different output depending on what arrived
 * before it. Only FS_RPT, LONG_FS_RPT and F4 move Position. SHIFT_F2 toggles InsertMode, and
 * BACKSPACE, F3, PREV and NEXT clear it. Ids with no case are dropped and change no state.
 */
namespace RalviDor
{
    class SlideSwitchRSPAdapter_OlympusDR : ValreRiaDeviceAdapter
    {
        //slide action mapping
        private enum SlideSwitchPosition { Stop, Rec, Play };

        /// <summary>
        /// Defaults to Stop, the enum's first member. Only FS_RPT (Rec), LONG_FS_RPT (Stop) and F4
        /// (Play) change it, so it reflects the last of those ids received.
        /// </summary>
        private SlideSwitchPosition Position;
        /// <summary>
        /// While true, FS and FS_RPT are forwarded as NEXT_SEG_INSERT_PRESSED and
        /// PREVIOUS_SEG_INSERT_PRESSED instead of under their own ids.
        /// </summary>
        private bool InsertMode;

        public SlideSwitchRSPAdapter_OlympusDR(DNFrameworkDevice frameworkDevice, nint messageHwnd)
            : base(frameworkDevice, messageHwnd)
        {
        }

        public override void ProcessMessageEvent(ValreRia.Core.Device.DNDeviceMessageID messageId)
        {
            switch (messageId)
            {
                case ValreRia.Core.Device.DNDeviceMessageID.FS:
                {
                    // Position is left unchanged here. Only the FS_RPT that follows marks the
                    // switch as in Rec.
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
                    // The slow flash is requested only while insert mode is on. LONG_FS is
                    // forwarded with "0" in every case, and Position stays as it was until
                    // LONG_FS_RPT sets Stop.
                    if (InsertMode) //if F2 insert
                    {
                        SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.GREEN, ValreRia.Core.Device.EnumLEDMode.FLASH_SLOW);
                    }

                    SendMessageEvent(messageId, "0");
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.LONG_FS_RPT:
                {
                    SendMessageEvent(messageId, "0");
                    Position = SlideSwitchPosition.Stop;
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.BACKSPACE:
                {
                    // Ending insert mode also turns the LED off, so the LED never keeps flashing
                    // for a mode that is no longer active.
                    InsertMode = false;
                    SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.GREEN, ValreRia.Core.Device.EnumLEDMode.OFF);
                    SendMessageEvent(messageId, "1");
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.F4:
                {
                    SendMessageEvent(messageId, "1");
                    Position = SlideSwitchPosition.Play;
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.SHIFT_F2:    //toggle insert mode
                {
                    // The LED is picked from InsertMode before the toggle on the next line. If it
                    // was on, the LED goes OFF; if it was off, the LED goes FLASH_SLOW.
                    SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.GREEN, InsertMode ? ValreRia.Core.Device.EnumLEDMode.OFF : ValreRia.Core.Device.EnumLEDMode.FLASH_SLOW);
                    // Insert mode can be switched on only outside Play. Switching it off always
                    // works, because !InsertMode is false whenever it was on.
                    InsertMode = (!InsertMode && Position != SlideSwitchPosition.Play);
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.ESC:
                case ValreRia.Core.Device.DNDeviceMessageID.CTRL_F2:
                {                    
                    // Neither ESC nor CTRL_F2 is forwarded itself. In Rec they are replayed as FS
                    // then FS_RPT with "1", or as the insert-mode variants. In Play they only
                    // switch the LED off, and in Stop they do nothing.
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
                            SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.GREEN, ValreRia.Core.Device.EnumLEDMode.OFF);
                            break;
                        }
                    }
                    
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.F3:    //disconnected
                {
                    // Emits, in this order, LONG_FS and LONG_FS_RPT with "0", F3 itself, the
                    // LED-off request and ESC. Position is not reset by this handler.
                    InsertMode = false;

                    SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.LONG_FS, "0");
                    SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.LONG_FS_RPT, "0");
                    SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.F3, null);
                    SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.GREEN, ValreRia.Core.Device.EnumLEDMode.OFF);
                    SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.ESC, null);

                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.PREV:    //ignore these messages originated from IrcP2000 device    
                case ValreRia.Core.Device.DNDeviceMessageID.NEXT:
                {
                    // Both ids end insert mode and turn the LED off before they are forwarded with
                    // a null value.
                    InsertMode = false;
                    SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.GREEN, ValreRia.Core.Device.EnumLEDMode.OFF);
                    SendMessageEvent(messageId, null);
                    break;
                }

                case ValreRia.Core.Device.DNDeviceMessageID.SKIPBACK:
                case ValreRia.Core.Device.DNDeviceMessageID.F5:
                {
                    // In Rec the plain FS and FS_RPT ids are sent even when InsertMode is set. In
                    // Play the LED goes off and the skip id is followed by BACKSPACE and F4 with
                    // "1". Position is not changed in any branch.
                    switch (Position)
                    {
                        case SlideSwitchPosition.Rec:
                        {
                            SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.FS, "1");
                            SendMessageEvent(ValreRia.Core.Device.DNDeviceMessageID.FS_RPT, "1");
                            break;
                        }
                        case SlideSwitchPosition.Stop:  //ignore skip operation while the recorder is stopped
                            SendMessageEvent(messageId, null);
                            break;
                        case SlideSwitchPosition.Play:  //switch to stop mode on skip operation
                        {
                            SetLEDStateEx(ValreRia.Core.Device.EnumLEDColor.GREEN, ValreRia.Core.Device.EnumLEDMode.OFF);

                            SendMessageEvent(messageId, null);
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

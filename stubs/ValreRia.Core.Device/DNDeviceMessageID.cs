// The DNFramework's device messages: the button events a device raises (foot switch FS_*, USB buttons,
// the PS and RSP families) and the generic commands; None (0) is "no message".
namespace ValreRia.Core.Device
{
    public enum DNDeviceMessageID
    {
        None = 0,
        // Generic commands.
        Play, Stop, Forward, Rewind, Record, Pause, EOL, Cue, Review, Delete, VolumeUp, VolumeDown,
        RecordLED_On, RecordLED_Off, Skip_Forward, Skip_Backward, Menu, OK, InsMode, OvwMode,
        // Foot switch and slide switch events.
        FS_STOP_on, FS_STOP_off, FS_PLAY_on, FS_PLAY_off, FS_REW_on, FS_REW_off, FS_FF_on, FS_FF_off,
        FS_EOL_on, FS_EOL_off, FS_REC_on, FS_REC_off, FS_INS_on, FS_INS_off, FS_UNK_on, FS_UNK_off,
        // USB buttons.
        USB_BUTTON_PLAY, USB_BUTTON_STOP, USB_BUTTON_REC, USB_BUTTON_REC_WITH_MIC_SWITCHING, USB_BUTTON_REWIND,
        USB_BUTTON_REW_DOWN, USB_BUTTON_REWIND_HOLD_PRESSED, USB_BUTTON_FF_HOLD_PRESSED, USB_BUTTON_STOP_HOLD_PRESSED,
        USB_BUTTON_INDEX, USB_BUTTON_INSERT_DN, USB_BUTTON_INSERT_UP, USB_BUTTON_EOL, USB_BUTTON_CANCEL,
        USB_BUTTON_VOLUME_UP, USB_BUTTON_VOLUME_DN,
        // PS family.
        PLAYTOGGLE, PLAYAUTOREPEAT, PLAYSTOP, STOP, REC, RECTOGGLE, RECAUTOREPEAT, INSERT, INSERTTOGGLE,
        INSERTAUTOREPEAT, REWIND, FASTFORWARD, MOTION, MOTION_BACK, MOTION_REW, SPEEDCONTROLTOGGLE,
        // RSP family (keyboard-style remote controls).
        FS, FS_RPT, LONG_FS, LONG_FS_RPT, F2_WITH_CALENDAR, F3, F4, F5, ESC, BACKSPACE, SHIFT_F2, SHIFT_F3,
        CTRL_F2, CTRL_F2_EJECT, EJECT, SKIPBACK, SKIPFWD, PREV, NEXT, NEXT_SEG_INSERT_PRESSED,
        PREVIOUS_SEG_INSERT_PRESSED,
    }
}

// LED colours, modes and combined states of the DNFramework's LED controllers. The upper-case and
// prefixed names are the names other device families use for the same colour or mode.
namespace ValreRia.Core.Device
{
    public enum EnumLEDColor
    {
        All,
        Red,
        Green,
        Orange,
        NONE,
        RED = Red,
        GREEN = Green,
        YELLOW = Orange,
        LED_Red = Red,
        LED_Green = Green,
        LED_Yellow = Orange,
        EnumLEDColorRed = Red,
        EnumLEDColorGreen = Green,
        EnumLEDColorOrange = Orange,
    }

    public enum EnumLEDMode
    {
        Off,
        On,
        Blink,
        BlinkSlow,
        OnStatic = On,
        BlinkFast = Blink,
        OFF = Off,
        ON = On,
        FLASH = Blink,
        FLASH_SLOW = BlinkSlow,
        EnumLEDModeOff = Off,
        EnumLEDModeOn = On,
        EnumLEDModeBlink = Blink,
    }

    public enum EnumLEDStatus
    {
        PLAY,
        Insert,
        INSERTPLAY,
        LIGHT_ON_ORANGE,
        LIGHT_ON_GREEN_BLINK,
    }
}

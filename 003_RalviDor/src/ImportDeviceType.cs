/*
 * Device kinds numbered 0 to 6. iPhone is 4 here, but 16 in ImportDevices, so casting between the
 * two does not match by name.
 */
namespace RalviDor
{
    public enum ImportDeviceType
    {
        ValreRiaCDVR2WAV = 0,
        DSS,
        Smartphones,
        Findentity,
        iPhone,
        RAEDiktat,
        MultiConvertSystem,
    }
}

/*
 * Bit flags for store products. Each member is a distinct power of two, so products combine with
 * |. For example, Player | RecorderWF is 17.
 */
using System;

namespace RalviDor
{
    [Flags]
    public enum FENBETECStoreProducts
    {
        None = 0,
        Player = 1,
        Recorder = 2,
        RecorderWithDragon = 4,
        PlayerWF = 8,
        RecorderWF = 16,
        DNGOUPGRADE = 32,
        DNDragon30 = 256,
        DNSpracherkennungProfessional = 512,
        DNSpracherkennungsschnittstelle = 2048,
    }
}

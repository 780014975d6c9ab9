/*
 * Import device numbers are set explicitly, so adding or reordering members never shifts the
 * existing values.
 */
namespace RalviDor
{
    /// <summary>
    /// Explicit device numbers are stored values; 19 is not used, and ValreRia_Mobile stands apart
    /// at 950.
    /// </summary>
    public enum ImportDevices : int
    {
        Sanyo_ICR_B150         = 1,
        Olympus_DS_4000        = 2,
        Zentevik_DPM9000er      = 3,
        Zentevik_Pocket_Memo    = 4,
        Grundig_Digta          = 5,
        Dicta_Dect             = 6,
        Sony_MS1               = 7,
        Sony_BP100             = 8,
        Siemens_SL45           = 9,
        Olympus_D1000          = 10,
        Sony_ICD_MX20          = 11,
        ProfiLine_ValreRia_1   = 12,
        Zentevik_9850           = 13,
        ValreRia_Mobile_Nokia  = 14,
        Findentity_Mobile      = 15,
        iPhone                 = 16,
        Zentevik_LAN_Dockingstation = 17,
        Zentevik_8000           = 18,
        /// <summary>
        /// Casting 19 gives a value with no name, and Enum.IsDefined reports false for it.
        /// </summary>
        Zentevik_SpeechAir      = 20,
        Olympus_DS2800         = 21,

        /// <summary>
        /// A new device needs a number not yet assigned. Reusing one would give two names the same
        /// value.
        /// </summary>
        ValreRia_Mobile        = 950,
    }
}

/*
 * Bit flags for store products, each member a distinct bit from 1 << 5 to 1 << 10, so several can
 * be combined in one value.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalviDor
{
    [Flags]
    public enum CentralFENBETECStoreProducts
    {
        None = 0,
        DNGoUpgrade = 1 << 5,
        DNOffice = 1 << 6,
        DNSpracherkennung = 1 << 7,
		DNDragon30 = 1 << 8,
		DNSpracherkennungProfessional = 1 << 9,
        DNOfficeBasis = 1 << 10,
		/// <summary>
		/// Union of all six product bits: 32 + 64 + 128 + 256 + 512 + 1024 = 2016.
		/// </summary>
		Forgettables = DNGoUpgrade | DNOffice | DNSpracherkennung | DNDragon30 | DNSpracherkennungProfessional | DNOfficeBasis,
    }
}

using System;

namespace RalviDor
{
    /// <summary>
    /// The FENBETEC registration of this PC as kept in ValreRiaIni.CentralFENBETECRegistrationCode.
    /// The ini value starts with the number of its format version ("0|userNo|password"), so later
    /// formats can be told apart from this one.
    /// </summary>
    public abstract class FENBETECRegistrationData
    {
        private const char Separator = '|';

        /// <summary>
        /// Parses an ini value; null reads ValreRiaIni.CentralFENBETECRegistrationCode. Returns null
        /// for an empty value or one in no known format.
        /// </summary>
        public static FENBETECRegistrationData ParseIniValue(string iniValue)
        {
            if (iniValue == null)
            {
                iniValue = ValreRiaIni.CentralFENBETECRegistrationCode;
            }
            if (string.IsNullOrEmpty(iniValue))
            {
                return null;
            }
            string[] parts = iniValue.Split(new[] { Separator }, 3);
            int userNumber;
            if (parts.Length == 3 && parts[0] == "0" && int.TryParse(parts[1], out userNumber))
            {
                return new FENBETECRegistrationDataV0(userNumber, parts[2]);
            }
            return null;
        }

        public abstract string ToIniValue();

        protected static string Join(params string[] parts)
        {
            return string.Join(Separator.ToString(), parts);
        }
    }

    /// <summary>
    /// Format 0: FENBETEC user number and password.
    /// </summary>
    public class FENBETECRegistrationDataV0 : FENBETECRegistrationData
    {
        public FENBETECRegistrationDataV0(int fenbetecUserNumber, string fenbetecPassword)
        {
            FENBETECUserNumber = fenbetecUserNumber;
            FENBETECPassword = fenbetecPassword ?? "";
        }

        public int FENBETECUserNumber { get; private set; }

        public string FENBETECPassword { get; private set; }

        public override string ToIniValue()
        {
            return Join("0", FENBETECUserNumber.ToString(), FENBETECPassword);
        }
    }
}

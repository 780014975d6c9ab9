/*
 * COM-visible options surface holding the FENBETEC credentials as strings, plus SetSpecificOption,
 * where the SetOption key decides what the object value means.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IOPtions
    {
        string FENBETECCustomerNumber { get; set; }
        string FENBETECUserNumber { get;  set; }
        string FENBETECPwd { get; set; }

        void SetSpecificOption(SetOption keyOption, object optionValue);
    }
}

using System.Runtime.InteropServices;
namespace RalviDor
{
    /// <summary>
    /// FENBETEC credentials must be set before loading the web service user list.
    /// </summary>
    [ComVisible(true)]
    public interface IRMOUserList
    {
        string FENBETECCustomerNumber { get; set; }
        string FENBETECUserNumber { get; set; }
        string FENBETECPwd { get; set; }
        int ViewModeInfo { get; set; }
        void LoadLocalUserList();
        void LoadFENBETECWebServiceUserList();
        bool CreateAllSelectedUsers();
    }    
}

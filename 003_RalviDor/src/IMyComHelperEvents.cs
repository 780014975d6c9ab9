/*
 * Dispatch-only COM interface whose four members report user list changes, using DispId 1 to 4.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMyComHelperEvents            // this interface need for the communication 
    {
        /// <summary>
        /// Every field is passed as a string, the customer and user numbers included.
        /// </summary>
        [DispId(1)]
        void AddNewUserToList(string Username, string EMail, string PicturePath, string CustomerNumber, string UserNumber, string AboType);
        [DispId(2)]
        void DeleteThisUser(string Username, string PicturePath);
        [DispId(3)]
        void EditThisUser(string Username);
        /// <summary>
        /// A single string carries all the users in one call.
        /// </summary>
        [DispId(4)]
        void AddAllNewUserToList(string Users);
    }
}

/*
 * COM-visible subscription services with a fixed Guid: a subscribe dialog, a per-user product
 * check that fills a Contact through ref, and a check date.
 */
using System;
using System.Runtime.InteropServices;
namespace RalviDor
{

    [ComVisible(true)]
    [Guid("612CFD08-65E9-4C90-A307-1F2110E7FC03")]
    public interface IRMOAboServices
    {
        void LaunchSubscribeToFENBETECDialog(string fenbetecCustomerNumber, int fenbetecUserNumber, string fenbetecUserPassword, int ownerHwnd = 0);
        bool CheckIfUserHasProduct(int UserId, string UserPwd, string Product, string User2Check, ref Contact Contact);
        void SetNewCheckAboDate(DateTime ToThisDate);
        /// <summary>
        /// Returns a bool, not the date.
        /// </summary>
        bool GetCheckAboDate();
    }
}

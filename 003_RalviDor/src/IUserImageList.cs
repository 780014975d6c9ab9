/*
 * COM-visible user image list. A UserImageListFunctions key picks the action, and ref optionValue
 * carries data both ways.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    public interface IUserImageList
    {
        void SetSpecificFunctions(UserImageListFunctions keyOption,ref object optionValue);
    }
}

/*
 * Keys for IUserImageList, numbered 0 to 4 from RefreshUserImageList to RepaintView.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public enum UserImageListFunctions
    {
        RefreshUserImageList=0,
        GetSelectedImage,
        GetAllImagesData,
        GetDocumentPath,
        RepaintView
    }
}

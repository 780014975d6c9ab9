/*
 * Holds a sorted author list that is loaded once from a data file, and creates per-author files
 * with the extension .rt in a given folder.
 */
using RalviDor.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;


namespace RalviDor
{
    public static class TorsaLioManager
    {
        #region private static fields
       
        static List<string> authorList = new List<string>();
        #endregion


        #region static constructor

        static TorsaLioManager()
        {
            // This runs once, before first use of the class; the list comes from GridViewHelper
            // and is then sorted with the default string comparer.
            authorList = GridViewHelper.ReadFromDataFile(GridViewHelper.ReadDataFilesName.AuthorList, true).ToList();
            authorList.Sort();
        }

        #endregion

        #region private static methods

        internal static void CreateRTFile(string rtPath, string authorName)
        {
            List<string> lines = new List<string>();
            // An empty path skips everything, including the error dialog.
            if (rtPath != "")
            {
                if (FileSystemHelper.FastFolderExists(rtPath, 2000))
                {
                    string rtFileName = authorName + ".rt";
                    string rtfilepath = Path.Combine(rtPath, rtFileName);
                    // lines is never filled, so this writes an empty file and replaces any
                    // existing file of the same name; for authorName "abc" the file is abc.rt
                    // inside rtPath.
                    File.WriteAllLines(rtfilepath, lines.ToArray());
                }
                else
                {
                    MessageDialog messageDialog = new MessageDialog();
                    messageDialog.ShowMessage(DictatFlowManager.ErrorMessageRTFileCreateBody, DictatFlowManager.ErrorMessageRTFileCreateTitle, false, MessageDialog.MessageDialogButton.Ok);
                }
            }

        }

        #endregion
    }
}

/*
 * Saves, loads and deletes toolbar settings as XML files in the user's roaming application data
 * folder, keeping one file for player mode ("-p") and one for the other mode ("-r"). Saving copies
 * each ToolBarImageList entry into a ToolBarSaveImageList and serializes them as a List. Loading
 * deserializes that same List type, so the file round-trips. All three methods build the same path
 * and create the folder when it is missing. A static notifier raises PropertyChanged with a
 * component-prefixed name, and a static holder keeps one shared collection of saved entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;



namespace RalviDor
{
    public class ToolbarHelper
    {
        public enum ProcessingWFToolbarKeys
        {
            ElementClicked = 0,
            GotFocus = 1,
            CloseToolbar = 2,
            OpenToolbar = 3
        }

        /// <summary>
        /// Funktion sparar verktygsfältets inställningar i appdata
        /// </summary>
        /// <param name="thisTBSettings"></param>
        /// <param name="isPlayer"></param>
        internal static void SaveToolBarSettings(System.Collections.ObjectModel.ObservableCollection<ToolBarImageList> thisTBSettings, bool isPlayer)
        {
            // Only the listed fields are copied into the saved form. The style names are stored
            // under StyleImageEnabled and StyleImageDisabled.
            System.Collections.ObjectModel.ObservableCollection<ToolBarSaveImageList> toolBarSaveList = new System.Collections.ObjectModel.ObservableCollection<ToolBarSaveImageList>();
            foreach (ToolBarImageList objUpLoad in thisTBSettings)
            {
                toolBarSaveList.Add(new ToolBarSaveImageList
                {
                    IndexValue = objUpLoad.IndexValue,
                    KeyName = objUpLoad.KeyName,
                    IsVisible = objUpLoad.IsVisible,
                    IsUserVisible = objUpLoad.IsUserVisible,
                    IsEnabled = objUpLoad.IsEnabled,
                    ToolTip = objUpLoad.ToolTip,
                    StyleImageEnabled = objUpLoad.StyleNameImageEnabled,
                    StyleImageDisabled = objUpLoad.StyleNameImageDisabled
                });
            }

            // The folder is created first so that opening the StreamWriter does not fail on a
            // missing directory.
            string fname = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"ValreRia\WFToolBar");
            if (!Directory.Exists(fname))
                Directory.CreateDirectory(fname);

            // With isPlayer true the name becomes WFToolBarSettings-p.xml, and with false it
            // becomes WFToolBarSettings-r.xml.
            fname = Path.Combine(fname, string.Format("WFToolBarSettings{0}.xml", isPlayer ? "-p" : "-r"));

            // The serializer is built for List rather than ObservableCollection, so the collection
            // is converted with ToList before it is written.
            System.Type readType = typeof(List<ToolBarSaveImageList>);
            XmlSerializer serializer = new XmlSerializer(readType);
            // The StreamWriter replaces any earlier file at this path.
            using (TextWriter writer = new StreamWriter(fname))
            {
                serializer.Serialize(writer, toolBarSaveList.ToList());
                writer.Close();
            }
        }

        /// <summary>
        /// Funktion raderar sparade inställningar för verktygsfältet i appdata
        /// </summary>
        /// <param name="isPlayer"></param>
        internal static void DeleteToolBarSettings(bool isPlayer)
        {
            string fname = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"ValreRia\WFToolBar");

            if (!Directory.Exists(fname))
                Directory.CreateDirectory(fname);

            fname = Path.Combine(fname, string.Format("WFToolBarSettings{0}.xml", isPlayer ? "-p" : "-r"));

            // When no saved file exists, nothing is deleted and no error is raised.
            if (File.Exists(fname))
                File.Delete(fname);
        }

        /// <summary>
        /// The fileName argument receives the full path even when the method returns null.
        /// </summary>
        internal static ObservableCollection<ToolBarSaveImageList> LoadToolBarSettings(bool isPlayer, ref string fileName)
        {
            // The flag stays true when the file is missing, has zero length or fails to parse, and
            // each of these cases ends in a null result.
            bool noDataInFile = true;
            ObservableCollection<ToolBarSaveImageList> toolBarSaveList = new ObservableCollection<ToolBarSaveImageList>();
            String fname = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"ValreRia\WFToolBar");
            if (!Directory.Exists(fname))
                Directory.CreateDirectory(fname);

            fname = Path.Combine(fname, string.Format("WFToolBarSettings{0}.xml", isPlayer ? "-p" : "-r"));
            fileName = fname;

            if (File.Exists(fname))
            {
                System.Xml.Serialization.XmlSerializer reader_test = new System.Xml.Serialization.XmlSerializer(typeof(List<ToolBarSaveImageList>));

                try
                {
                    using (System.IO.StreamReader file = new System.IO.StreamReader(fname))
                    {
                        // A zero-length file is skipped without deserializing, so it is neither
                        // parsed nor deleted.
                        if (file.BaseStream.Length > 0)
                        {
                            List<ToolBarSaveImageList> test;

                            test = (List<ToolBarSaveImageList>)reader_test.Deserialize(file);
                            file.Close();

                            toolBarSaveList = new ObservableCollection<ToolBarSaveImageList>(test);
                            noDataInFile = false;
                        }
                    }
                }
                catch
                {
                    // om filen är trasig eller inte kan läsas raderas den
                    if (File.Exists(fname))
                        FileSystemHelper.LoggedFileDelete(fname, "DTSL.ToolbarHelper.LoadToolBarSettings", "1");
                    // Any exception from opening or deserializing ends here. The file is deleted
                    // through FileSystemHelper with this method's tag, and null is returned.
                    noDataInFile = true;
                }
            }

            // Null, rather than an empty collection, signals that no saved settings could be read.
            return noDataInFile ? null : toolBarSaveList;
        }
    }


    //Status events
    internal static class StatusChangeEvents
    {
        /// <summary>
        /// This is the prefix for notification names. It defaults to empty, which gives
        /// ":AutoWriteStatus".
        /// </summary>
        internal static string componentName;
        private static bool autoWriteStatus;
        static StatusChangeEvents()
        {
            componentName = "";
            autoWriteStatus = false;
        }

        public static bool AutoWriteStatus
        {
            get { return autoWriteStatus; }
            // A notification is raised on every assignment, even when the value does not change.
            set
            {
                autoWriteStatus = value;
                NotifyPropertyChanged(componentName + ":AutoWriteStatus");
            }
        }

        public static event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Funktion för notifiering
        /// </summary>
        /// <param name="info"></param>
        static void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                // The sender is null because the class is static. With componentName set to
                // "Editor", listeners receive "Editor:AutoWriteStatus".
                PropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }
    }

    // Innehåller de tillsatta elementen i Toolbaren som har finns i xml:en
    internal class ToolBarSaveList
    {
        /// <summary>
        /// Being static, one collection is shared across the whole process. It stays null until
        /// something assigns it.
        /// </summary>
        internal static ObservableCollection<ToolBarSaveImageList> toolBarSaveImageList { get; set; }
    }
}

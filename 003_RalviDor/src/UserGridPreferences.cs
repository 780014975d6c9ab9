using System;
using System.IO;
using System.Xml.Serialization;

namespace RalviDor
{
    public class UserGridPreferences
    {
        private WFGridPreferences _gridpreferences = null;
        private string _filename;
        public void RefreshInfo()
        {
            _gridpreferences = null;
        }
        public UserGridPreferences(string fileName="WFGrid.xml")
        {
            _filename = fileName;
        }

        /// <summary>
        /// Loads lazily and caches the result until RefreshInfo clears it; assigning a value writes
        /// it to disk at once.
        /// </summary>
        public WFGridPreferences GP
        {
            get 
            { 
                if(_gridpreferences == null)
                {
                    // The file lives under the roaming ApplicationData folder in ValreRia\WFGrid,
                    // so each Windows user has their own copy.
                    String fileAndPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid", _filename);
                    FileStream fs = null;
                    try
                    {
                        XmlSerializer xml = new XmlSerializer(typeof(WFGridPreferences));
                        if (File.Exists(fileAndPath))
                        {
                            fs = new FileStream(fileAndPath, FileMode.Open);
                            _gridpreferences = (WFGridPreferences)xml.Deserialize(fs);
                            // Makes sure callers get a defaults object, with file watching off,
                            // whenever deserializing produces null.
                            if(_gridpreferences == null)
                            {
                                _gridpreferences = new WFGridPreferences();
                                _gridpreferences.IsFileWatcher = false;
                            }
                            fs.Close();
                        }
                        else
                        {
                            _gridpreferences = new WFGridPreferences();
                        }
                    }
                    catch
                    {
                        // The stream must be closed before deleting, or the delete could fail
                        // because the file is still open.
                        if (fs != null)
                            fs.Close();
                        String directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
                        if (Directory.Exists(directory))
                        {
                            directory = Path.Combine(directory, _filename);
                            // An unreadable file is deleted so the next save starts from defaults.
                            if (File.Exists(directory))
                                FileSystemHelper.LoggedFileDelete(directory, "DTSL.WFGridPreferences", "1");                                        
                        }
                        _gridpreferences = new WFGridPreferences();
                    }                    
                }
                return _gridpreferences;
            }
            set 
            {
                // The cache is updated before the write, so the new value stays in memory even if
                // saving throws.
                _gridpreferences = value;
                String path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                path = Path.Combine(path, _filename);
                XmlSerializer xmlstream = new XmlSerializer(typeof(WFGridPreferences));
                // StreamWriter creates or overwrites the file; the directory was created just
                // above.
                StreamWriter sw = new StreamWriter(path);
                xmlstream.Serialize(sw, value);
                sw.Close();                
            }
        }

    }
}

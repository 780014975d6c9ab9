/*
 * Describes settings entries by key, default text, section and two flags, and holds the file name
 * of the loaded central parameters as a bindable property. ValreRiaIniEntry cannot be changed once
 * built, while CentralParamter reports each change of LoadedFilename through PropertyChanged.
 */
using System.ComponentModel;

namespace RalviDor
{
    /// <summary>
    /// Each property has a private setter, so an entry's values are fixed once the constructor has
    /// run.
    /// </summary>
    internal class ValreRiaIniEntry
    {
        public string              Key                 { get; private set; }
        public string              Default             { get; private set; }
        public string              Section           { get; private set; }
        public bool                Shared              { get; private set; } // shared/local
        public bool                Central            { get; private set; } // User/central
        /// <summary>
        /// Only key is required. Omitted arguments give an empty default, section "DN2000" and both
        /// flags false.
        /// </summary>
        public ValreRiaIniEntry ( string key, string @default = ""   ,string section="DN2000",bool shared=false,bool central=false)
        {
            Key     = key;
            Default = @default;
            Section = section;
            Shared = shared;
            Central = central;
        }

        /// <summary>
        /// Bool, Int, Double and String all call the same constructor and differ only in the
        /// default text they pass ("0", "0", "0.0", ""). The value type itself is not stored in the
        /// entry.
        /// </summary>
        public static ValreRiaIniEntry Bool(string key, string @default = "0", string section = "DN2000", bool shared = false,bool central=false)
        {
            return new ValreRiaIniEntry(key, @default, section, shared,central);
        }
        public static ValreRiaIniEntry Int(string key, string @default = "0", string section = "DN2000", bool shared = false, bool central = false)
        {
            return new ValreRiaIniEntry(key, @default, section, shared, central);
        }
        public static ValreRiaIniEntry Double(string key, string @default = "0.0", string section = "DN2000", bool shared = false, bool central = false)
        {
            return new ValreRiaIniEntry(key, @default, section, shared, central);
        }
        public static ValreRiaIniEntry String(string key, string @default = "", string section = "DN2000", bool shared = false, bool central = false)
        {
            return new ValreRiaIniEntry(key, @default, section, shared, central);
        }
    }


    //class contains ValreRiaCentralParamter used in the central settings
    public class CentralParamter : INotifyPropertyChanged
    {
        // notifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Fires on every set of LoadedFilename, even when the new value equals the old one.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

       
        //Filename loaded central parameter
        private string loadedFilename = string.Empty;
        public string LoadedFilename { get { return loadedFilename; } set { loadedFilename = value; NotifyPropertyChanged("LoadedFilename"); } }

    }
}

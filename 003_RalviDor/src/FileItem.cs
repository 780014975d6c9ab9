/*
 * Models a file tree: Item carries a name and path, FileItem adds nothing, and DirectoryItem holds
 * child Items, which may be further directories.
 */
using System.Collections.ObjectModel;

namespace RalviDor
{
    public class Item
    {
        public string Name
        {
            get;
            set;
        }
        public string Path
        {
            get;
            set;
        }
    }

    public class FileItem : Item
    {
    }

    public class DirectoryItem : Item
    {
        public ObservableCollection<Item> Items
        {
            get;
            set;
        }

        public DirectoryItem()
        {
            // Starts empty so children can be added at once; the collection raises change
            // notifications.
            this.Items = new ObservableCollection<Item>();
        }
    }
}

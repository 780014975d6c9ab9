/*
 * Sorts an ObservableCollection in place by a key and holds the checked state of a set of
 * context-menu and toolbar entries for data binding. The Sort extension orders a snapshot of the
 * items, then empties the collection and re-adds them, so the collection object stays the same and
 * its bound views see the new order through its change notifications. ContextMenuToolBarIsChecked
 * keeps one private flag per entry, and its setters raise PropertyChanged so bound controls
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RalviDor
{
    public static class ObservableCollection
    {
        /// <summary>
        /// Orders ascending when isAZ is true and descending otherwise, using LINQ's stable sort,
        /// so items with equal keys keep their current relative order. For example, keys 3, 1, 2
        /// become 1, 2, 3 for A-Z and 3, 2, 1 for Z-A. An empty collection stays empty.
        /// </summary>
        public static void Sort<TSource, TKey>(this ObservableCollection<TSource> source, Func<TSource, TKey> keySelector, bool isAZ)
        {
            if (isAZ)
            {
                // List - A-Z
                List<TSource> sortedList = source.OrderBy(keySelector).ToList();
                // OrderBy is lazy and reads from the collection itself, so ToList must copy the
                // sorted items before Clear runs. Without the copy, the items would be enumerated
                // after the collection had been emptied. Clear raises a Reset notification, and
                // each Add raises its own Add notification.
                source.Clear();

                foreach (var sortedItem in sortedList)
                    source.Add(sortedItem);
            }
            else
            {
                // List - Z-A
                List<TSource> sortedList = source.OrderByDescending(keySelector).ToList();
                // Same snapshot-then-clear order as the A-Z branch, for the same reason.
                source.Clear();

                foreach (var sortedItem in sortedList)
                    source.Add(sortedItem);
            }

        }
    }

    /// <summary>
    /// Each property setter stores its value and raises PropertyChanged, even when the new value
    /// equals the old one. The field starts false until a caller sets it.
    /// </summary>
    public class ContextMenuToolBarIsChecked : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _contextMenuProto;
        private bool _contextMenuStatistic;
        private bool _contextMenuLaufzettel;

        private bool _contextMenuImport;
        private bool _contextMenuSclipMail;
        private bool _contextMenuDragonMulti;
        private bool _contextMenuAutoDragon;
        private bool _contextMenuAutoBGSR;
        private bool _contextMenuDragonWolke;
        private bool _contextMenuHelp;
        private bool _contextMenuAH;
        private bool _contextMenuValreRiaSupport;

        public bool ContextMenuProto
        {
            get { return _contextMenuProto; }
            set
            {
                _contextMenuProto = value;
                NotifyPropertyChanged("ContextMenuProto");
            }
        }
        public bool ContextMenuStatistic
        {
            get { return _contextMenuStatistic; }
            set
            {
                _contextMenuStatistic = value;
                NotifyPropertyChanged("ContextMenuStatistic");
            }
        }
        public bool ContextMenuLaufzettel
        {
            get { return _contextMenuLaufzettel; }
            set
            {
                _contextMenuLaufzettel = value;
                NotifyPropertyChanged("ContextMenuLaufzettel");
            }
        }
        public bool ContextMenuImport
        {
            get { return _contextMenuImport; }
            set
            {
                _contextMenuImport = value;
                NotifyPropertyChanged("ContextMenuImport");
            }
        }
        public bool ContextMenuSclipMail
        {
            get { return _contextMenuSclipMail; }
            set
            {
                _contextMenuSclipMail = value;
                NotifyPropertyChanged("ContextMenuSclipMail");
            }
        }
        public bool ContextMenuDragonMulti
        {
            get { return _contextMenuDragonMulti; }
            set
            {
                _contextMenuDragonMulti = value;
                NotifyPropertyChanged("ContextMenuDragonMulti");
            }
        }
        public bool ContextMenuAutoDragon
        {
            get { return _contextMenuAutoDragon; }
            set
            {
                _contextMenuAutoDragon = value;
                NotifyPropertyChanged("ContextMenuAutoDragon");
            }
        }
        public bool ContextMenuAutoBGSR
        {
            get { return _contextMenuAutoBGSR; }
            set
            {
                _contextMenuAutoBGSR = value;
                NotifyPropertyChanged("ContextMenuAutoBGSR");
            }
        }
        public bool ContextMenuDragonWolke
        {
            get { return _contextMenuDragonWolke; }
            set
            {
                _contextMenuDragonWolke = value;
                NotifyPropertyChanged("ContextMenuDragonWolke");
            }
        }
        public bool ContextMenuHelp
        {
            get { return _contextMenuHelp; }
            set
            {
                _contextMenuHelp = value;
                NotifyPropertyChanged("ContextMenuHelp");
            }
        }
        public bool ContextMenuAH
        {
            get { return _contextMenuAH; }
            set
            {
                _contextMenuAH = value;
                NotifyPropertyChanged("ContextMenuAH");
            }
        }

        public bool ContextMenuValreRiaSupport
        {
            get { return _contextMenuValreRiaSupport; }
            set
            {
                _contextMenuValreRiaSupport = value;
                NotifyPropertyChanged("ContextMenuValreRiaSupport");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each name passed here must match its property name exactly, or bindings on that property
        /// will not refresh. When nothing has subscribed, the event is null and no notification is
        /// sent.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }
    }
}

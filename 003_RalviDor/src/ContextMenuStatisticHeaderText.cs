/*
 * Holds the caption for a statistics context-menu entry and notifies bound views when it changes.
 * The value comes from the localized resources and can be replaced at run time.
 */
using System;
using System.Windows.Forms.Integration;
using System.Windows;
using System.Windows.Forms;
using static RalviDor.ToolbarHelper;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Controls;
using System.ComponentModel;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Reporting;
using Infragistics.Windows.Editors;
using Infragistics.Windows;
using Infragistics.Controls.Editors;
using System.Web;
using RalviDor.Localization;

namespace RalviDor
{
    public class ContextMenuStatisticHeaderText : INotifyPropertyChanged
    {
        /// <summary>
        /// Seeded from the localized resource when the object is built, so the menu shows a
        /// translated caption before anything sets it.
        /// </summary>
        private string _contextMenuTextRemoveBarFromStatistic = Localization.ucWFStatistic.ContextMenuEntferneAusStatistik;
        public string ContextMenuTextRemoveBarFromStatistic
        {
            get { return _contextMenuTextRemoveBarFromStatistic; }
            // Raising the event by property name lets a bound menu header refresh without
            // rebinding.
            set { _contextMenuTextRemoveBarFromStatistic = value; NotifyPropertyChanged("ContextMenuTextRemoveBarFromStatistic"); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            // With no subscribers the event is null, so the check skips raising it.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}

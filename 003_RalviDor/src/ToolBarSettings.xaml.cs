/*
 * A WPF dialog that lets the user choose which toolbar entries are shown. The constructor takes
 * the caller's list and builds a working copy of the entries flagged IsVisible, each with a
 * localized label and its image styles, then binds that copy to the grid. Clicking a row flips
 * IsUserVisible on the copy. Save adds copies of the entries that were filtered out, passes the
 * combined list to ToolbarHelper and closes. Cancel just closes, so the caller's objects are never
 * edited here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Infragistics.Windows.DataPresenter;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;
using RalviDor.Localization;

namespace RalviDor
{
   /// <summary>
   /// Interaction logic for ToolBarSettings.xaml
   /// </summary>
   public partial class ToolBarSettings : Window
   {
      /// <summary>
      /// The list the caller passed in. It is only read, never changed.
      /// </summary>
      internal ObservableCollection<ToolBarImageList> toolbarSaveList { get; set; }
      /// <summary>
      /// A deferred LINQ query over toolbarSaveList, so it is evaluated again each time it is
      /// enumerated.
      /// </summary>
      internal IEnumerable<ToolBarImageList> toolbarFilterList { get; set; }
      /// <summary>
      /// Copies bound to the grid. Row toggles change these, and this collection is what gets
      /// saved.
      /// </summary>
      ObservableCollection<ToolBarImageList> toolbarList { get; set; }
      public ToolBarSettings(ObservableCollection<ToolBarImageList> thisList)
      {
         InitializeComponent();
         toolbarSaveList = thisList;
         // Runs after InitializeComponent, because the style lookup needs the grid and its
         // resources loaded from XAML.
         RefreshSourceItems();
      }

      void RefreshSourceItems()
      {
         toolbarFilterList = toolbarSaveList.Where(s => s.IsVisible);

         // A new collection on each refresh, so copies from an earlier call are not reused.
         toolbarList = new ObservableCollection<ToolBarImageList>();
         toolbarList.Clear();
         if (toolbarSaveList != null)
         {
            foreach (ToolBarImageList oneItem in toolbarFilterList)
            {
               // FindResource looks up the style key in the grid's resource scope. It throws if
               // the key is not found there.
               Style styleI = toolBarItemsVisibilityGrid.FindResource(oneItem.StyleNameImageEnabled) as Style;
               Style styleD = toolBarItemsVisibilityGrid.FindResource(oneItem.StyleNameImageDisabled) as Style;
               // Every field is copied into a new object, so toggling a row does not touch the
               // caller's items. LabelName is rebuilt from KeyName instead of being copied.
               toolbarList.Add(new ToolBarImageList { KeyName = oneItem.KeyName, IndexValue = oneItem.IndexValue, LabelName = GetLabelName(oneItem.KeyName),
                  StyleNameImageEnabled = oneItem.StyleNameImageEnabled, StyleNameImageDisabled = oneItem.StyleNameImageDisabled,
                  IsVisible = oneItem.IsVisible, IsEnabled = oneItem.IsEnabled, IsUserVisible = oneItem.IsUserVisible, ToolTip = oneItem.ToolTip,
                  StyleImageEnabled = styleI, StyleImageDisabled = styleD});
            }
            // The grid's rows come from this DataContext, so row order follows toolbarList.
            toolBarItemsVisibilityGrid.DataContext = toolbarList;
         }

      }

      /// <summary>
      /// Maps known toolbar keys to localized menu text. Any other key, or null, falls through and
      /// returns an empty string.
      /// </summary>
      string GetLabelName(string keyName)
      {
         string returnString = "";
         switch (keyName)
         {
            case "proto":
               returnString = Localization.ucWFToolbar.MenuItemElementProto;
               break;
            case "statistik":
               returnString = Localization.ucWFToolbar.MenuItemElementStatistik;
               break;
            case "laufzettel":
               returnString = Localization.ucWFToolbar.MenuItemElementLaufzettel;
               break;
            case "import":
               returnString = Localization.ucWFToolbar.MenuItemElementImport;
               break;
            case "sclipmail":
               returnString = Localization.ucWFToolbar.MenuItemElementSclipMail;
               break;
            case "dragonmulti":
               returnString = Localization.ucWFToolbar.MenuItemElementDragonMulti;
               break;
            case "autodragon":
               returnString = Localization.ucWFToolbar.MenuItemElementAutoDragon;
               break;
            case "autobgsr":
               returnString = Localization.ucWFToolbar.MenuItemElementAutoBGSR;
               break;
            case "dragonwolke":
               returnString = Localization.ucWFToolbar.MenuItemElementDragonWolke;
               break;
            case "help":
               returnString = Localization.ucWFToolbar.MenuItemElementHelp;
               break;
            case "ah":
               returnString = Localization.ucWFToolbar.MenuItemElementAH;
               break;
            case "valreriasupport":
               returnString = Localization.ucWFToolbar.MenuItemElementValreRiaSupport;
               break;
         }
         return returnString;
      }
      #region Button Events
      void ButtonAction_Click(object sender, RoutedEventArgs e)
      {
         // Casts the event source to Button and picks the action by its Name.
         Button b = ((Button)e.Source);
         switch (b.Name)
         {
            case "ButtonSave":
               foreach (ToolBarImageList oneItem in toolbarSaveList)
               {
                  Style styleI = toolBarItemsVisibilityGrid.FindResource(oneItem.StyleNameImageEnabled) as Style;
                  Style styleD = toolBarItemsVisibilityGrid.FindResource(oneItem.StyleNameImageDisabled) as Style;
                  // Matches by KeyName. Entries that were not IsVisible are missing from
                  // toolbarList, so they are appended. For example, 5 saved entries with 2 not
                  // visible grow the list from 3 to 5, and the hidden ones come last with their
                  // IndexValue kept.
                  var matches = from s in toolbarList where s.KeyName == oneItem.KeyName select s;
                  if (matches.ToList().Count == 0)
                  {
                     toolbarList.Add(new ToolBarImageList { KeyName = oneItem.KeyName, IndexValue = oneItem.IndexValue, LabelName = GetLabelName(oneItem.KeyName),
                        StyleNameImageEnabled = oneItem.StyleNameImageEnabled, StyleNameImageDisabled = oneItem.StyleNameImageDisabled,
                        IsVisible = oneItem.IsVisible, IsEnabled = oneItem.IsEnabled, IsUserVisible = oneItem.IsUserVisible, ToolTip = oneItem.ToolTip,
                        StyleImageEnabled = styleI, StyleImageDisabled = styleD});
                  }

               }
               // Saves under the current mode, selected by ValreRiaIni.IsPlayer.
               ToolbarHelper.SaveToolBarSettings(toolbarList, ValreRiaIni.IsPlayer);
               Close();
               break;
            case "ButtonCancel":
               // Closes without saving, so all toggles on the copies are discarded.
               Close();
               break;
         }
      }
      #endregion
      private void Check_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         // Walks up from the clicked element to the row presenter that contains it.
         DataRecordPresenter row = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(DataRecordPresenter), true) as DataRecordPresenter;
         // Acts only on data records, so clicks on other record types are ignored.
         if (row != null && row.Record.RecordType == RecordType.DataRecord)
         {
            // Uses the record index as a position in toolbarList, so grid records must stay in the
            // same order as the collection.
            toolbarList[row.Record.Index].IsUserVisible = !toolbarList[row.Record.Index].IsUserVisible;
            // Marks the click handled so it is not processed any further.
            e.Handled = true;
         }
      }
   }
}

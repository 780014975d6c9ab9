using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using static RalviDor.ToolbarHelper;
using LocalizationToolbar = RalviDor.Localization.ucWFToolbar;

namespace RalviDor
{
    /// <summary>
    /// The workflow toolbar: one button per element (proto, statistik, ...), shown and enabled as
    /// the host and the user's toolbar settings (%APPDATA%\ValreRia\WFToolBar) say. A click is
    /// reported as ElementClicked with the element's key; the host asks for it with GetLastKey.
    /// </summary>
    public partial class ucWFToolbar : UserControl
    {
        private const string StyleEnabled = "ToolbarImageEnabled";
        private const string StyleDisabled = "ToolbarImageDisabled";

        /// <summary>The elements in their order; the key names are the ones ToolBarSettings knows.</summary>
        private static readonly string[] ElementKeys = { "proto", "statistik", "laufzettel", "import", "sclipmail", "dragonmulti", "autodragon", "autobgsr", "dragonwolke", "help", "ah", "valreriasupport" };

        private ObservableCollection<ToolBarImageList> elements;
        private bool isPlayer;
        private string lastKey = "";
        /// <summary>
        /// Off while Loaded sets IsChecked from the ini, so that does not write the ini back or
        /// send Close/OpenToolbar.
        /// </summary>
        private bool savingEnabled = true;

        public event ProcessingToolbarKeyDel ProcessingKey;

        public ucWFToolbar()
        {
            InitializeComponent();
            isPlayer = OptionsHelper.IsPlayer;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded only the first time; later loads keep the elements the host has set up.
            if (elements == null)
            {
                LoadElements();
            }
            savingEnabled = false;
            btnCloseToolbar.IsChecked = ValreRiaIni.ToolbarHidden;
            savingEnabled = true;
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            OnProcessingKey(ProcessingWFToolbarKeys.GotFocus, "");
        }

        internal static string LabelOf(string keyName)
        {
            switch (keyName)
            {
                case "proto": return LocalizationToolbar.MenuItemElementProto;
                case "statistik": return LocalizationToolbar.MenuItemElementStatistik;
                case "laufzettel": return LocalizationToolbar.MenuItemElementLaufzettel;
                case "import": return LocalizationToolbar.MenuItemElementImport;
                case "sclipmail": return LocalizationToolbar.MenuItemElementSclipMail;
                case "dragonmulti": return LocalizationToolbar.MenuItemElementDragonMulti;
                case "autodragon": return LocalizationToolbar.MenuItemElementAutoDragon;
                case "autobgsr": return LocalizationToolbar.MenuItemElementAutoBGSR;
                case "dragonwolke": return LocalizationToolbar.MenuItemElementDragonWolke;
                case "help": return LocalizationToolbar.MenuItemElementHelp;
                case "ah": return LocalizationToolbar.MenuItemElementAH;
                case "valreriasupport": return LocalizationToolbar.MenuItemElementValreRiaSupport;
            }
            // An unknown key is its own label.
            return keyName;
        }

        /// <summary>
        /// All elements, then what the user saved for this mode (visible to the user, enabled).
        /// </summary>
        private void LoadElements()
        {
            // IndexValue follows the ElementKeys order, and ShowElements sorts by it.
            elements = new ObservableCollection<ToolBarImageList>(ElementKeys.Select((key, index) => new ToolBarImageList
            {
                IndexValue = index,
                KeyName = key,
                LabelName = LabelOf(key),
                ToolTip = LabelOf(key),
                IsVisible = true,
                IsUserVisible = true,
                IsEnabled = true,
                StyleNameImageEnabled = StyleEnabled,
                StyleNameImageDisabled = StyleDisabled
            }));

            string fileName = "";
            // isPlayer picks which saved settings are read.
            ObservableCollection<ToolBarSaveImageList> saved = ToolbarHelper.LoadToolBarSettings(isPlayer, ref fileName);
            // Only IsUserVisible is taken from the saved settings; unknown keys are ignored, and
            // without settings every element stays user-visible.
            if (saved != null)
            {
                foreach (ToolBarSaveImageList savedElement in saved)
                {
                    ToolBarImageList element = elements.FirstOrDefault(s => s.KeyName == savedElement.KeyName);
                    if (element != null)
                    {
                        element.IsUserVisible = savedElement.IsUserVisible;
                    }
                }
            }
            // Stored even when null.
            ToolBarSaveList.toolBarSaveImageList = saved;
            ShowElements();
        }

        private void ShowElements()
        {
            // All buttons are rebuilt on every call; their click handlers go with the old buttons.
            ToolbarItems.Children.Clear();
            foreach (ToolBarImageList element in elements.OrderBy(s => s.IndexValue))
            {
                var image = new Rectangle { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) };
                image.Style = (Style)FindResource(element.IsEnabled ? element.StyleNameImageEnabled : element.StyleNameImageDisabled);
                var content = new StackPanel { Orientation = Orientation.Horizontal };
                content.Children.Add(image);
                content.Children.Add(new TextBlock { Text = element.LabelName, VerticalAlignment = VerticalAlignment.Center });
                var button = new Button
                {
                    Content = content,
                    Tag = element.KeyName,
                    ToolTip = element.ToolTip,
                    Margin = new Thickness(2),
                    Padding = new Thickness(4, 1, 4, 1),
                    IsEnabled = element.IsEnabled,
                    Visibility = element.IsVisible && element.IsUserVisible ? Visibility.Visible : Visibility.Collapsed
                };
                button.Click += Element_Click;
                ToolbarItems.Children.Add(button);
            }
        }

        private void Element_Click(object sender, RoutedEventArgs e)
        {
            // Kept so the host can read it back with GetLastKey.
            lastKey = (string)((Button)sender).Tag;
            OnProcessingKey(ProcessingWFToolbarKeys.ElementClicked, lastKey);
        }

        private void SetElement(object keyName, Action<ToolBarImageList> change)
        {
            // A key that matches no element changes nothing and causes no redraw.
            ToolBarImageList element = elements.FirstOrDefault(s => s.KeyName == Convert.ToString(keyName));
            if (element != null)
            {
                change(element);
                ShowElements();
            }
        }

        public void SetSpecificFunctions(ToolbarFunctions keyOption, ref object optionValue)
        {
            // Lets calls that come before Loaded find the elements.
            if (elements == null)
            {
                LoadElements();
            }
            switch (keyOption)
            {
                case ToolbarFunctions.RefreshToolbar:
                case ToolbarFunctions.RefreshTreeButton:
                    // Reloading makes fresh elements, so Enable/Disable and Show/Hide set earlier
                    // by the host are reset to on.
                    LoadElements();
                    break;
                case ToolbarFunctions.EnableElement:
                    SetElement(optionValue, s => s.IsEnabled = true);
                    break;
                case ToolbarFunctions.DisableElement:
                    SetElement(optionValue, s => s.IsEnabled = false);
                    break;
                case ToolbarFunctions.ShowElement:
                    SetElement(optionValue, s => s.IsVisible = true);
                    break;
                case ToolbarFunctions.HideElement:
                    SetElement(optionValue, s => s.IsVisible = false);
                    break;
                case ToolbarFunctions.GetLastKey:
                    // Answered through the ref parameter.
                    optionValue = lastKey;
                    break;
                case ToolbarFunctions.isParameterPlayer:
                    // The player and the recorder keep their own toolbar settings.
                    isPlayer = Convert.ToBoolean(optionValue);
                    LoadElements();
                    break;
                case ToolbarFunctions.RepaintView:
                    ShowElements();
                    break;
            }
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            var settings = new ToolBarSettings(elements);
            settings.Owner = Window.GetWindow(this);
            settings.ShowDialog();
            // Reloaded after the dialog, which also resets the host's enabled and visible states.
            LoadElements();
        }

        private void btnCloseToolbar_Changed(object sender, RoutedEventArgs e)
        {
            if (!savingEnabled)
            {
                return;
            }
            // A null IsChecked counts as shown.
            ValreRiaIni.ToolbarHidden = btnCloseToolbar.IsChecked == true;
            OnProcessingKey(ValreRiaIni.ToolbarHidden ? ProcessingWFToolbarKeys.CloseToolbar : ProcessingWFToolbarKeys.OpenToolbar, "");
        }

        protected object OnProcessingKey(ProcessingWFToolbarKeys processKey, object keyValue)
        {
            ProcessingToolbarKeyDel handler = ProcessingKey;
            return handler != null ? handler(processKey, keyValue) : null;
        }
    }
}

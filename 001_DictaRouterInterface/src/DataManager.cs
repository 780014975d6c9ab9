/*
 * Holds selection and display state for a data-bound view: keyword, placeholder and
 * associated-placeholder lists, the item chosen in each, a user-entered value and a date, plus
 * visibility, enabled, read-only and font-weight flags. It implements INotifyPropertyChanged so
 * bound controls can follow changes, but only some setters raise the event. The lists, selections,
 * value, date, sync flag and QR-column properties go through OnPropertyChanged, while the later
 * flag properties just store their value. Visibility, enabled and weight flags are kept as plain
 * strings such as "Visible", "Collapsed", "true" and "Normal" rather than typed values.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.ComponentModel;

namespace DictaRouterInterface
{
    internal class DataManager : INotifyPropertyChanged
    { 
        /// <summary>
        /// The list fields start as null until a caller assigns them, so a bound view sees no items
        /// until then.
        /// </summary>
        private List<string> _keywords, _placeholders,_associatedPlaceholders;
        private string _userProvidedValue, _selectedPlaceholder, _selectedKeyword, _selectedAssociatedPlaceholder, _selectedDate;
        /// <summary>
        /// Initial display state: the QR column, associated parameter and date picker start
        /// "Collapsed", the add-row button is hidden, and the other controls start visible and
        /// enabled with normal weight.
        /// </summary>
        private string _isQRColumnVisible= "Collapsed", _isAssociatedUserParamVisible = "Collapsed", _isUserParamTxtVisible = "Visible", _isComboboxKeywordsVisible = "Visible", _isComboboxPlaceholdersVisible = "Visible", _isDatePickerVisible = "Collapsed", _isButtonDeleteRowVisible = "Visible",_isButtonAddRowVisible = "Collapsed", _isButtonAddRowEnabled="true", _isPlaceholderEnabled="true",_iskeywordEnabled="true",_isAssociatedUserParamBold="Normal";
        /// <summary>
        /// The two read-only flags start true; _isComboboxItemsSync and _isRuleActive start at the
        /// bool default of false.
        /// </summary>
        private bool _isAssociatedUserParamReadOnly = true, _isComboboxAssociateUserParamReadonly = true, _isComboboxItemsSync, _isRuleActive;
        /// <summary>
        /// Starts at the double default of 0 until Qrcolumnwidth is set.
        /// </summary>
        private double _qrcolumnwidth;
      
        /// <summary>
        /// Stays null until a subscriber, usually a binding, attaches a handler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // Raise the PropertyChanged event
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call makes raising a no-op when nothing is subscribed. Callers
            // pass nameof explicitly, so CallerMemberName only fills the name when the argument is
            // omitted.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public List<string> Keywords
        {
            get { return _keywords; }
            set
            {
                // List comparison is by reference: changing the current list in place and
                // assigning the same instance back raises no event, so bound controls keep showing
                // the old items.
                if (_keywords != value)
                {
                    _keywords = value;
                    OnPropertyChanged(nameof(Keywords));
                }
            }
        }
        public string SelectedKeyword
        {
            get { return _selectedKeyword; }
            set
            {
                // String != compares contents, so assigning an equal string, or null over null, is
                // ignored and raises no event.
                if (_selectedKeyword != value)
                {
                    _selectedKeyword = value;
                    OnPropertyChanged(nameof(SelectedKeyword));
                }
            }
        }

        public List<string> Placeholders
        {
            get { return _placeholders; }

            // Unlike the other list properties this setter has no equality check. Reassigning the
            // same instance after editing its contents still raises PropertyChanged, which makes
            // bound controls re-read it.
            set
            {
                _placeholders = value;
                OnPropertyChanged(nameof(Placeholders));
            }
        }

        public string SelectedPlaceholder
        {
            get { return _selectedPlaceholder; }
            set
            {
                if (_selectedPlaceholder != value)
                {
                    _selectedPlaceholder = value;
                    OnPropertyChanged(nameof(SelectedPlaceholder));
                }
            }
        }

        public string UserProvidedValue
        {
            get { return _userProvidedValue; }
            set
            {
                if (_userProvidedValue != value)
                {
                    _userProvidedValue = value;
                    OnPropertyChanged(nameof(UserProvidedValue));                  
                }
            }
        }

        /// <summary>
        /// Same reference check as Keywords: only a different list instance notifies.
        /// </summary>
        public List<string> AssociatedPlaceholders
        {
            get { return _associatedPlaceholders; }
            set
            {
                if (_associatedPlaceholders != value)
                {
                    _associatedPlaceholders = value;
                    OnPropertyChanged(nameof(AssociatedPlaceholders));
                }
            }
        }

        public string SelectedAssociatedPlaceholder
        {
            get { return _selectedAssociatedPlaceholder; }
            set
            {
                if (_selectedAssociatedPlaceholder != value)
                {
                    _selectedAssociatedPlaceholder = value;
                    OnPropertyChanged(nameof(SelectedAssociatedPlaceholder));                    
                }
            }
        }

        /// <summary>
        /// The date is kept as text, so its format is whatever the caller or binding supplies;
        /// equal strings raise nothing.
        /// </summary>
        public string SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                if (_selectedDate != value)
                {
                    _selectedDate = value;
                    OnPropertyChanged(nameof(SelectedDate));
                }
            }
        }

        /// <summary>
        /// Nothing in this class reads this flag; it only stores the value and notifies when it
        /// changes.
        /// </summary>
        public bool IsComboboxItemsSync
        {
            get { return _isComboboxItemsSync; }
            set
            {
                if (_isComboboxItemsSync != value)
                {
                    _isComboboxItemsSync = value;
                    OnPropertyChanged(nameof(IsComboboxItemsSync));
                }
            }
        }
        public string IsAssociatedUserParamVisible
        {
            get { return _isAssociatedUserParamVisible; }
            set
            {
                if (_isAssociatedUserParamVisible != value)
                {
                    _isAssociatedUserParamVisible = value;
                    OnPropertyChanged(nameof(IsAssociatedUserParamVisible));
                }
            }
        }
        public string IsQRColumnVisible
        {
            get { return _isQRColumnVisible; }
            set
            {
                if (_isQRColumnVisible != value)
                {
                    _isQRColumnVisible = value;
                    OnPropertyChanged(nameof(IsQRColumnVisible));
                }
            }
        }

        /// <summary>
        /// Exact double comparison: assigning 0 while the width is already 0 raises nothing, and
        /// any other value, even one very close to the current width, raises PropertyChanged.
        /// </summary>
        public double Qrcolumnwidth
        {
            get { return _qrcolumnwidth; }
            set
            {
                if (_qrcolumnwidth != value)
                {
                    _qrcolumnwidth = value;
                    OnPropertyChanged(nameof(Qrcolumnwidth));
                }
            }
        }

        /// <summary>
        /// From here on the setters store the value without raising PropertyChanged, so a bound
        /// view picks up a new value only when it reads the property again. This property holds a
        /// font-weight name, "Normal" by default.
        /// </summary>
        public string IsAssociatedUserParamBold
        {
            get { return _isAssociatedUserParamBold; }
            set
            {
                _isAssociatedUserParamBold = value;               
            }
        }

        public string IsUserParamTxtVisible
        {
            get { return _isUserParamTxtVisible; }
            set
            {
                _isUserParamTxtVisible = value;
                
            }
        }

        public string IsComboboxKeywordsVisible
        {
            get { return _isComboboxKeywordsVisible; }
            set
            {
                _isComboboxKeywordsVisible = value;   
            }
        }

        public string IsComboboxPlaceholdersVisible
        {
            get { return _isComboboxPlaceholdersVisible; }
            set
            {
                _isComboboxPlaceholdersVisible = value;
            }
        }

        /// <summary>
        /// Starts "Collapsed", so the date picker is hidden until a caller sets this to another
        /// visibility name.
        /// </summary>
        public string IsDatePickerVisible
        {
            get { return _isDatePickerVisible; }
            set
            {
                _isDatePickerVisible = value;
            }
        }

        public string IsButtonDeleteRowVisible
        {
            get { return _isButtonDeleteRowVisible; }
            set
            {
                _isButtonDeleteRowVisible = value;
            }
        }

        /// <summary>
        /// The add-row button starts "Collapsed" while the delete-row button above starts
        /// "Visible".
        /// </summary>
        public string IsButtonAddRowVisible
        {
            get { return _isButtonAddRowVisible; }
            set
            {
                _isButtonAddRowVisible = value;
            }
        }

        /// <summary>
        /// Starts true from its field initializer; setting it raises no notification.
        /// </summary>
        public bool IsAssociatedUserParamReadOnly
        {
            get { return _isAssociatedUserParamReadOnly; }
            set
            {                
                _isAssociatedUserParamReadOnly = value;               
            }
        }

        public bool IsComboboxAssociateUserParamReadonly
        {
            get { return _isComboboxAssociateUserParamReadonly; }
            set
            {
                _isComboboxAssociateUserParamReadonly = value;              
            }
        }

        /// <summary>
        /// Starts false and is only stored here; no other member of this class reads it.
        /// </summary>
        public bool IsRuleActive
        {
            get { return _isRuleActive; }
            set
            {
                _isRuleActive = value;                
            }
        }

        /// <summary>
        /// Enabled state is held as the text "true" rather than a bool, so callers must assign
        /// strings such as "false".
        /// </summary>
        public string IsButtonAddRowEnabled
        {
            get { return _isButtonAddRowEnabled; }
            set
            {
                _isButtonAddRowEnabled = value;                
            }
        }

        public string IsPlaceholderEnabled
        {
            get { return _isPlaceholderEnabled; }
            set
            {
                _isPlaceholderEnabled = value;
            }
        }

        /// <summary>
        /// Same string-based enabled flag as IsPlaceholderEnabled, starting at "true", with no
        /// change notification.
        /// </summary>
        public string IskeywordEnabled
        {
            get {return _iskeywordEnabled;}
            set{
                _iskeywordEnabled = value;
               }
        }

    }
}


/*
 * Hosts a WPF grid user control that lists dictations from a single folder. The constructor picks
 * the folder grid view, switches the thread's short date pattern to two-digit years, builds the
 * XAML and publishes the control through the static Instance property. An auto-write chat callback
 * hands its work to the UI dispatcher and, when the reported path belongs to the typist path, asks
 * the grid to refresh once. The finalizer detaches that callback, cancels the chat task and copies
 * the grid preferences into the user preferences.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Reporting;




using Microsoft.Win32;

using ValreRia;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.XPath;


namespace RalviDor
{
    public partial class ucWFGrid : UserControl, INotifyPropertyChanged
    {
        #region private Member

        /// <summary>
        /// Singleton
        /// </summary>
        public static UserControl Instance { get; private set; }


        private FolderInfo thisFolder;

        private bool isGridInEditMode = false;

        private bool isGridRefreshing = false;

        private bool isDragInternal = false;

        private bool isLocalFolder;

        private bool isComboBoxOpened = false;

        private double gridFontSize = 11.00;
        private double gridImageSize = 18.00;
        private string gridAlternateBackground = "#ffffff";
        private double gridCellHeight = 22.00;
        private double gridRowHeight = -1;
        private FontFamily gridFontFamily = new FontFamily("Segoe UI");
        String _debugName = "";
        private GridViewHelper.GridViewType thisGridView;
        private XmlDataProvider _provider = new XmlDataProvider();
        private object lastActiveRecord = new object();
        private String subFolder;
        private String lastNetBasePath;
        private String lastNetTypistPath;
        private Int32 recordInView = 0;
        private UserGridPreferences UGP;
        private WFGridPreferences GP;
        private CentralParamter CP;
        private List<DropFilesToDeleteList> thisDragList = new List<DropFilesToDeleteList>();
        private List<string> thisGlobalSelection = new List<string>();
        private List<Infragistics.Windows.DataPresenter.GroupByRecord> gbrList = new List<Infragistics.Windows.DataPresenter.GroupByRecord>();

        private Infragistics.Windows.DataPresenter.Cell thisCellinEditMode;

        internal ObservableCollection<DictationList> dictationList { get; set; }
        public ObservableCollection<PriorityValue> PriorityList { get; set; }

        private bool resumeFolderCheck = false;

        private Infragistics.Windows.DataPresenter.XamDataPresenter thisDetailPresenter;

        private bool ControlIsLoaded = false;

        private Point _startPoint;
        private string _columnNameClicked;
        private bool _leftButtonPressed;
        private int? _parentWindowHandle;
        private bool _isDragging;
        private bool isDropEffectsNone;
        private Point _attachmentStartPoint;
        private bool buttonAttachmentDrag;
        private bool dontSaveExpandGroup;

        #endregion

        #region Public Property

        public string debugName
        {
            get { return "ucWFGrid"; }
            set { _debugName = value; }
        }

        public XmlDataProvider provider
        {
            get { return _provider; }
            set { _provider = value; }
        }

        #endregion


        /// <summary>
        /// Konstruktor
        /// </summary>
        public ucWFGrid()
        {
            try
            {
                // Grid for Dictations from spec. Folder 
                thisGridView = GridViewHelper.GridViewType.GridViewDictationFolder;

                DebugFile.SetDebugText(debugName, 16, "ucWFGrid Konstruktor", "Step 1", false);
                // CurrentCulture is read-only, so a clone is edited and then assigned back; the
                // change affects all later formatting on this thread that uses the current
                // culture, not just this grid.
                var customCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
                var thisDateFormat  = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                // For example, "dd.MM.yyyy" becomes "dd.MM.yy"; patterns without "yyyy" leave the
                // culture as it is.
                if (thisDateFormat.IndexOf("yyyy") > -1)
                {
                    customCulture.DateTimeFormat.ShortDatePattern = thisDateFormat.Replace("yyyy", "yy");
                    Thread.CurrentThread.CurrentCulture = customCulture;
                }
                InitializeComponent();
                // Instance is set only after InitializeComponent succeeds, so a failed build
                // leaves the earlier value in place.
                Instance = this;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.ToString(), "WFGrid");
                // When there is no inner exception, the null-conditional call yields null and the
                // message ends after the prefix.
                MessageBox.Show("Error (Inner): " + ex.InnerException?.ToString(), "WFGrid");
            }
        }

        #region AutoWriteChat

        /// <summary>
        /// AutoWriteChat - Event
        /// </summary>
        /// <param name="processKey"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        private object AutoWriteChatMessage_ProcessingKey(AutoWriteChatMessage.ProcessingAutoWriteChatMessage processKey, object keyValue)
        {
            // The dispatcher work runs later and never assigns this variable, so the method
            // returns null to the caller.
            object thisReturn = null;
            // BeginInvoke queues the check on the UI thread, because the grid refresh touches UI
            // elements; the caller does not wait for it.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // The cast throws inside the queued work if keyValue is not a
                // ChatMessagingUserInfo.
                ChatMessagingUserInfo thisMsgInfo = (ChatMessagingUserInfo)keyValue;
                // The test is case-insensitive and checks whether LastPath occurs inside
                // NetTypistPath: "C:\Work\Typist" contains "c:\work", so a message for that path
                // triggers a refresh.
                if (ValreRiaIni.NetTypistPath.ToLower().IndexOf(thisMsgInfo.LastPath.ToLower()) > -1)
                {
                    // Refresh AutowWriteChat-Icon
                    SetSpecificOption(SetGridViewOptions.RefreshGridViewOnce, thisReturn);
                }
            }));
            return thisReturn;
        }

        #endregion

        /// <summary>
        /// Prüfung auf deutsche Sprache
        /// </summary>
        /// <returns></returns>
        private bool IsGermanLanguage()
        {
            return ValreRiaIni.Language == 0;
        }

        /// <summary>
        /// Destruktor
        /// </summary>
        ~ucWFGrid()
        {
            if (ValreRiaIni.NewAutoWriteChat)
            {
                // A new delegate instance can remove the handler because delegates compare equal
                // when their target and method match. The handler is removed and the task
                // cancelled only when NewAutoWriteChat is set.
                AutoWriteChatMessage.ProcessingKey -= new AutoWriteChatMessage.ProcessingAutoWriteChatMessageControlKeyDel(AutoWriteChatMessage_ProcessingKey);
                AutoWriteChatMessage.CancelTask();
            }
            // Stores this grid's preferences in the user preferences object as the control is
            // finalized.
            UGP.GP = GP;
        }
    }
}

using System.Collections.Generic;

namespace RalviDor
{
    /// <summary>
    /// Keys and data the statistics view (ucWFStatistic) hands to its COM bridge.
    /// </summary>
    public class StatisticHelper
    {
        public enum ProcessingWFStatisticKeys
        {
            ColumnClick = 0,
            SetChartHeightForPrint = 1,
            DropFiles = 2,
            FolderCheckEnabled = 3,
            FolderCheckDisabled = 4,
            ImportSclipDragDrop = 5,
            PlayerDnDAbo = 6,
            ToDocumentFolder = 7
        }

        /// <summary>
        /// Files dropped on a user's bar and that user's folder.
        /// </summary>
        public class DropFilesList
        {
            public IEnumerable<string> FileList { get; set; }
            public string FolderPath { get; set; }

            public DropFilesList()
            {
                FileList = new List<string>();
                FolderPath = "";
            }
        }
    }
}

/*
 * Shows a report in a preview window. The constructor loads the XAML and then hands the report to
 * the progress control. When a default print queue exists, it applies landscape, scaled pagination
 * and margins, reveals the preview border and generates the preview.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Printing;

namespace RalviDor
{
    public partial class StatisticPrintPreview : System.Windows.Window
    {
        public StatisticPrintPreview(Infragistics.Windows.Reporting.Report reportObj)
        {
            InitializeComponent();
            
            InitializePrintPreview(reportObj);
        }

        private void InitializePrintPreview(Infragistics.Windows.Reporting.Report reportObj)
        {
            progressInfo.Report = reportObj;
            
            PrintQueue queue = System.Printing.LocalPrintServer.GetDefaultPrintQueue();
            
            // Without a default queue, the page settings are not applied and no preview is
            // generated, so the preview border keeps its XAML visibility.
            if (queue != null) // Double Check für: ID 1680                       
            {                
                reportObj.ReportSettings.PrintQueue = queue;

                reportObj.ReportSettings.PageOrientation = Infragistics.Windows.Reporting.PageOrientation.Landscape;
                reportObj.ReportSettings.HorizontalPaginationMode = Infragistics.Windows.Reporting.HorizontalPaginationMode.Scale;
                // WPF units are 1/96 inch, so 100 on each side is about 1.04 inches.
                reportObj.ReportSettings.Margin = new System.Windows.Thickness(100, 100, 100, 100);

                this.BorderReportPreview.Visibility = Visibility.Visible;
                this.XamReportPreview1.GeneratePreview(reportObj, false, true);
            }
        }
    }
}

// Stand-in for the Infragistics WPF Reporting library (not served by any registry here): a report of
// visuals laid out on printer pages, its preview and a progress bar for its page generation.
using System;
using System.Collections.ObjectModel;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Infragistics.Windows.Reporting
{
    public enum PageOrientation { Portrait, Landscape }

    /// <summary>How content wider than a page is handled: split over several pages, or shrunk to the page width.</summary>
    public enum HorizontalPaginationMode { Mosaic, Scale }

    public class ReportSettings
    {
        public PrintQueue PrintQueue { get; set; }
        public PageOrientation PageOrientation { get; set; }
        public HorizontalPaginationMode HorizontalPaginationMode { get; set; }
        public Thickness Margin { get; set; } = new Thickness(48);
    }

    public abstract class ReportSection
    {
        internal abstract Visual Visual { get; }
    }

    /// <summary>A section that prints a visual of the screen as it is laid out.</summary>
    public class EmbeddedVisualReportSection : ReportSection
    {
        private readonly Visual visual;

        public EmbeddedVisualReportSection(Visual visual) { this.visual = visual; }

        internal override Visual Visual => visual;
    }

    public class Report
    {
        public ObservableCollection<ReportSection> Sections { get; } = new ObservableCollection<ReportSection>();
        public ReportSettings ReportSettings { get; } = new ReportSettings();

        /// <summary>Pages made so far and in all, while GenerateDocument runs.</summary>
        public event EventHandler<ReportProgressEventArgs> Progress;

        /// <summary>Lays the sections out on pages of the print queue's page size (A4 without one).</summary>
        public FixedDocument GenerateDocument(bool firstPageOnly)
        {
            Size page = new Size(793.7, 1122.5);
            PrintCapabilities capabilities = ReportSettings.PrintQueue?.GetPrintCapabilities();
            if (capabilities?.OrientedPageMediaWidth > 0 && capabilities.OrientedPageMediaHeight > 0)
                page = new Size(capabilities.OrientedPageMediaWidth.Value, capabilities.OrientedPageMediaHeight.Value);
            if ((ReportSettings.PageOrientation == PageOrientation.Landscape) != (page.Width > page.Height))
                page = new Size(page.Height, page.Width);

            Thickness margin = ReportSettings.Margin;
            double areaWidth = Math.Max(1, page.Width - margin.Left - margin.Right);
            double areaHeight = Math.Max(1, page.Height - margin.Top - margin.Bottom);
            var document = new FixedDocument();
            document.DocumentPaginator.PageSize = page;

            int total = 0, done = 0;
            foreach (ReportSection section in Sections)
            {
                Rect bounds = section.Visual is UIElement element ? new Rect(element.RenderSize) : VisualTreeHelper.GetDescendantBounds(section.Visual);
                if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0) continue;

                // Scale shrinks the content to the page width; Mosaic keeps its size and adds pages to the right.
                double scale = ReportSettings.HorizontalPaginationMode == HorizontalPaginationMode.Scale ? Math.Min(1, areaWidth / bounds.Width) : 1;
                double tileWidth = areaWidth / scale, tileHeight = areaHeight / scale;
                int columns = (int)Math.Ceiling(bounds.Width / tileWidth), rows = (int)Math.Ceiling(bounds.Height / tileHeight);
                total += columns * rows;
                for (int row = 0; row < rows; row++)
                    for (int column = 0; column < columns; column++)
                    {
                        var brush = new VisualBrush(section.Visual)
                        {
                            ViewboxUnits = BrushMappingMode.Absolute,
                            Viewbox = new Rect(bounds.X + column * tileWidth, bounds.Y + row * tileHeight, tileWidth, tileHeight),
                            Stretch = Stretch.Fill
                        };
                        var fixedPage = new FixedPage { Width = page.Width, Height = page.Height };
                        var area = new Rectangle { Width = areaWidth, Height = areaHeight, Fill = brush };
                        FixedPage.SetLeft(area, margin.Left);
                        FixedPage.SetTop(area, margin.Top);
                        fixedPage.Children.Add(area);
                        var content = new PageContent();
                        ((System.Windows.Markup.IAddChild)content).AddChild(fixedPage);
                        document.Pages.Add(content);
                        Progress?.Invoke(this, new ReportProgressEventArgs(++done, total));
                        if (firstPageOnly) return document;
                    }
            }
            return document;
        }
    }

    public class ReportProgressEventArgs : EventArgs
    {
        public ReportProgressEventArgs(int pagesDone, int pagesTotal)
        {
            PagesDone = pagesDone;
            PagesTotal = pagesTotal;
        }

        public int PagesDone { get; }
        public int PagesTotal { get; }
    }

    /// <summary>Shows a report's pages.</summary>
    public class XamReportPreview : DocumentViewer
    {
        public Report Report { get; private set; }

        /// <summary>Makes the report's pages and shows them (only the first with firstPageOnly);
        /// with fitToWidth the page width fills the viewer.</summary>
        public void GeneratePreview(Report report, bool firstPageOnly, bool fitToWidth)
        {
            Report = report;
            Document = report?.GenerateDocument(firstPageOnly);
            if (fitToWidth && Document != null) FitToWidth();
        }
    }

    /// <summary>A progress bar that follows the page generation of its report.</summary>
    public class ReportProgressControl : ProgressBar
    {
        public static readonly DependencyProperty ReportProperty = DependencyProperty.Register(
            nameof(Report), typeof(Report), typeof(ReportProgressControl), new PropertyMetadata(null, OnReportChanged));

        public ReportProgressControl()
        {
            Height = 16;
            MinWidth = 200;
            Visibility = Visibility.Collapsed;
        }

        public Report Report
        {
            get => (Report)GetValue(ReportProperty);
            set => SetValue(ReportProperty, value);
        }

        private static void OnReportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ReportProgressControl)d;
            if (e.OldValue is Report oldReport) oldReport.Progress -= control.OnProgress;
            if (e.NewValue is Report newReport) newReport.Progress += control.OnProgress;
        }

        private void OnProgress(object sender, ReportProgressEventArgs e)
        {
            Maximum = e.PagesTotal;
            Value = e.PagesDone;
            Visibility = e.PagesDone < e.PagesTotal ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

// Stand-in for Smith.WPF.HtmlEditor (not served by any registry here): the description of an image
// that HtmlEditingExtension.InsertImage puts into the editor's document.
using System.Windows.Media.Imaging;

namespace Smith.WPF.HtmlEditor
{
    public enum ImageAlignment
    {
        Default,
        Left,
        Right
    }

    public class ImageObject
    {
        public string ImageUrl { get; set; }
        public BitmapImage Image { get; set; }
        public int OriginalWidth { get; set; }
        public int OriginalHeight { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public ImageAlignment Alignment { get; set; }
        public int HorizontalSpace { get; set; }
        public int VerticalSpace { get; set; }
        public int BorderSize { get; set; }
        public string TitleText { get; set; }
        public string AltText { get; set; }
    }
}

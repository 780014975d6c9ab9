// Stand-in for Smith.WPF.HtmlEditor (not served by any registry here): inserts an image at the caret
// of the editor that shows the document (at its end when no editor shows it).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Smith.WPF.HtmlEditor
{
    public static class HtmlEditingExtension
    {
        public static void InsertImage(FlowDocument document, ImageObject image)
        {
            if (document == null || image == null) return;

            var picture = new Image
            {
                Source = image.Image,
                Stretch = Stretch.Fill,
                Tag = image,
                ToolTip = string.IsNullOrEmpty(image.TitleText) ? null : image.TitleText,
                Margin = new Thickness(image.HorizontalSpace, image.VerticalSpace, image.HorizontalSpace, image.VerticalSpace)
            };
            if (image.Width > 0) picture.Width = image.Width;
            if (image.Height > 0) picture.Height = image.Height;
            if (image.Alignment == ImageAlignment.Left) picture.HorizontalAlignment = HorizontalAlignment.Left;
            else if (image.Alignment == ImageAlignment.Right) picture.HorizontalAlignment = HorizontalAlignment.Right;

            UIElement content = picture;
            if (image.BorderSize > 0)
                content = new Border { BorderBrush = Brushes.Black, BorderThickness = new Thickness(image.BorderSize), Child = picture };

            var editor = document.Parent as RichTextBox;
            TextPointer position = editor != null ? editor.CaretPosition.GetInsertionPosition(LogicalDirection.Forward) : null;
            if (position == null || position.Paragraph == null)
            {
                var paragraph = document.Blocks.LastBlock as Paragraph;
                if (paragraph == null)
                {
                    paragraph = new Paragraph();
                    document.Blocks.Add(paragraph);
                }
                paragraph.Inlines.Add(new InlineUIContainer(content));
                return;
            }
            var container = new InlineUIContainer(content, position);
            if (editor != null) editor.CaretPosition = container.ElementEnd;
        }
    }
}

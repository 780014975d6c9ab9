// Stand-in for Smith.WPF.HtmlEditor (not served by any registry here): an HTML mail editor on a
// RichTextBox. ContentHtml converts between the document and a plain HTML subset (paragraphs, line
// breaks, bold/italic/underline, links, lists, images); the context menu and dropped files raise the
// editor's events for the host to answer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Smith.WPF.HtmlEditor
{
    public class HtmlEditor : RichTextBox
    {
        /// <summary>The user asked to insert an image from a file.</summary>
        public event Action ImageInserted;
        /// <summary>The user asked to insert an image from a web address.</summary>
        public event Action ExternalImageInserted;
        /// <summary>The user asked to add an attachment.</summary>
        public event Action AttachmentInserted;
        /// <summary>A file was dropped on the editor.</summary>
        public event Action<Uri> ObjectDropped;

        public HtmlEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            IsDocumentEnabled = true;
            AllowDrop = true;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            var menu = new ContextMenu();
            menu.Items.Add(new MenuItem { Command = ApplicationCommands.Cut });
            menu.Items.Add(new MenuItem { Command = ApplicationCommands.Copy });
            menu.Items.Add(new MenuItem { Command = ApplicationCommands.Paste });
            menu.Items.Add(new Separator());
            menu.Items.Add(MenuEntry("Bild einfügen", () => ImageInserted?.Invoke()));
            menu.Items.Add(MenuEntry("Bild aus dem Web einfügen", () => ExternalImageInserted?.Invoke()));
            menu.Items.Add(MenuEntry("Anhang einfügen", () => AttachmentInserted?.Invoke()));
            ContextMenu = menu;

            AddHandler(DragOverEvent, new DragEventHandler(OnFileDragOver), true);
            AddHandler(DropEvent, new DragEventHandler(OnFileDrop), true);
        }

        private static MenuItem MenuEntry(string header, Action action)
        {
            var item = new MenuItem { Header = header };
            item.Click += (s, e) => action();
            return item;
        }

        private void OnFileDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        private void OnFileDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            e.Handled = true;
            if (e.Data.GetData(DataFormats.FileDrop) is string[] files)
                foreach (string file in files)
                    ObjectDropped?.Invoke(new Uri(file, UriKind.RelativeOrAbsolute));
        }

        /// <summary>The document as plain text.</summary>
        public string ContentText
        {
            get { return new TextRange(Document.ContentStart, Document.ContentEnd).Text; }
        }

        /// <summary>The document as HTML; setting it replaces the document.</summary>
        public string ContentHtml
        {
            get { return ToHtml(Document); }
            set { Document = FromHtml(value); }
        }

        #region document -> HTML
        private static string ToHtml(FlowDocument document)
        {
            var html = new StringBuilder();
            foreach (Block block in document.Blocks)
                WriteBlock(block, html);
            return html.ToString();
        }

        private static void WriteBlock(Block block, StringBuilder html)
        {
            if (block is Paragraph paragraph)
            {
                html.Append("<p>");
                foreach (Inline inline in paragraph.Inlines) WriteInline(inline, html);
                html.Append("</p>");
            }
            else if (block is List list)
            {
                bool ordered = list.MarkerStyle == TextMarkerStyle.Decimal;
                html.Append(ordered ? "<ol>" : "<ul>");
                foreach (ListItem item in list.ListItems)
                {
                    html.Append("<li>");
                    foreach (Block inner in item.Blocks)
                    {
                        if (inner is Paragraph p) foreach (Inline inline in p.Inlines) WriteInline(inline, html);
                        else WriteBlock(inner, html);
                    }
                    html.Append("</li>");
                }
                html.Append(ordered ? "</ol>" : "</ul>");
            }
            else if (block is Section section)
            {
                html.Append("<div>");
                foreach (Block inner in section.Blocks) WriteBlock(inner, html);
                html.Append("</div>");
            }
            else if (block is BlockUIContainer ui)
            {
                WriteElement(ui.Child, html);
            }
        }

        private static void WriteInline(Inline inline, StringBuilder html)
        {
            var closing = new Stack<string>();
            if (inline.FontWeight == FontWeights.Bold && !(inline.Parent is TextElement p && p.FontWeight == FontWeights.Bold)) { html.Append("<b>"); closing.Push("</b>"); }
            if (inline.FontStyle == FontStyles.Italic && !(inline.Parent is TextElement q && q.FontStyle == FontStyles.Italic)) { html.Append("<i>"); closing.Push("</i>"); }
            if (inline is Underline) { html.Append("<u>"); closing.Push("</u>"); }
            if (inline is Hyperlink link && link.NavigateUri != null)
            {
                html.Append("<a href=\"").Append(WebUtility.HtmlEncode(link.NavigateUri.OriginalString)).Append("\">");
                closing.Push("</a>");
            }

            if (inline is Run run)
                html.Append(WebUtility.HtmlEncode(run.Text));
            else if (inline is LineBreak)
                html.Append("<br/>");
            else if (inline is Span span)
                foreach (Inline child in span.Inlines) WriteInline(child, html);
            else if (inline is InlineUIContainer container)
                WriteElement(container.Child, html);

            while (closing.Count > 0) html.Append(closing.Pop());
        }

        private static void WriteElement(UIElement element, StringBuilder html)
        {
            if (element is Border border) element = border.Child;
            if (!(element is Image image)) return;
            var info = image.Tag as ImageObject;
            string source = info?.ImageUrl ?? (image.Source as BitmapImage)?.UriSource?.ToString();
            if (source == null) return;
            html.Append("<img src=\"").Append(WebUtility.HtmlEncode(source)).Append('"');
            if (!double.IsNaN(image.Width)) html.Append(" width=\"").Append(((int)image.Width).ToString(CultureInfo.InvariantCulture)).Append('"');
            if (!double.IsNaN(image.Height)) html.Append(" height=\"").Append(((int)image.Height).ToString(CultureInfo.InvariantCulture)).Append('"');
            if (info != null)
            {
                if (info.HorizontalSpace > 0) html.Append(" hspace=\"").Append(info.HorizontalSpace).Append('"');
                if (info.VerticalSpace > 0) html.Append(" vspace=\"").Append(info.VerticalSpace).Append('"');
                if (info.BorderSize > 0) html.Append(" border=\"").Append(info.BorderSize).Append('"');
                if (info.Alignment != ImageAlignment.Default) html.Append(" align=\"").Append(info.Alignment.ToString().ToLowerInvariant()).Append('"');
                if (!string.IsNullOrEmpty(info.AltText)) html.Append(" alt=\"").Append(WebUtility.HtmlEncode(info.AltText)).Append('"');
                if (!string.IsNullOrEmpty(info.TitleText)) html.Append(" title=\"").Append(WebUtility.HtmlEncode(info.TitleText)).Append('"');
            }
            html.Append(" />");
        }
        #endregion

        #region HTML -> document
        private static readonly Regex Token = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*)>|[^<]+|<", RegexOptions.Singleline);
        private static readonly Regex Attribute = new Regex(@"([a-zA-Z_:-]+)\s*=\s*(""([^""]*)""|'([^']*)'|([^\s>]+))");

        private static FlowDocument FromHtml(string html)
        {
            var document = new FlowDocument();
            if (string.IsNullOrEmpty(html)) return document;

            Paragraph paragraph = null;
            List list = null;
            int bold = 0, italic = 0, underline = 0, skip = 0;
            Hyperlink link = null;

            Paragraph Current()
            {
                if (paragraph == null)
                {
                    paragraph = new Paragraph();
                    if (list != null) list.ListItems.Add(new ListItem(paragraph));
                    else document.Blocks.Add(paragraph);
                }
                return paragraph;
            }

            void Add(Inline inline)
            {
                if (link != null) link.Inlines.Add(inline);
                else Current().Inlines.Add(inline);
            }

            foreach (Match m in Token.Matches(html))
            {
                if (m.Value.StartsWith("<!--")) continue;
                if (!m.Groups[2].Success)
                {
                    if (skip > 0) continue;
                    string text = Regex.Replace(WebUtility.HtmlDecode(m.Value), @"\s+", " ");
                    if (text.Trim().Length == 0 && paragraph == null) continue;
                    var run = new Run(text);
                    if (bold > 0) run.FontWeight = FontWeights.Bold;
                    if (italic > 0) run.FontStyle = FontStyles.Italic;
                    if (underline > 0) run.TextDecorations = TextDecorations.Underline;
                    Add(run);
                    continue;
                }

                bool close = m.Groups[1].Value == "/";
                string tag = m.Groups[2].Value.ToLowerInvariant();
                switch (tag)
                {
                    case "head": case "style": case "script": case "title":
                        skip += close ? -1 : 1;
                        if (skip < 0) skip = 0;
                        break;
                    case "p": case "div": case "h1": case "h2": case "h3": case "h4": case "tr": case "blockquote":
                        paragraph = null;
                        if (tag.StartsWith("h")) bold += close ? -1 : 1;
                        break;
                    case "br":
                        Add(new LineBreak());
                        break;
                    case "b": case "strong":
                        bold += close ? -1 : 1;
                        break;
                    case "i": case "em":
                        italic += close ? -1 : 1;
                        break;
                    case "u":
                        underline += close ? -1 : 1;
                        break;
                    case "ul": case "ol":
                        paragraph = null;
                        if (close) list = null;
                        else
                        {
                            list = new List { MarkerStyle = tag == "ol" ? TextMarkerStyle.Decimal : TextMarkerStyle.Disc };
                            document.Blocks.Add(list);
                        }
                        break;
                    case "li":
                        paragraph = null;
                        break;
                    case "a":
                        if (close) { if (link != null) { var done = link; link = null; Add(done); } }
                        else
                        {
                            string href = Attr(m.Groups[3].Value, "href");
                            link = new Hyperlink();
                            if (href != null && Uri.TryCreate(href, UriKind.RelativeOrAbsolute, out Uri uri)) link.NavigateUri = uri;
                        }
                        break;
                    case "img":
                        if (!close) AddImage(m.Groups[3].Value, Add);
                        break;
                }
                if (bold < 0) bold = 0;
                if (italic < 0) italic = 0;
                if (underline < 0) underline = 0;
            }
            if (link != null) Add(link);
            return document;
        }

        private static void AddImage(string attributes, Action<Inline> add)
        {
            string source = Attr(attributes, "src");
            if (string.IsNullOrEmpty(source)) return;
            var info = new ImageObject
            {
                ImageUrl = source,
                Width = Number(Attr(attributes, "width")),
                Height = Number(Attr(attributes, "height")),
                HorizontalSpace = Number(Attr(attributes, "hspace")),
                VerticalSpace = Number(Attr(attributes, "vspace")),
                BorderSize = Number(Attr(attributes, "border")),
                AltText = Attr(attributes, "alt"),
                TitleText = Attr(attributes, "title")
            };
            string align = Attr(attributes, "align");
            if (align != null && Enum.TryParse(align, true, out ImageAlignment alignment)) info.Alignment = alignment;
            if (Uri.TryCreate(source, UriKind.Absolute, out Uri uri) && (uri.IsFile || uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                try { info.Image = new BitmapImage(uri); } catch (Exception) { info.Image = null; }
            }
            var paragraph = new Paragraph();
            var document = new FlowDocument(paragraph);
            HtmlEditingExtension.InsertImage(document, info);
            var container = (InlineUIContainer)paragraph.Inlines.FirstInline;
            paragraph.Inlines.Remove(container);
            add(container);
        }

        private static string Attr(string attributes, string name)
        {
            foreach (Match a in Attribute.Matches(attributes))
                if (string.Equals(a.Groups[1].Value, name, StringComparison.OrdinalIgnoreCase))
                    return WebUtility.HtmlDecode(a.Groups[3].Success ? a.Groups[3].Value : a.Groups[4].Success ? a.Groups[4].Value : a.Groups[5].Value);
            return null;
        }

        private static int Number(string value)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? n : 0;
        }
        #endregion
    }
}

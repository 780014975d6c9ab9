/*
 * Converts mail bodies between plain text and HTML: plain text is wrapped in a fixed UTF-8
 * document shell, and HTML is reduced to text by turning line-break tags into newlines, stripping
 * tags and decoding entities. Null input yields false or null throughout.
 */
using HtmlAgilityPack;
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace RalviDor.EmailClient
{
    public static class MailConverter
    {
        private const string HTML_PREFIX = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"></Head><body text=\"#000000\" bgcolor=\"#FFFFFF\">";
        private const string HTML_SUFFIX = "</body></html>";

        /// <summary>
        /// Case-sensitive check with no trimming, so leading whitespace or "&lt;HTML&gt;" counts as
        /// not HTML; HTML_PREFIX begins with "&lt;html&gt;", so the output of AddHtmlTags always
        /// passes.
        /// </summary>
        public static bool IsHtml(string text)
        {
            if (text == null)
            {
                return false;
            }

            return (text.StartsWith("<html>") && text.EndsWith("</html>"));
        }

        public static string ConvertToHtml(string text)
        {
            if (text == null)
            {
                return null;
            }

            // Prevents double wrapping, so calling this twice returns the same string as calling
            // it once.
            if (IsHtml(text))
            {
                return text;
            }

            text = AddHtmlTags(text);

            return text;
        }

        public static string GetEmptyHtml()
        {
            return HTML_PREFIX + HTML_SUFFIX;
        }

        private static string AddHtmlTags(string text)
        {
            return HTML_PREFIX + text + HTML_SUFFIX;
        }

        public static string ConvertToPlain(string text)
        {
            if (text == null)
            {
                return null;
            }

            // Must run before tag stripping, because "<br>" and "<h>" would otherwise be deleted
            // with the other tags. Only these exact lowercase forms are matched, so "<br/>" is
            // dropped without a line break.
            text = RemoveNewLines(text);

            // The lazy match removes each tag separately; e.g. "a<b>x</b>c" becomes "axc".
            text = Regex.Replace(text, "<.*?>", string.Empty);

            // Entities in the input are decoded to plain characters, e.g. "&amp;" becomes "&".
            text = HttpUtility.HtmlDecode(text);

            return text;
        }

        public static string WrapHtml(string text)
        {
            if (text == null)
            {
                return null;
            }

            // Unlike ConvertToHtml, this wraps without the IsHtml check.
            text = HTML_PREFIX + text + HTML_SUFFIX;
            return text;
        }

        private static string RemoveNewLines(string text)
        {
            return text.Replace("\n", string.Empty).Replace("<br>", Environment.NewLine).Replace("<h>", Environment.NewLine);
        }

        public static string HtmlEncode(string text)
        {
            if (text != null)
            {
                return HttpUtility.HtmlEncode(text);
            }
            else
            {
                return null;
            }
        }

        public static string HtmlDecode(string text)
        {
            if (text != null)
            {
                return HttpUtility.HtmlDecode(text);
            }
            else
            {
                return null;
            }
        }
    }

}

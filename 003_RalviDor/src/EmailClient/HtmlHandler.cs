namespace RalviDor.EmailClient
{
    using HtmlAgilityPack;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// A small html handler.
    /// </summary>
    public class HtmlHandler
    {
        /// <summary>
        /// The body tag.
        /// </summary>
        private const string BODY = "body";

        /// <summary>
        /// Gets the document.
        /// </summary>
        public HtmlDocument Doc { get; private set; }

        /// <summary>
        /// Gets the list of nodes.
        /// </summary>
        public List<HtmlNode> Nodes { get; private set; } = new List<HtmlNode>();

        /// <summary>
        /// Gets the document as text.
        /// </summary>
        public string Text => this.GetText();

        /// <summary>
        /// Gets or sets the comparison mode used to find the elements.
        /// </summary>
        public StringComparison ComparisonMode { get; set; } = StringComparison.OrdinalIgnoreCase;

        #region CTOR
        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlHandler"/> class.
        /// </summary>
        public HtmlHandler()
        {
            // The parser options are set before any load, so every later parse of this document
            // uses them. Load replaces the content but keeps this same document object and its
            // options.
            this.Doc = new HtmlDocument
            {
                OptionFixNestedTags = true,
                OptionMaxNestedChildNodes = 1000,
            };
            // Nodes is a flat, document-order list of every descendant. Only the Load methods
            // rebuild it. Edits made through this class change the tree but leave the list as it
            // was at the last load.
            this.Nodes = this.Doc.DocumentNode.Descendants().ToList();
        }

        /// <summary>
        /// Loads the given html into the document.
        /// </summary>
        /// <param name="html">The html.</param>
        public HtmlHandler(string html)
        {
            // Same options as the parameterless constructor, so both ways of building a handler
            // parse alike.
            this.Doc = new HtmlDocument
            {
                OptionFixNestedTags = true,
                OptionMaxNestedChildNodes = 1000,
            };
            // Filled from the empty document first, so Nodes is a valid list even when the
            // following Load rejects blank html.
            this.Nodes = this.Doc.DocumentNode.Descendants().ToList();
            this.Load(html);
        }
        #endregion

        #region Access
        /// <summary>
        /// Loads the html into the document.
        /// </summary>
        /// <param name="html">The html.</param>
        /// <returns><c>True</c> if successfully loaded.</returns>
        public bool Load(string html)
        {
            // Null, empty or whitespace-only html is refused. The current document and Nodes stay
            // unchanged and false is returned.
            if (string.IsNullOrWhiteSpace(html))
            {
                return false;
            }

            this.Doc.LoadHtml(html);
            this.Nodes = this.Doc.DocumentNode.Descendants().ToList();
            return true;
        }

        /// <summary>
        /// Copies from another HTML handler.
        /// </summary>
        /// <param name="handler">The other.</param>
        /// <returns><c>True</c> if successfully copied.</returns>
        public bool Load(HtmlHandler handler)
        {
            if (handler == null)
            {
                return false;
            }

            // The other handler is copied by serialising it to text and parsing that text again.
            // The two documents therefore share no nodes, and later edits to one do not reach the
            // other.
            this.Doc.LoadHtml(handler.Text);
            this.Nodes = this.Doc.DocumentNode.Descendants().ToList();
            return true;
        }

        /// <summary>
        /// Loads the html from a file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns><c>True</c> if successfully loaded.</returns>
        public bool LoadFile(string path)
        {
            // A blank path returns false and keeps the current document. A failed read also
            // returns false.
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            try
            {
                // Any exception while reading or parsing the file returns false, and Nodes is not
                // rebuilt.
                this.Doc.Load(path);
            }
            catch
            {
                return false;
            }

            // Rebuilt after a successful load, so Nodes matches whatever ended up in Doc.
            this.Nodes = this.Doc.DocumentNode.Descendants().ToList();
            return true;
        }

        /// <summary>
        /// Saves as text.
        /// </summary>
        /// <returns>The text.</returns>
        private string GetText()
        {
            if (this.Doc == null)
            {
                return null;
            }

            using (StringWriter writer = new StringWriter())
            {
                // Save failures are logged and turned into an empty string. Callers of Text never
                // see an exception, but they can get an empty result.
                try
                {
                    this.Doc.Save(writer);
                    return writer.ToString();
                }
                catch (Exception e)
                {
                    DebugFile.SetDebugText(
                        "EmailClient",
                        1024,
                        "HtmlHandlerGetText",
                        e.Message,
                        false);

                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Finds the node that matches the tag predicate.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns>The node if found, or null.</returns>
        private HtmlNode GetTag(string tag)
        {
            if (this.Nodes == null || tag == null)
            {
                return null;
            }

            // Returns the first match in document order. Names are compared with ComparisonMode,
            // which is case-insensitive ordinal by default, so "BODY" finds "body".
            return this.Nodes.FirstOrDefault(j => j.Name.Equals(tag, this.ComparisonMode));
        }

        /// <summary>
        /// Finds the node that matches the tag predicate.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns>The node if found, or null.</returns>
        private HtmlNode GetTag(Predicate<HtmlNode> tag)
        {
            if (this.Nodes == null)
            {
                return null;
            }

            return this.Nodes.FirstOrDefault(j => tag(j));
        }

        /// <summary>
        /// Gets the first attribute with the given name for a given type of tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns>The attribute, or null.</returns>
        private HtmlAttribute GetAttribute(
            string tag,
            string attribute)
        {
            if (this.Nodes == null || tag == null || attribute == null)
            {
                return null;
            }

            HtmlNode node = this.GetTag(tag);
            if (node == null)
            {
                return null;
            }

            // Only the first tag of this type is searched. A later tag of the same type that
            // carries the attribute is never reached.
            return node.Attributes.FirstOrDefault(j => j.Name.Equals(attribute, this.ComparisonMode));
        }

        /// <summary>
        /// Gets the first attribute with the given name for the first tag matching the predicate.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns>The attribute, or null.</returns>
        private HtmlAttribute GetAttribute(
            Predicate<HtmlNode> tag, 
            string attribute)
        {
            if (this.Nodes == null || tag == null || attribute == null)
            {
                return null;
            }

            HtmlNode node = this.GetTag(tag);
            if (node == null)
            {
                return null;
            }

            return node.Attributes.FirstOrDefault(j => j.Name.Equals(attribute, this.ComparisonMode));
        }

        /// <summary>
        /// Gets the first attribute with the given predicate for a given type of tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns>The attribute, or null.</returns>
        private HtmlAttribute GetAttribute(
            string tag,
            Predicate<HtmlAttribute> attribute)
        {
            if (this.Nodes == null || tag == null || attribute == null)
            {
                return null;
            }

            HtmlNode node = this.GetTag(tag);
            if (node == null)
            {
                return null;
            }

            // If several attributes on the node satisfy the predicate, the first one in attribute
            // order wins.
            return node.Attributes.FirstOrDefault(j => attribute(j));
        }

        /// <summary>
        /// Gets the first attribute with the given predicate for the first tag matching the predicate.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns>The attribute, or null.</returns>
        private HtmlAttribute GetAttribute(
            Predicate<HtmlNode> tag,
            Predicate<HtmlAttribute> attribute)
        {
            if (this.Nodes == null || tag == null || attribute == null)
            {
                return null;
            }

            HtmlNode node = this.GetTag(tag);
            if (node == null)
            {
                return null;
            }

            return node.Attributes.FirstOrDefault(j => attribute(j));
        }

        /// <summary>
        /// Gets the all tags with the given name.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns>The tags, empty if none.</returns>
        private List<HtmlNode> GetTags(string tag)
        {
            if (this.Nodes == null || tag == null)
            {
                return new List<HtmlNode>();
            }

            // FindAll always returns a new list, so callers may remove nodes while walking it
            // without changing Nodes.
            return this.Nodes.FindAll(j => j.Name.Equals(tag, this.ComparisonMode));
        }

        /// <summary>
        /// Gets the tags matching the predicate.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns>The tags, empty if none.</returns>
        private List<HtmlNode> GetTags(Predicate<HtmlNode> tag)
        {
            if (this.Nodes == null || tag == null)
            {
                return new List<HtmlNode>();
            }

            return this.Nodes.FindAll(j => tag(j));
        }
        #endregion

        #region Queries
        /// <summary>
        /// Determines whether the given type of tag has an attribute with a given value.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="value">The value.</param>
        /// <returns><c>True</c> if it has.</returns>
        public bool HasValue(
            string tag,
            string attribute,
            string value)
        {
            if (this.Nodes == null || attribute == null || value == null)
            {
                return false;
            }

            // A null tag gives an empty list here, so HasValue then returns false.
            List<HtmlNode> nodes = this.GetTags(tag);
            if (nodes.Count == 0)
            {
                return false;
            }

            // Per tag, only the first attribute with a matching name counts. The value is compared
            // with ComparisonMode, so by default "Red" equals "red".
            return nodes.Select(j => j.Attributes.FirstOrDefault(k => k.Name.Equals(attribute, this.ComparisonMode))).Any(j => j != null && j.Value.Equals(value, this.ComparisonMode));
        }

        /// <summary>
        /// Determines whether the given type of tag has an attribute with a given value.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="value">The value.</param>
        /// <returns><c>True</c> if it has.</returns>
        public bool HasValue(
            string tag,
            string attribute,
            Predicate<string> value)
        {
            if (this.Nodes == null || attribute == null || value == null)
            {
                return false;
            }

            List<HtmlNode> nodes = this.GetTags(tag);
            if (nodes.Count == 0)
            {
                return false;
            }

            // The predicate receives the raw attribute value. It is only called for tags that have
            // the attribute.
            return nodes.Select(j => j.Attributes.FirstOrDefault(k => k.Name.Equals(attribute, this.ComparisonMode))).Any(j => j != null && value(j.Value));
        }
        #endregion

        #region Changes
        /// <summary>
        /// Sets the value of the attribute of the first tag of the given type.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="value">The new value.</param>
        public void SetValue(
            string tag,
            string attribute,
            string value)
        {
            if (this.Nodes == null || attribute == null || value == null)
            {
                return;
            }

            // Only the first tag of this type is changed. If that tag lacks the attribute, nothing
            // changes, even when later tags of the same type carry it.
            var attr = this.GetAttribute(tag, attribute);
            if (attr == null)
            {
                return;
            }

            attr.Value = value;
        }

        /// <summary>
        /// Sets the value of the attribute matching the predicate of the first tag of the given type.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="newValue">The new value.</param>
        public void SetValue(
            string tag,
            Predicate<HtmlAttribute> attribute,
            string newValue)
        {
            if (this.Nodes == null || attribute == null || newValue == null)
            {
                return;
            }

            var attr = this.GetAttribute(tag, attribute);
            if (attr == null)
            {
                return;
            }

            attr.Value = newValue;
        }

        /// <summary>
        /// Sets the value of the attribute of all tags of the given type.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="newValue">The new value.</param>
        public void SetValues(
            string tag,
            string attribute,
            string newValue)
        {
            if (this.Nodes == null || attribute == null || newValue == null)
            {
                return;
            }

            List<HtmlNode> nodes = this.GetTags(tag);
            if (nodes.Count == 0)
            {
                return;
            }

            // Tags without the attribute are skipped. No attribute is ever created here.
            nodes.Select(j => j.Attributes.FirstOrDefault(k => k.Name.Equals(attribute, this.ComparisonMode)))
                 .ToList()
                 .ForEach(j => { if (j != null) j.Value = newValue; });
        }

        /// <summary>
        /// Sets the value of the attribute of all tags of the given type from its old value.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="newValue">The function giving the new value from the old one.</param>
        public void SetValues(
            string tag,
            string attribute,
            Func<string, string> newValue)
        {
            if (this.Nodes == null || attribute == null || newValue == null)
            {
                return;
            }

            List<HtmlNode> nodes = this.GetTags(tag);
            if (nodes.Count == 0)
            {
                return;
            }

            // The function runs once per matching attribute and receives that attribute's current
            // value. For example, v => v + "?x=1" applied to src "a.png" gives "a.png?x=1".
            nodes.Select(j => j.Attributes.FirstOrDefault(k => k.Name.Equals(attribute, this.ComparisonMode)))
                 .ToList()
                 .ForEach(j => { if (j != null) j.Value = newValue(j.Value); });
        }

        /// <summary>
        /// Sets the value of the attribute of all tags of the given type whose old value matches the predicate.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="value">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public void SetValues(
            string tag,
            string attribute,
            Predicate<string> value,
            string newValue)
        {
            if (this.Nodes == null || attribute == null || newValue == null)
            {
                return;
            }

            List<HtmlNode> nodes = this.GetTags(tag);
            if (nodes.Count == 0)
            {
                return;
            }

            // The predicate tests the old value before anything is written, so only matching
            // attributes are replaced.
            nodes.Select(j => j.Attributes.FirstOrDefault(k => k.Name.Equals(attribute, this.ComparisonMode)))
                 .Where(j => j != null && value(j.Value))
                 .ToList()
                 .ForEach(j => { if (j != null) j.Value = newValue; });
        }

        /// <summary>
        /// Removes tags of a given type.
        /// </summary>
        /// <param name="tag">The type.</param>
        public void RemoveTags(string tag)
        {
            if (this.Nodes == null || tag == null)
            {
                return;
            }

            List<HtmlNode> nodes = this.GetTags(tag);
            if (nodes.Count == 0)
            {
                return;
            }

            // Each node is detached together with its whole subtree. The list is a copy, so
            // detaching does not change what is iterated.
            nodes.ForEach(j => j.Remove());
        }

        /// <summary>
        /// Removes tags of a given type with a specific attribute.
        /// </summary>
        /// <param name="tag">The type.</param>
        /// <param name="attribute">The attribte.</param>
        public void RemoveTags(
            string tag,
            string attribute)
        {
            if (this.Nodes == null || tag == null || attribute == null)
            {
                return;
            }

            List<HtmlNode> nodes = this.GetTags(tag);
            if (nodes.Count == 0)
            {
                return;
            }

            // The tag is removed when the attribute is present at all, whatever its value,
            // including an empty value.
            nodes.Where(j => j.Attributes.FirstOrDefault(k => k.Name.Equals(attribute, this.ComparisonMode)) != null).ToList().ForEach(j => j?.Remove());
        }

        /// <summary>
        /// Removes tags of a given type with a specific attribute that matches a given predicate.
        /// </summary>
        /// <param name="tag">The type.</param>
        /// <param name="attribute">The attribte.</param>
        public void RemoveTags(
            string tag,
            string attribute,
            Predicate<string> value)
        {
            if (this.Nodes == null || tag == null || attribute == null || value == null)
            {
                return;
            }

            List<HtmlNode> nodes = this.GetTags(tag);
            if (nodes.Count == 0)
            {
                return;
            }

            nodes.Where(j =>
            {
                HtmlAttribute attr = j.Attributes.FirstOrDefault(k => k.Name.Equals(attribute, this.ComparisonMode));
                // Tags without the attribute are kept and the predicate is not called for them.
                return attr != null && value(attr.Value);
            }).ToList().ForEach(j => j?.Remove());
        }

        /// <summary>
        /// Removes tags of a given type with a specific attribute that has a given value.
        /// </summary>
        /// <param name="tag">The type.</param>
        /// <param name="attribute">The attribte.</param>
        public void RemoveTags(
            string tag,
            string attribute,
            string value)
        {
            if (this.Nodes == null || tag == null || attribute == null || value == null)
            {
                return;
            }

            List<HtmlNode> nodes = this.GetTags(tag);
            if (nodes.Count == 0)
            {
                return;
            }

            // A missing attribute yields null, which never equals the non-null value, so tags
            // without the attribute are kept. The value comparison uses ComparisonMode.
            nodes.Where(j => string.Equals(j.Attributes.FirstOrDefault(k => k.Name.Equals(attribute, this.ComparisonMode))?.Value, value, this.ComparisonMode)).ToList().ForEach(j => j?.Remove());
        }
        #endregion

        #region Body
        /// <summary>
        /// Gets the inner html of the body.
        /// </summary>
        /// <returns>The body.</returns>
        public string GetBodyText()
        {
            HtmlNode body = this.GetTag(BODY);
            // Null when the document has no body tag. The result is the markup inside the body,
            // without the body tag itself.
            return body?.InnerHtml;
        }

        /// <summary>
        /// Merges the body of the given html handler with the current.
        /// </summary>
        /// <param name="handler">The other.</param>
        /// <param name="atStart">Whether to insert at the start.</param>
        /// <param name="separator">The separartor between the two nodes.</param>
        public void MergeBody(
            HtmlHandler handler,
            bool atStart = true,
            string separator = null)
        {
            if (handler == null)
            {
                return;
            }

            // Both documents need a body tag, otherwise nothing is merged.
            HtmlNode selfBody = this.GetTag(BODY);
            HtmlNode otherBody = handler.GetTag(BODY);
            if (selfBody == null || otherBody == null)
            {
                return;
            }

            // The other body's children are cloned before insertion, so the other document stays
            // unchanged.
            HtmlNodeCollection children = otherBody.ChildNodes;
            HtmlNode separartorNode = separator == null ? null : HtmlNode.CreateNode(separator);
            if (atStart)
            {
                // The separator goes in first. The other body's children are then prepended in
                // front of it, giving other content, separator, own content.
                if (separator != null)
                {
                    selfBody.PrependChild(separartorNode);
                }

                // Children are prepended in reverse order so they keep their original order.
                // Prepending C, then B, then A yields A B C.
                foreach (HtmlNode node in children.Reverse().Select(j => j.Clone()))
                {
                    selfBody.PrependChild(node);
                }
            }
            else
            {
                // When appending, the result is own content, separator, other content.
                if (separartorNode != null)
                {
                    selfBody.AppendChild(separartorNode);
                }

                foreach (HtmlNode node in children.Select(j => j.Clone()))
                {
                    selfBody.AppendChild(node);
                }
            }
        }

        /// <summary>
        /// Merges several documents with self at the start.
        /// </summary>
        /// <param name="handlers">The documents.</param>
        public void MergeBodies(params HtmlHandler[] handlers)
        {
            this.MergeBodies(handlers, null, 0);
        }

        /// <summary>
        /// Merges several documents.
        /// </summary>
        /// <param name="separator">The separator.</param>
        /// <param name="handlers">The documents.</param>
        public void MergeBodies(
            string separator,
            params HtmlHandler[] handlers)
        {
            this.MergeBodies(handlers, separator, 0);
        }

        /// <summary>
        /// Merges several documents.
        /// </summary>
        /// <param name="ownIndex">The index of the document to insert where this is located.</param>
        /// <param name="handlers">The documents.</param>
        public void MergeBodies(
            int ownIndex,
            params HtmlHandler[] handlers)
        {
            this.MergeBodies(handlers, null, ownIndex);
        }

        /// <summary>
        /// Merges several documents.
        /// </summary>
        /// <param name="atStart">Whether to insert the documents at the start.</param>
        /// <param name="handlers">The documents.</param>
        public void MergeBodies(
            bool atStart,
            params HtmlHandler[] handlers)
        {
            // atStart places all handlers before the own content by using the full count as
            // ownIndex. False appends them all.
            this.MergeBodies(handlers, null, atStart ? handlers.Count() : 0);
        }

        /// <summary>
        /// Merges several documents.
        /// </summary>
        /// <param name="separator">The separator.</param>
        /// <param name="ownIndex">The index of the document to insert where this is located.</param>
        /// <param name="handlers">The documents.</param>
        public void MergeBodies(
            string separator,
            int ownIndex,
            params HtmlHandler[] handlers)
        {
            this.MergeBodies(handlers, separator, ownIndex);
        }

        /// <summary>
        /// Merges several documents.
        /// </summary>
        /// <param name="separator">The separator.</param>
        /// <param name="atStart">Whether to insert the documents at the start.</param>
        /// <param name="handlers">The documents.</param>
        public void MergeBodies(
            string separator,
            bool atStart,
            params HtmlHandler[] handlers)
        {
            // Same mapping as above: atStart true means the own content ends up last.
            this.MergeBodies(handlers, separator, atStart ? handlers.Count() : 0);
        }

        /// <summary>
        /// Merges several documents.
        /// </summary>
        /// <param name="separator">The separator.</param>
        /// <param name="ownIndex">The index of the document to insert where this is located.</param>
        /// <param name="handlers">The documents.</param>
        public void MergeBodies(
            ICollection<HtmlHandler> handlers,
            string separator = null,
            int ownIndex = 0)
        {
            if (handlers == null || handlers.Count == 0)
            {
                return;
            }

            // ownIndex is clamped to 0..Count. It says how many handlers go before this document's
            // own content.
            ownIndex = Math.Max(Math.Min(ownIndex, handlers.Count), 0);
            int index = 0;
            // The first loop prepends handlers ownIndex-1 down to 0. Because each one is
            // prepended, the final order is handler 0 first. Example: handlers A, B, C with
            // ownIndex 2 prepend B, then A, and then append C, giving A B own C.
            while (index < ownIndex)
            {
                // Each MergeBody call adds its own separator, so every joined document is followed
                // (when prepended) or preceded (when appended) by one separator.
                this.MergeBody(handlers.ElementAtOrDefault(ownIndex - 1 - index++), true, separator);
            }

            // The rest, from ownIndex up, are appended in order after the own content.
            while (index < handlers.Count)
            {
                this.MergeBody(handlers.ElementAtOrDefault(index++), false, separator);
            }
        }
        #endregion

        #region Changes
        /// <summary>
        /// Adds a tag to the start or end of the body.
        /// </summary>
        /// <param name="node">The html of the node.</param>
        /// <param name="atStart">Whether it is inserted at the start or end.</param>
        public void AddNodeToBody(
            string node,
            bool atStart = false)
        {
            // Blank html is ignored, leaving the body as it was.
            if (string.IsNullOrWhiteSpace(node))
            {
                return;
            }

            HtmlNode body = this.GetTag(BODY);
            if (body == null)
            {
                return;
            }

            try
            {
                // CreateNode parses the html into a node. If parsing or insertion throws, the
                // error is logged and the body keeps its previous content.
                HtmlNode newNode = HtmlNode.CreateNode(node);
                if (atStart)
                {
                    body.PrependChild(newNode);
                }
                else
                {
                    body.AppendChild(newNode);
                }
            }
            catch (Exception e)
            {
                DebugFile.SetDebugText(
                    "EmailClient",
                    1024,
                    "HtmlHandlerAddNodeToBody",
                    e.Message,
                    false);
            }
        }

        /// <summary>
        /// Adds nodes to the body end.
        /// </summary>
        /// <param name="nodes">The html of the nodes.</param>
        public void AddNodesToBody(params string[] nodes)
        {
            this.AddNodesToBody(nodes, 0);
        }

        /// <summary>
        /// Adds nodes to the body start or end.
        /// </summary>
        /// <param name="atStart">Whether to insert at start or end.</param>
        /// <param name="nodes">The html of the nodes.</param>
        public void AddNodesToBody(
            bool atStart,
            params string[] nodes)
        {
            // True makes ownIndex the node count, so every node goes before the existing body
            // content, in the given order.
            this.AddNodesToBody(nodes, atStart ? nodes.Count() : 0);
        }

        /// <summary>
        /// Adds nodes to the body.
        /// </summary>
        /// <param name="ownIndex">The index at which the existing body content should be located; too high an index or a negative index will insert all nodes at the start or end respectively.</param>
        /// <param name="nodes">The html of the nodes.</param>
        public void AddNodesToBody(
            int ownIndex,
            params string[] nodes)
        {
            this.AddNodesToBody(nodes, ownIndex);
        }

        /// <summary>
        /// Adds nodes to the body.
        /// </summary>
        /// <param name="nodes">The html of the nodes.</param>
        /// <param name="ownIndex">The index at which the existing body content should be located; too high an index or a negative index will insert all nodes at the start or end respectively.</param>
        public void AddNodesToBody(
            ICollection<string> nodes,
            int ownIndex = 0)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            // Clamped to 0..Count. Values above Count put all nodes before the existing content,
            // and negative values put all nodes after it.
            ownIndex = Math.Max(Math.Min(ownIndex, nodes.Count), 0);
            int index = 0;
            while (index < ownIndex)
            {
                // Nodes before ownIndex are prepended from last to first, so they appear in the
                // given order. Example: nodes X, Y, Z with ownIndex 1 give X, existing content, Y,
                // Z.
                this.AddNodeToBody(nodes.ElementAtOrDefault(ownIndex - 1 - index++), true);
            }

            while (index < nodes.Count)
            {
                this.AddNodeToBody(nodes.ElementAtOrDefault(index++));
            }
        }
        #endregion
    }
}

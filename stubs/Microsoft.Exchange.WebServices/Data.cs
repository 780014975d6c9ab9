// Stand-in for Microsoft.Exchange.WebServices.Data: the members RalviDor's ExchangeTest calls. Items hold
// the values it reads back (filters, credentials and views keep nothing); every call that would go to an Exchange server (bind, autodiscover, find,
// load, send, delete) throws ServiceRequestException, as no such server exists here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message) : base(message) { }
        internal static ServiceRequestException NoServer(ExchangeService service)
            => new ServiceRequestException("The request failed: no Exchange server can be reached" + (service?.Url == null ? "." : " at " + service.Url + "."));
    }

    public enum ExchangeVersion { Exchange2007_SP1 }
    public enum WellKnownFolderName { Inbox, JunkEmail }
    public enum DeleteMode { HardDelete }
    public enum BodyType { HTML }
    public enum LogicalOperator { And, Or }
    public enum MapiPropertyType { String, Integer }
    public enum DefaultExtendedPropertySet { InternetHeaders }
    public delegate bool AutodiscoverRedirectionUrlValidationCallback(string redirectionUrl);

    public class WebCredentials
    {
        public WebCredentials(string username, string password) { }
    }

    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion version) { }
        public WebCredentials Credentials { get; set; }
        public Uri Url { get; set; }
        public int Timeout { get; set; }

        public void AutodiscoverUrl(string emailAddress, AutodiscoverRedirectionUrlValidationCallback validateRedirectionUrlCallback)
            => throw new ServiceRequestException("Autodiscover for " + emailAddress + " failed: no Exchange server can be reached.");

        public void DeleteItems(IEnumerable<ItemId> itemIds, DeleteMode deleteMode, object sendCancellationsMode, object affectedTaskOccurrences)
            => throw ServiceRequestException.NoServer(this);
    }

    public abstract class PropertyDefinitionBase { }
    public class PropertyDefinition : PropertyDefinitionBase
    {
        internal PropertyDefinition() { }
    }
    /// <summary>Items keep extended property values by definition object.</summary>
    public class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        public ExtendedPropertyDefinition(DefaultExtendedPropertySet propertySet, string name, MapiPropertyType type) { }
        public ExtendedPropertyDefinition(int tag, MapiPropertyType type) { }
    }

    public static class FolderSchema
    {
        public static readonly PropertyDefinition DisplayName = new PropertyDefinition();
        public static readonly PropertyDefinition TotalCount = new PropertyDefinition();
    }
    public static class ItemSchema
    {
        public static readonly PropertyDefinition HasAttachments = new PropertyDefinition();
        public static readonly PropertyDefinition Attachments = new PropertyDefinition();
        public static readonly PropertyDefinition Body = new PropertyDefinition();
        public static readonly PropertyDefinition Subject = new PropertyDefinition();
        public static readonly PropertyDefinition ItemClass = new PropertyDefinition();
    }
    public static class EmailMessageSchema
    {
        public static readonly PropertyDefinition From = new PropertyDefinition();
        public static readonly PropertyDefinition Sender = new PropertyDefinition();
        public static readonly PropertyDefinition ToRecipients = new PropertyDefinition();
    }

    public class PropertySet : List<PropertyDefinitionBase>
    {
        public PropertySet(params PropertyDefinitionBase[] properties) : base(properties) { }
    }

    public abstract class SearchFilter
    {
        public class SearchFilterCollection : SearchFilter
        {
            public SearchFilterCollection(LogicalOperator logicalOperator, params SearchFilter[] filters) { }
        }
        public class IsEqualTo : SearchFilter
        {
            public IsEqualTo(PropertyDefinitionBase property, object value) { }
        }
        public class ExcludesBitmask : SearchFilter
        {
            public ExcludesBitmask(PropertyDefinitionBase property, int bitmask) { }
        }
        public class Exists : SearchFilter
        {
            public Exists(PropertyDefinitionBase property) { }
        }
        public class Not : SearchFilter
        {
            public Not(SearchFilter filter) { }
        }
    }

    public class ItemView
    {
        public ItemView(int pageSize) { PageSize = pageSize; }
        public int PageSize { get; set; }
        public int Offset { get; set; }
        public PropertySet PropertySet { get; set; }
    }

    public class FindItemsResults<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();
        public bool MoreAvailable { get; internal set; }
        public int? NextPageOffset { get; internal set; }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class Folder
    {
        private Folder() { }
        public static Folder Bind(ExchangeService service, WellKnownFolderName name, PropertySet propertySet) => throw ServiceRequestException.NoServer(service);
        public FindItemsResults<Item> FindItems(SearchFilter searchFilter, ItemView view) => throw ServiceRequestException.NoServer(null);
    }

    public class ItemId
    {
    }

    public class EmailAddress
    {
        public EmailAddress(string smtpAddress) { Address = smtpAddress; }
        public string Address { get; set; }
    }

    public class EmailAddressCollection : List<EmailAddress>
    {
        public EmailAddress Add(string smtpAddress) { var a = new EmailAddress(smtpAddress); Add(a); return a; }
    }

    public class MessageBody
    {
        public MessageBody(BodyType bodyType, string text) { Text = text; }
        public string Text { get; set; }
    }

    public abstract class Attachment
    {
        public string Name { get; set; }
    }

    public class FileAttachment : Attachment
    {
        public byte[] Content { get; internal set; }
        public void Load() => throw ServiceRequestException.NoServer(null);
    }

    public class AttachmentCollection : List<Attachment>
    {
        public FileAttachment AddFileAttachment(string name, Stream contentStream)
        {
            var data = new MemoryStream();
            contentStream.CopyTo(data);
            var attachment = new FileAttachment { Name = name, Content = data.ToArray() };
            Add(attachment);
            return attachment;
        }
    }

    public class Item
    {
        private readonly Dictionary<ExtendedPropertyDefinition, object> extended = new Dictionary<ExtendedPropertyDefinition, object>();
        protected Item(ExchangeService service) { Service = service; }
        public ExchangeService Service { get; }
        public ItemId Id { get; internal set; }
        public string Subject { get; set; }
        public MessageBody Body { get; set; }
        public AttachmentCollection Attachments { get; } = new AttachmentCollection();
        public bool HasAttachments => Attachments.Count > 0;

        public void SetExtendedProperty(ExtendedPropertyDefinition definition, object value) => extended[definition] = value;
        public bool TryGetProperty<T>(ExtendedPropertyDefinition definition, out T value)
        {
            object v;
            bool found = extended.TryGetValue(definition, out v) && v is T;
            value = found ? (T)v : default(T);
            return found;
        }

        public void Load(PropertySet propertySet) => throw ServiceRequestException.NoServer(Service);
        public void Delete(DeleteMode deleteMode) => throw ServiceRequestException.NoServer(Service);
    }

    public class EmailMessage : Item
    {
        public EmailMessage(ExchangeService service) : base(service) { }
        public EmailAddressCollection ToRecipients { get; } = new EmailAddressCollection();
        public EmailAddress From { get; set; }
        public EmailAddress Sender { get; set; }
        public void Send() => throw ServiceRequestException.NoServer(Service);
    }
}
